/*
 * Assembles a complete HTML page: a doctype line, then an html element that holds the supplied
 * head and a body built from the section strings in a fixed order. Extra html and body attributes
 * come from the layout settings as one string each. ParseAndAddAttributes splits that string into
 * CSS classes and name-value pairs. Section strings are appended as raw HTML and are not encoded.
 */
using AiCms.ScribanService.Abstractions;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Text.Encodings.Web;
using System.Text.RegularExpressions;
using AiCms.Templates.Models;

namespace AiCms.ScribanService;

/// <summary>
/// 實現HTML文檔構建器，根據頭部、頂部標題內容、主內容和底部構建完整的HTML文檔
/// </summary>
public class HtmlDocumentBuilder : IHtmlDocumentBuilder
{
    private readonly LayoutSettings _layoutSettings;

    public HtmlDocumentBuilder(LayoutSettings layoutSettings)
    {
        _layoutSettings = layoutSettings;
    }

    public string Build(
        TagBuilder headBuilder,
        string topHeaderContent,
        string bodyTopContent,
        string navigationContent,
        string pageContent,
        string footerContent,
        string globalScripts,
        string bodyBottomContent)
    {
        // 構建完整的HTML文檔
        var htmlBuilder = new TagBuilder("html");
        
        // 添加自定義HTML屬性
        var htmlAttributes = _layoutSettings.GetHtmlAttributesString();
        if (!string.IsNullOrEmpty(htmlAttributes))
        {
            ParseAndAddAttributes(htmlBuilder, htmlAttributes);
        }
        
        // 構建body標籤並添加屬性
        var bodyTag = BuildBody(
            topHeaderContent, 
            navigationContent, 
            pageContent, 
            footerContent, 
            globalScripts, 
            bodyTopContent, 
            bodyBottomContent);
            
        // The head goes before the body, with a line break after each, so the html element's
        // children appear in normal document order.
        htmlBuilder.InnerHtml.AppendHtml(headBuilder);
        htmlBuilder.InnerHtml.AppendLine();
        htmlBuilder.InnerHtml.AppendHtml(bodyTag);
        htmlBuilder.InnerHtml.AppendLine();

        var writer = new StringWriter();
        writer.WriteLine("<!DOCTYPE html>");
        // The encoder applies to attribute values that TagBuilder writes; content added through
        // AppendHtml is written exactly as given.
        htmlBuilder.WriteTo(writer, HtmlEncoder.Default);

        return writer.ToString();
    }
    
    /// <summary>
    /// The body order is body-top, top header, navigation, main wrapping the page content, footer,
    /// global scripts, then body-bottom. Only body-top, top header and body-bottom are skipped when
    /// empty.
    /// </summary>
    private TagBuilder BuildBody(
        string topHeaderContent,
        string navigationContent,
        string pageContent,
        string footerContent,
        string globalScripts,
        string bodyTopContent,
        string bodyBottomContent)
    {
        var bodyBuilder = new TagBuilder("body");
        
        // 添加自定義Body屬性
        var bodyAttributes = _layoutSettings.GetBodyAttributesString();
        if (!string.IsNullOrEmpty(bodyAttributes))
        {
            ParseAndAddAttributes(bodyBuilder, bodyAttributes);
        }
        
        // 添加 body-top 區域
        if (!string.IsNullOrEmpty(bodyTopContent))
        {
            bodyBuilder.InnerHtml.AppendHtml(bodyTopContent);
            bodyBuilder.InnerHtml.AppendHtml("\n");
        }
        
        // 添加頂部標題區域
        if (!string.IsNullOrEmpty(topHeaderContent))
        {
            bodyBuilder.InnerHtml.AppendHtml(topHeaderContent);
            bodyBuilder.InnerHtml.AppendHtml("\n");
        }
        
        // 添加導航區域
        bodyBuilder.InnerHtml.AppendHtml(navigationContent);
        // Navigation, main, footer and scripts are appended without an emptiness check, so the
        // main element is present even when the page content is empty.
        bodyBuilder.InnerHtml.AppendHtml("\n");
        
        // 添加主內容區域
        var mainBuilder = new TagBuilder("main");
        mainBuilder.InnerHtml.AppendHtml(pageContent);
        bodyBuilder.InnerHtml.AppendHtml(mainBuilder);
        bodyBuilder.InnerHtml.AppendHtml("\n");
        
        // 添加底部區域
        bodyBuilder.InnerHtml.AppendHtml(footerContent);

        // 添加全局腳本
        bodyBuilder.InnerHtml.AppendHtml(globalScripts);

        // 添加 body-bottom 區域
        if (!string.IsNullOrEmpty(bodyBottomContent))
        {
            // Here the line break goes before the section, because the footer and global scripts
            // ahead of it are joined with no break after them.
            bodyBuilder.InnerHtml.AppendHtml("\n");
            bodyBuilder.InnerHtml.AppendHtml(bodyBottomContent);
        }
        
        return bodyBuilder;
    }
    
    /// <summary>
    /// 解析屬性字符串並添加到TagBuilder
    /// </summary>
    /// <param name="builder">目標TagBuilder</param>
    /// <param name="attributeString">屬性字符串，如：class="lang-zh" id="main" data-theme="dark"</param>
    private void ParseAndAddAttributes(TagBuilder builder, string attributeString)
    {
        if (string.IsNullOrWhiteSpace(attributeString))
            return;

        // 處理 CSS 類名（多個類名用空格分隔）
        if (attributeString.Contains("class="))
        {
            // The class value is handled separately so that each space-separated name goes through
            // AddCssClass. Example: class="lang-zh dark" adds "lang-zh" and "dark".
            var classMatch = Regex.Match(attributeString, @"class=""([^""]*)""");
            if (classMatch.Success)
            {
                var classes = classMatch.Groups[1].Value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                foreach (var cls in classes)
                {
                    builder.AddCssClass(cls);
                }
                // Removing the matched text stops the general pattern below from reading the same
                // class pair again.
                attributeString = attributeString.Replace(classMatch.Value, "").Trim();
            }
        }
            
        // 匹配屬性模式：name="value"
        // 支持 id, data-*, aria-* 等屬性
        var attributePattern = @"(\w+(?:-\w+)*)=""([^""]*)""";
        // Only double-quoted name="value" pairs match, and names may contain hyphens. Example:
        // id="main" data-theme="dark" gives id=main and data-theme=dark. Single-quoted or bare
        // attributes produce no match.
        var matches = Regex.Matches(attributeString, attributePattern);
        
        foreach (Match match in matches)
        {
            var attrName = match.Groups[1].Value;
            var attrValue = match.Groups[2].Value;
            
            // A class pair can still be present if it differs from the first one removed above. It
            // is skipped so that classes come only from AddCssClass.
            if (attrName != "class")
            {
                // MergeAttribute without the replace flag keeps the first value when a name
                // repeats.
                builder.MergeAttribute(attrName, attrValue);
            }
        }
    }
}
