namespace AiCms.Templates.Validation
{
    /// <summary>
    /// Options for controlling validation behavior
    /// </summary>
    public class ValidationOptions
    {
        /// <summary>
        /// If true, validation will continue even if errors are found.
        /// Default: false (stop on first error)
        /// </summary>
        public bool ContinueOnError { get; set; } = false;

        /// <summary>
        /// If true, validation will skip if schema file is not found.
        /// Default: true
        /// </summary>
        public bool SkipIfSchemaNotFound { get; set; } = true;

        /// <summary>
        /// If true, custom validation rules will be run in addition to schema validation.
        /// Default: true
        /// </summary>
        public bool EnableCustomValidations { get; set; } = true;

        /// <summary>
        /// Maximum number of errors to collect before stopping validation.
        /// Set to 0 for unlimited errors.
        /// Default: 0 (unlimited)
        /// </summary>
        public int MaxErrors { get; set; } = 0;

        /// <summary>
        /// Creates default validation options
        /// </summary>
        public static ValidationOptions Default => new();

        /// <summary>
        /// Creates strict validation options (no skipping, stop on error)
        /// </summary>
        public static ValidationOptions Strict => new()
        {
            ContinueOnError = false,
            SkipIfSchemaNotFound = false,
            EnableCustomValidations = true
        };

        /// <summary>
        /// Creates lenient validation options (skip missing schemas, continue on error)
        /// </summary>
        public static ValidationOptions Lenient => new()
        {
            ContinueOnError = true,
            SkipIfSchemaNotFound = true,
            EnableCustomValidations = false
        };
    }
}
