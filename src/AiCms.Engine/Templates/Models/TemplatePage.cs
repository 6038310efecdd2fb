namespace AiCms.Templates.Models
{
    /// <summary>
    /// Represents a template page with its data and components
    /// </summary>
    public class TemplatePage
    {
        /// <summary>
        /// Page name/identifier
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Raw data from page.json
        /// </summary>
        public Dictionary<string, object> Data { get; set; } = new();

        /// <summary>
        /// Page-specific metadata from page.json
        /// </summary>
        public Dictionary<string, object> Metadata { get; set; } = new();

        /// <summary>
        /// Components used on this page
        /// </summary>
        public Dictionary<string, TemplateComponent> PageComponents { get; set; } = new();

        /// <summary>
        /// Raw template content for the page
        /// </summary>
        public string? TemplateContent { get; set; }

        /// <summary>
        /// Determines if this is the index/home page
        /// </summary>
        public bool IsIndex => Name.Equals("home", StringComparison.OrdinalIgnoreCase) ||
                              Name.Equals("index", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Gets the output filename for this page
        /// </summary>
        public string GetOutputFileName()
        {
            return IsIndex ? "index.html" : $"{Name}.html";
        }

        /// <summary>
        /// Gets the effective metadata for this page (either defined metadata or all data)
        /// </summary>
        public Dictionary<string, object> GetMetadata()
        {
            // Return explicitly defined metadata if available
            if (Metadata.Any())
            {
                return Metadata;
            }

            // Fall back to metadata from Data.metadata
            if (Data.TryGetValue("metadata", out var metaObj))
            {
                if (metaObj is Dictionary<string, object> metaDict)
                {
                    return metaDict;
                }
                if (metaObj is System.Text.Json.JsonElement jsonElement && jsonElement.ValueKind == System.Text.Json.JsonValueKind.Object)
                {
                    var dict = new Dictionary<string, object>();
                    foreach (var prop in jsonElement.EnumerateObject())
                    {
                        dict[prop.Name] = prop.Value;
                    }
                    return dict;
                }
            }

            // Last fallback: return entire Data object
            return Data;
        }
    }
}
