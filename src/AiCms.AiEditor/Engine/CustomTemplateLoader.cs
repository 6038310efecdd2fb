/*
 * Resolves Scriban include names to template text kept in the render context's custom components,
 * so includes are never read from disk. GetPath strips a trailing ".scriban", and Load uses the
 * result as the lookup key.
 */
using Scriban;
using Scriban.Runtime;
using Scriban.Syntax;
using Scriban.Parsing;

namespace AiCms.ScribanService.Engine;


/// <summary>
/// Scriban 模板加载器
/// 負責從 TemplateRenderContext 中獲取 include 模板
/// </summary>
public class CustomTemplateLoader : Scriban.Runtime.ITemplateLoader
{
    private readonly TemplateRenderContext _renderContext;

    public CustomTemplateLoader(TemplateRenderContext renderContext)
    {
        _renderContext = renderContext;
    }

    public string GetPath(TemplateContext context, SourceSpan callerSpan, string templateName)
    {
        // 移除 .scriban 扩展名
        if (templateName.EndsWith(".scriban"))
        {
            // Example: "hero.scriban" becomes "hero", so both spellings of an include reach the
            // same component.
            templateName = templateName.Substring(0, templateName.Length - ".scriban".Length);
        }
        
        // 返回模板名稱（無擴展名）
        return templateName;
    }

    public string Load(TemplateContext context, SourceSpan callerSpan, string templatePath)
    {
        // 從 CustomComponents 中根據名稱查找模板內容
        if (_renderContext.CustomComponents.TryGetValue(templatePath, out var component))
        {
            // A missing component, or one with null content, yields an empty string, so the
            // include renders nothing instead of failing.
            return component.TemplateContent ?? string.Empty;
        }

        // 組件不存在
        return string.Empty;
    }

    public ValueTask<string> LoadAsync(TemplateContext context, SourceSpan callerSpan, string templatePath)
    {
        // 異步加載的實現（直接同步返回）
        return new ValueTask<string>(Load(context, callerSpan, templatePath));
    }
}
