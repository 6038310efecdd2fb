/*
 * Holds the server's view of a site template and the request for creating one. Publish looks a
 * template up by name and, only when none exists, sends a create model with the local metadata,
 * settings and both component dictionaries, which default to empty.
 */
using AiCms.Templates.Models;

namespace AiCms.Framework.Models;

public class SiteTemplateResponseModel
{
    public long Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string? Version { get; set; }
    public DateTime CreatedOnUtc { get; set; }
}

public class SiteTemplateCreateModel
{
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string? Version { get; set; }
    public LayoutSettings? LayoutSettings { get; set; }
    public HeadSettings? HeadSettings { get; set; }
    public IReadOnlyDictionary<string, TemplateComponent> LayoutComponents { get; set; } = new Dictionary<string, TemplateComponent>();
    public IReadOnlyDictionary<string, TemplateComponent> CustomComponents { get; set; } = new Dictionary<string, TemplateComponent>();
}
