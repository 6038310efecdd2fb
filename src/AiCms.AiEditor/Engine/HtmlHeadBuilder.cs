/*
 * Builds an HTML head element with ASP.NET Core TagBuilder from a page metadata dictionary and
 * HeadSettings flags. BuildFromDictionary pulls string values out of the dictionary. It then
 * appends charset and viewport meta tags, the title, and the description, keywords, author and
 * canonical tags. Optional Open Graph and Twitter Card blocks follow, and three raw HTML fragments
 * come last, in that order. Every step appends to one shared head TagBuilder, so a second call on
 * the same instance adds a second set of tags to the same element.
 */
using AiCms.ScribanService.Abstractions;
using Microsoft.AspNetCore.Mvc.Rendering;
using AiCms.Templates.Models;
using System.Text.Json;

namespace AiCms.ScribanService;

/// <summary>
/// HTML頭部構建器實現
/// </summary>
public class HtmlHeadBuilder : IHtmlHeadBuilder
{
    /// <summary>
    /// The single head element that every Append method writes into; BuildFromDictionary returns
    /// this same instance.
    /// </summary>
    private readonly TagBuilder _headBuilder;
    private readonly HeadSettings _settings;

    public HtmlHeadBuilder(HeadSettings settings)
    {
        _headBuilder = new TagBuilder("head");
        _settings = settings;
    }

    /// <summary>
    /// Title falls back to "Untitled" and description and keywords to empty. Author, canonicalUrl
    /// and ogImage stay null when absent, which makes their tags be skipped later.
    /// </summary>
    public TagBuilder BuildFromDictionary(Dictionary<string, object> metadata, string headerTop,string globalStyles, string headerBottom)
    {
        // 從字典中提取值
        var title = GetStringValue(metadata, "title") ?? "Untitled";
        var description = GetStringValue(metadata, "description") ?? string.Empty;
        var keywords = GetStringValue(metadata, "keywords") ?? string.Empty;
        var authorEmail = GetStringValue(metadata, "author");
        var canonicalUrl = GetStringValue(metadata, "canonicalUrl");
        var ogImage = GetStringValue(metadata, "ogImage");

        // Call order fixes tag order in the output: generated meta tags first, then header top,
        // global styles and header bottom.
        BuildBasicMetaTags();
        BuildTitle(title);
        BuildMetaTagsFromValues(title, description, keywords, authorEmail, canonicalUrl, ogImage);
        AppendHeaderTop(headerTop);
        AppendGlobalStyles(globalStyles);
        AppendHeaderBottom(headerBottom);

        return _headBuilder;
    }

    private void BuildBasicMetaTags()
    {
        // 添加基本的元数据
        var metaCharset = new TagBuilder("meta");
        metaCharset.MergeAttribute("charset", "UTF-8");
        _headBuilder.InnerHtml.AppendHtml(metaCharset);
        _headBuilder.InnerHtml.AppendHtml("\n");

        var metaViewport = new TagBuilder("meta");
        metaViewport.MergeAttribute("name", "viewport");
        metaViewport.MergeAttribute("content", "width=device-width, initial-scale=1.0");
        _headBuilder.InnerHtml.AppendHtml(metaViewport);
        _headBuilder.InnerHtml.AppendHtml("\n");
    }
    
    private void BuildTitle(string title)
    {
        var titleBuilder = new TagBuilder("title");
        // Append HTML-encodes the title, so any markup in it is rendered as text rather than
        // parsed.
        titleBuilder.InnerHtml.Append(title);
        _headBuilder.InnerHtml.AppendHtml(titleBuilder);
        _headBuilder.InnerHtml.AppendHtml("\n");
    }
    
    private void BuildMetaTagsFromValues(
        string title, 
        string description, 
        string keywords, 
        string? authorEmail,
        string? canonicalUrl,
        string? ogImage)
    {
        // 基本 Meta 標籤
        AppendMetaTag("description", description);
        // The description meta tag is always written, even when empty; keywords only when
        // non-empty.
        if (!string.IsNullOrEmpty(keywords))
            AppendMetaTag("keywords", keywords);
        
        // 作者標籤
        if (_settings.EnableAuthorTag && !string.IsNullOrEmpty(authorEmail))
            AppendMetaTag("author", authorEmail);
        
        // Canonical URL
        if (_settings.EnableCanonicalUrl && !string.IsNullOrEmpty(canonicalUrl))
            AppendLinkTag("canonical", canonicalUrl);
        
        // Open Graph 標籤
        if (_settings.EnableOpenGraph)
            BuildOpenGraphTagsFromValues(title, description, canonicalUrl, ogImage);
        
        // Twitter Card 標籤
        if (_settings.EnableTwitterCard)
            BuildTwitterCardTagsFromValues(title, description, ogImage);
    }
    
