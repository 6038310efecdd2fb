using Microsoft.AspNetCore.Mvc.Rendering;

namespace AiCms.ScribanService.Abstractions;

/// <summary>
/// Builds the HTML head element from page SEO metadata
/// </summary>
public interface IHtmlHeadBuilder
{
    TagBuilder BuildFromDictionary(Dictionary<string, object> metadata, string headerTop, string globalStyles, string headerBottom);
}
