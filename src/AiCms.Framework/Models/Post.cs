/*
 * Holds the request body for creating a template page post and the post the server returns.
 * Publish fills the request from a local page and prints the returned Id and CategoryId.
 */
namespace AiCms.Framework.Models;

public class TemplatePageCreateModel
{
    public long SiteTemplateId { get; set; }
    public long? CategoryId { get; set; }
    public string Title { get; set; } = string.Empty;
    public string Slug { get; set; } = string.Empty;
    public string? TemplateContent { get; set; }
    public Dictionary<string, object> Data { get; set; } = new();
}

public class Post
{
    public long Id { get; set; }
    public string Title { get; set; } = string.Empty;
    public string? Slug { get; set; }
    public long? CategoryId { get; set; }
    public long? SiteTemplateId { get; set; }
    public DateTime CreatedOnUtc { get; set; }
}
