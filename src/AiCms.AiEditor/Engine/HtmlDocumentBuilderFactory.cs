/*
 * Creates the head and document builders from a render context and gives each builder only its own
 * settings: head settings to the head builder, layout settings to the document builder.
 */
using AiCms.ScribanService.Abstractions;

namespace AiCms.ScribanService.Engine;

/// <summary>
/// HTML文档构建器工厂
/// </summary>
public class HtmlDocumentBuilderFactory
{
    /// <summary>
    /// 创建头部构建器
    /// </summary>
    public IHtmlHeadBuilder CreateHeadBuilder(TemplateRenderContext renderContext)
    {
        return new HtmlHeadBuilder(renderContext.HeadSettings);
    }
    
    /// <summary>
    /// 创建HTML文档构建器
    /// </summary>
    public IHtmlDocumentBuilder CreateHtmlDocumentBuilder(TemplateRenderContext renderContext)
    {
        return new HtmlDocumentBuilder(renderContext.LayoutSettings);
    }
}
