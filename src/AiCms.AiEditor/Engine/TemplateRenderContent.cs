namespace AiCms.ScribanService.Engine;

public class TemplateRenderContent
{
    /// <summary>
    /// 页面名称
    /// </summary>
    public string? PageName { get; set; }

    /// <summary>
    /// 内容模板
    /// </summary>
    public string ContentTemplate { get; set; } = string.Empty;

    /// <summary>
    /// 模板数据
    /// </summary>
    public Dictionary<string, object> Data { get; set; } = new();

    /// <summary>
    /// 数据结构Json Schema
    /// </summary>
    public string? DataJsonSchema { get; set; }

    /// <summary>
    /// 页面Seo元数据
    /// </summary>
    public Dictionary<string, object> PageSeoMetadata { get; set; } = new();
}
