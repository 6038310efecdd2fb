using AiCms.ScribanService.Factories;
using Scriban;

namespace AiCms.ScribanService.Abstractions;

/// <summary>
/// Creates the Scriban context that a component or page is rendered with
/// </summary>
public interface ITemplateContextFactory
{
    TemplateContext CreateContextFromDictionary(
        Dictionary<string, object> componentData,
        Dictionary<string, Dictionary<string, object>>? globalData = null,
        UrlGenerateContext? urlGenerateContext = null);
}
