namespace AiCms.Templates.Validation
{
    /// <summary>
    /// Represents a validation warning (non-blocking)
    /// </summary>
    public class ValidationWarning
    {
        /// <summary>
        /// Gets or sets the warning message
        /// </summary>
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the context where the warning occurred (e.g., file name, data path)
        /// </summary>
        public string? Context { get; set; }

        /// <summary>
        /// Creates a new validation warning
        /// </summary>
        public ValidationWarning()
        {
        }

        /// <summary>
        /// Creates a new validation warning with a message
        /// </summary>
        public ValidationWarning(string message, string? context = null)
        {
            Message = message;
            Context = context;
        }
    }
}
