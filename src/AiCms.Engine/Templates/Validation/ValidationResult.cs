namespace AiCms.Templates.Validation
{
    /// <summary>
    /// Represents the result of a schema validation
    /// </summary>
    public class ValidationResult
    {
        /// <summary>
        /// Gets or sets whether the data is valid against the schema
        /// </summary>
        public bool IsValid { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the schema was not found
        /// </summary>
        public bool SchemaNotFound { get; set; }

        /// <summary>
        /// Gets or sets the template ID
        /// </summary>
        public string TemplateId { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the data identifier that was validated
        /// </summary>
        public string DataIdentifier { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the list of validation errors
        /// </summary>
        public List<ValidationError> Errors { get; set; } = new();

        /// <summary>
        /// Gets or sets the list of validation warnings
        /// </summary>
        public List<ValidationWarning> Warnings { get; set; } = new();

        /// <summary>
        /// Gets or sets the validation timestamp
        /// </summary>
        public DateTime ValidationTime { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Gets or sets the data file path that was validated
        /// </summary>
        public string? DataFilePath { get; set; }

        /// <summary>
        /// Gets or sets the schema file path that was used for validation
        /// </summary>
        public string? SchemaFilePath { get; set; }

        /// <summary>
        /// Determines whether generation should continue based on validation and options
        /// </summary>
        /// <param name="options">Validation options</param>
        /// <returns>True if generation should continue</returns>
        public bool ShouldContinue(ValidationOptions options)
        {
            if (!IsValid)
            {
                return options?.ContinueOnError ?? false;
            }
            return true;
        }

        /// <summary>
        /// Gets a human-readable summary of the validation result
        /// </summary>
        public string GetSummary()
        {
            if (SchemaNotFound)
            {
                return $"? Schema not found for {DataIdentifier}. Validation skipped.";
            }
            
            if (IsValid && Warnings.Count == 0)
            {
                return $"? {DataIdentifier} is valid.";
            }

            var parts = new List<string>();
            
            if (!IsValid)
            {
                parts.Add($"? Validation failed for {DataIdentifier} with {Errors.Count} error(s)");
            }
            
            if (Warnings.Count > 0)
            {
                parts.Add($"? {Warnings.Count} warning(s)");
            }

            return string.Join(". ", parts);
        }

        /// <summary>
        /// Gets a detailed report of all validation issues
        /// </summary>
        public string GetDetailedReport()
        {
            var lines = new List<string>
            {
                new string('=', 80),
                $"Validation Report",
                new string('=', 80),
                "",
                $"Template ID: {TemplateId}",
                $"Data: {DataIdentifier}",
                $"Validation Time: {ValidationTime:yyyy-MM-dd HH:mm:ss}",
                $"Status: {(IsValid ? "? VALID" : "? INVALID")}",
                ""
            };

            if (SchemaNotFound)
            {
                lines.Add("? Schema file not found - validation skipped");
                lines.Add("");
            }

            if (Errors.Count > 0)
            {
                lines.Add($"Errors ({Errors.Count}):");
                lines.Add(new string('-', 80));
                for (int i = 0; i < Errors.Count; i++)
                {
                    lines.Add($"{i + 1}. {Errors[i].Message}");
                    if (!string.IsNullOrEmpty(Errors[i].Path))
                    {
                        lines.Add($"   Path: {Errors[i].Path}");
                    }
                }
                lines.Add("");
            }

            if (Warnings.Count > 0)
            {
                lines.Add($"Warnings ({Warnings.Count}):");
                lines.Add(new string('-', 80));
                for (int i = 0; i < Warnings.Count; i++)
                {
                    lines.Add($"{i + 1}. {Warnings[i].Message}");
                }
                lines.Add("");
            }

            lines.Add(new string('=', 80));

            return string.Join(Environment.NewLine, lines);
        }
    }
}
