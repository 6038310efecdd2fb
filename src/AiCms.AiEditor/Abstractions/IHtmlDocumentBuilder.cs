using Microsoft.AspNetCore.Mvc.Rendering;

namespace AiCms.ScribanService.Abstractions;

/// <summary>
/// Builds the complete HTML document from the head and the rendered body parts
/// </summary>
public interface IHtmlDocumentBuilder
{
    string Build(
        TagBuilder headBuilder,
        string topHeaderContent,
        string bodyTopContent,
        string navigationContent,
        string pageContent,
        string footerContent,
        string globalScripts,
        string bodyBottomContent);
}
