namespace AiCms.Templates.Models
{
    /// <summary>
    /// A custom or layout component: its Scriban source and its data
    /// </summary>
    public class TemplateComponent
    {
        /// <summary>
        /// Component name (the file name without extension)
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Data from the component's data.json
        /// </summary>
        public Dictionary<string, object?> Data { get; set; } = new();

        /// <summary>
        /// Raw Scriban template content
        /// </summary>
        public string? TemplateContent { get; set; }

        /// <summary>
        /// Path of the .sbn file the component was read from
        /// </summary>
        public string? SourceFilePath { get; set; }
    }
}
