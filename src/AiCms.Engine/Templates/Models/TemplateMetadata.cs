namespace AiCms.Templates.Models
{
    /// <summary>
    /// Template information read from template.json
    /// </summary>
    public class TemplateMetadata
    {
        /// <summary>
        /// Template ID (the template's folder name)
        /// </summary>
        public string TemplateId { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public string? Description { get; set; }

        public string? Version { get; set; }

        /// <summary>
        /// Layout settings, when template.json has them
        /// </summary>
        public LayoutSettings? LayoutSettings { get; set; }

        /// <summary>
        /// Head settings, when template.json has them
        /// </summary>
        public HeadSettings? HeadSettings { get; set; }
    }
}
