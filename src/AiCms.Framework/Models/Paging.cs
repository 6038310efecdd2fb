/*
 * Paging counters and search parameters for server list calls; SearchParameters asks for 20 items
 * per page by default.
 */
namespace AiCms.Framework.Models;

public class Paging
{
    public int PageIndex { get; set; }
    public int PageSize { get; set; }
    public int TotalCount { get; set; }
}

public class SearchParameters
{
    public int PageIndex { get; set; }
    public int PageSize { get; set; } = 20;
    public string? Keyword { get; set; }
}
