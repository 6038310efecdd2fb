namespace AiCms.Templates.Validation
{
    /// <summary>
    /// Validation result of one page
    /// </summary>
    public class PageValidationResult
    {
        public string PageName { get; set; } = string.Empty;
        public List<string> Errors { get; set; } = new();
        public List<string> Warnings { get; set; } = new();
    }

    /// <summary>
    /// Validation result of one component
    /// </summary>
    public class ComponentValidationResult
    {
        public string ComponentName { get; set; } = string.Empty;
        public List<string> Errors { get; set; } = new();
        public List<string> Warnings { get; set; } = new();
    }
}
