/*
 * Category is the flat category record returned by search; CategoryTree carries the same fields
 * plus Children, so the tree endpoint can return nested categories in one response.
 */
namespace AiCms.Framework.Models;

public class Category
{
    public long Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public long SiteId { get; set; }
    public long? ParentCategoryId { get; set; }
    public int Level { get; set; }
    public int DisplayOrder { get; set; }
    public CategoryNodeType NodeType { get; set; }
    public string? NodeSlug { get; set; }
    public string? FullSlug { get; set; }
    public string? Description { get; set; }
    public long? TemplateId { get; set; }
    public DateTime CreatedOnUtc { get; set; }
    public DateTime UpdatedOnUtc { get; set; }
}

public class CategoryTree
{
    public long Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public long SiteId { get; set; }
    public long? ParentCategoryId { get; set; }
    public int Level { get; set; }
    public int DisplayOrder { get; set; }
    public CategoryNodeType NodeType { get; set; }
    public string? NodeSlug { get; set; }
    public string? FullSlug { get; set; }
    public string? Description { get; set; }
    public long? TemplateId { get; set; }
    /// <summary>
    /// Nested subcategories. The list is nullable, so traversal code must handle a null list as
    /// well as an empty one.
    /// </summary>
    public List<CategoryTree>? Children { get; set; }
    public DateTime CreatedOnUtc { get; set; }
    public DateTime UpdatedOnUtc { get; set; }
}
