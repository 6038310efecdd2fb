/*
 * Turns stored template and page models into render inputs. A Template becomes a
 * TemplateRenderContext built through a fluent chain. A TemplatePage becomes a
 * TemplateRenderContent whose Data is the page's own data merged with every page component's data.
 */
using AiCms.Templates.Models;

namespace AiCms.ScribanService.Engine;

/// <summary>
/// 渲染上下文構建器擴展方法
/// </summary>
public static class BuildExtensions
{
    /// <summary>
    /// 從 Template 構建渲染上下文
    /// </summary>
    public static TemplateRenderContext BuildRenderContextFromTemplate(this Template template)
    {
        // 構建 TemplateLayoutComponentType 字典
        var layoutComponents = new Dictionary<TemplateLayoutComponentType, TemplateComponent>();
        foreach (var kvp in template.LayoutComponents)
        {
            // Keys that do not parse to a TemplateLayoutComponentType are silently dropped.
            // Parsing ignores case, so two keys differing only in case map to the same entry, and
            // the later one overwrites the earlier.
            if (Enum.TryParse<TemplateLayoutComponentType>(kvp.Key, ignoreCase: true, out var type))
            {
                layoutComponents[type] = kvp.Value;
            }
        }

        return TemplateRenderContext.Create()
            .WithLayoutSettings(template.LayoutSettings)
            .WithHeadSettings(template.HeadSettings)
            .WithCustomComponents(template.CustomComponents.ToDictionary(
                kvp => kvp.Key,
                kvp => kvp.Value
            ))
            .WithLayoutComponents(layoutComponents)
            .WithValidationState(template.ValidationState)
            .Build();
    }

    /// <summary>
    /// 從 TemplatePage 構建渲染內容
    /// </summary>
    public static TemplateRenderContent BuildRenderContentFromPage(this TemplatePage page)
    {
        // 合併頁面資料和組件資料
        var mergedData = new Dictionary<string, object>(page.Data);
        
        // 將 PageComponents 的數據合併到 Data 中
        foreach (var component in page.PageComponents.Values)
        {
            // Component values overwrite page data on key collisions, and a later component
            // overwrites an earlier one; page Data {title:"A"} with component Data {title:"B"}
            // yields title "B".
            foreach (var kv in component.Data)
            {
                // 如果值是複合結構，保持原樣讓 TemplateContextFactory 處理
                mergedData[kv.Key] = kv.Value;
            }
        }

        // A null TemplateContent becomes an empty string.
        return new TemplateRenderContent
        {
            PageName = page.Name,
            ContentTemplate = page.TemplateContent ?? string.Empty,
            Data = mergedData,
            PageSeoMetadata = page.GetMetadata(),
        };
    }
}
