using System.Threading.Tasks;

namespace AiCms.ScribanService.Engine;

/// <summary>
/// Renders template content for a given render context.
/// </summary>
public interface ITemplateRenderEngine
{
    /// <summary>
    /// Renders renderContent within renderContext; the returned task yields the engine result.
    /// </summary>
    Task<TemplateRenderEngineResult> RenderContent(TemplateRenderContext renderContext, TemplateRenderContent renderContent);
}
