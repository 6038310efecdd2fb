namespace AiCms.Templates.Validation
{
    /// <summary>
    /// Represents a validation error (blocking)
    /// </summary>
    public class ValidationError
    {
        /// <summary>
        /// Gets or sets the error message
        /// </summary>
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the JSON path of the data where the error occurred
        /// </summary>
        public string? Path { get; set; }
    }
}