    private void BuildOpenGraphTagsFromValues(
        string title, 
        string description, 
        string? canonicalUrl,
        string? ogImage)
    {
        _headBuilder.InnerHtml.AppendHtml("\n<!-- Open Graph / Facebook -->\n");
        
        // og:type and og:locale come from settings and are written whenever Open Graph is enabled,
        // with no emptiness check.
        AppendPropertyMetaTag("og:type", _settings.OpenGraphType);
        AppendPropertyMetaTag("og:title", title);
        AppendPropertyMetaTag("og:description", description);
        
        if (!string.IsNullOrEmpty(canonicalUrl))
            AppendPropertyMetaTag("og:url", canonicalUrl);
        
        if (!string.IsNullOrEmpty(_settings.OpenGraphSiteName))
            AppendPropertyMetaTag("og:site_name", _settings.OpenGraphSiteName);
        
        AppendPropertyMetaTag("og:locale", _settings.OpenGraphLocale);
        
        if (!string.IsNullOrEmpty(ogImage))
            AppendPropertyMetaTag("og:image", ogImage);
    }
    
    private void BuildTwitterCardTagsFromValues(
        string title, 
        string description, 
        string? ogImage)
    {
        _headBuilder.InnerHtml.AppendHtml("\n<!-- Twitter Card -->\n");
        
        // Twitter tags use the name attribute via AppendMetaTag, while Open Graph tags use
        // property via AppendPropertyMetaTag.
        AppendMetaTag("twitter:card", _settings.TwitterCardType);
        
        if (!string.IsNullOrEmpty(_settings.TwitterSite))
            AppendMetaTag("twitter:site", _settings.TwitterSite);
        
        if (!string.IsNullOrEmpty(_settings.TwitterCreator))
            AppendMetaTag("twitter:creator", _settings.TwitterCreator);
        
        AppendMetaTag("twitter:title", title);
        AppendMetaTag("twitter:description", description);
        
        if (!string.IsNullOrEmpty(ogImage))
            AppendMetaTag("twitter:image", ogImage);
    }
    
    /// <summary>
    /// Attribute values go through MergeAttribute, so TagBuilder encodes them when the tag is
    /// written.
    /// </summary>
    private void AppendMetaTag(string name, string content)
    {
        var tag = new TagBuilder("meta");
        tag.MergeAttribute("name", name);
        tag.MergeAttribute("content", content);
        _headBuilder.InnerHtml.AppendHtml(tag);
        _headBuilder.InnerHtml.AppendLine();
    }
    
    private void AppendPropertyMetaTag(string property, string content)
    {
        var tag = new TagBuilder("meta");
        tag.MergeAttribute("property", property);
        tag.MergeAttribute("content", content);
        _headBuilder.InnerHtml.AppendHtml(tag);
        _headBuilder.InnerHtml.AppendLine();
    }
    
    private void AppendLinkTag(string rel, string href)
    {
        var tag = new TagBuilder("link");
        tag.MergeAttribute("rel", rel);
        tag.MergeAttribute("href", href);
        _headBuilder.InnerHtml.AppendHtml(tag);
        _headBuilder.InnerHtml.AppendLine();
    }
    
    /// <summary>
    /// 添加頭部頂部內容到head
    /// </summary>
    private void AppendHeaderTop(string headerTop)
    {
        // Header fragments are appended with AppendHtml and are not encoded. Null or empty input
        // is skipped, and a newline precedes each fragment.
        if (!string.IsNullOrEmpty(headerTop))
        {
            _headBuilder.InnerHtml.AppendLine();
            _headBuilder.InnerHtml.AppendHtml(headerTop);
        }
    }
    
    /// <summary>
    /// 添加全局CSS資源到head
    /// </summary>
    private void AppendGlobalStyles(string globalStyles)
    {
        if (!string.IsNullOrEmpty(globalStyles))
        {
            _headBuilder.InnerHtml.AppendLine();
            _headBuilder.InnerHtml.AppendHtml(globalStyles);
        }
    }
    
    /// <summary>
    /// 添加頭部底部內容到head
    /// </summary>
    private void AppendHeaderBottom(string headerBottom)
    {
        if (!string.IsNullOrEmpty(headerBottom))
        {
            _headBuilder.InnerHtml.AppendLine();
            _headBuilder.InnerHtml.AppendHtml(headerBottom);
        }
    }
    
    /// <summary>
    /// A JsonElement of string kind yields its unquoted text. Any other value uses ToString, so a
    /// JsonElement number gives its raw JSON such as "42" and a plain int 42 gives "42". A missing
    /// key or a null value returns null.
    /// </summary>
    private string? GetStringValue(Dictionary<string, object> dict, string key)
    {
        if (dict.TryGetValue(key, out var value))
        {
            if (value is JsonElement jsonElement)
            {
                if (jsonElement.ValueKind == JsonValueKind.String)
                    return jsonElement.GetString();
            }
            return value?.ToString();
        }
        return null;
    }

}
