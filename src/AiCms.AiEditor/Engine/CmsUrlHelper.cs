/*
 * Builds site URLs from content paths, using the language, base path and host held in the
 * UrlGenerateContext given to the constructor. Url returns a bare path with neither a language
 * segment nor a .html extension. LangUrl adds both by default and can prefix the host.
 */
namespace AiCms.ScribanService.Factories;

public class CmsUrlHelper
{
    readonly UrlGenerateContext _urlGenerateContext;

    public CmsUrlHelper(UrlGenerateContext context)
    {
        _urlGenerateContext = context;
    }

    /// <summary>
    /// With BasePath "/", Url("~/about") strips "~", then the leading slash, and rejoins to give
    /// "/about".
    /// </summary>
    public string Url(string contentPath, bool withHost = false)
    {
        return LangUrl(contentPath, null, withHost, false, false);
    }

    public string LangUrl(string contentPath, string? targetLang = null, bool withHost = false, bool ensureHtmlExtension = true, bool ensureLang = true)
    {
        // The context language is filled in only when no target is given and ensureLang is true.
        if (String.IsNullOrEmpty(targetLang) & ensureLang)
        {
            targetLang = _urlGenerateContext.Lang;
        }

        if (contentPath.StartsWith('~'))
        {
            contentPath = contentPath.Substring(1);
        }

        // The query is split off first, so '#' is searched for only in the path part.
        var segments = new List<string>(contentPath.Split('?')) ;
        var path = segments[0];
        var query = segments.Count > 1 ? segments[1] : string.Empty;

        var id = String.Empty;
        if (path.IndexOf("#", StringComparison.Ordinal) >= 0)
        {
            var hashSegments = new List<string>(path.Split('#'));
            path = hashSegments[0];
            id = hashSegments.Count > 1 ? hashSegments[1] : string.Empty;
        }

        // Paths ending in "/" or empty get "index.html", others ".html". With BasePath "/site/"
        // and Lang "en", "~/blog/" becomes "/site/en/blog/index.html" and "~/blog/post" becomes
        // "/site/en/blog/post.html".
        if (!path.EndsWith(".html") & ensureHtmlExtension)
        {
            if (path.Length == 0 || path.EndsWith('/'))
            {
                path += "index.html";
            }
            else
            {
                path += ".html";
            }
        }

        // The fragment is re-added after the extension, so "/a#top" becomes "/a.html#top".
        if(id.IsNotNullOrEmpty()) path += "#" + id;

        var pathAndQuery = query.IsNotNullOrEmpty() ? path + "?" + query : path;
        var list = new List<string>(3);
        if (targetLang.IsNotNullOrEmpty()) list.Add(targetLang!);
        
        // Only a slash at index 0 is removed, so joining with the language and base path does not
        // produce "//".
        var i =  pathAndQuery.IndexOf('/');
        list.Add(i == 0 ? pathAndQuery.Substring(1) : pathAndQuery);

        pathAndQuery = _urlGenerateContext.BasePath.TrimEnd('/') + "/" + string.Join("/",list);

        if (withHost)
        {
            // The host is prepended with no separator, directly before the leading slash of the
            // path.
            pathAndQuery = _urlGenerateContext.HostWithScheme + pathAndQuery;
        }

        return pathAndQuery;
    }
}

internal static class StringExtensions
{
    public static bool IsNotNullOrEmpty(this string? str) => !string.IsNullOrEmpty(str);
}
