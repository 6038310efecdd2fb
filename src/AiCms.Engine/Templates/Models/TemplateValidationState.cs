using AiCms.Templates.Validation;

namespace AiCms.Templates.Models
{
    /// <summary>
    /// Holds validation state for a template
    /// </summary>
    public class TemplateValidationState
    {
        /// <summary>
        /// Whether the template passed validation
        /// </summary>
        public bool IsValid { get; set; } = true;

        /// <summary>
        /// Collection of validation errors
        /// </summary>
        public List<string> Errors { get; set; } = new();

        /// <summary>
        /// Collection of validation warnings
        /// </summary>
        public List<string> Warnings { get; set; } = new();

        /// <summary>
        /// Navigation settings validation result
        /// </summary>
        public ValidationResult? NavigationValidation { get; set; }

        /// <summary>
        /// Per-page validation results
        /// </summary>
        public Dictionary<string, PageValidationResult> PageValidations { get; set; } = new();

        /// <summary>
        /// Per-component validation results
        /// </summary>
        public Dictionary<string, ComponentValidationResult> ComponentValidations { get; set; } = new();

        /// <summary>
        /// Timestamp of validation
        /// </summary>
        public DateTime ValidationTime { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Adds an error to the validation state
        /// </summary>
        public void AddError(string error)
        {
            Errors.Add(error);
            IsValid = false;
        }

        /// <summary>
        /// Adds a warning to the validation state
        /// </summary>
        public void AddWarning(string warning)
        {
            Warnings.Add(warning);
        }

        /// <summary>
        /// Gets all validation errors including page and component errors
        /// </summary>
        public IEnumerable<string> GetAllErrors()
        {
            var allErrors = new List<string>(Errors);

            foreach (var pageValidation in PageValidations.Values)
            {
                allErrors.AddRange(pageValidation.Errors.Select(e => $"Page '{pageValidation.PageName}': {e}"));
            }

            foreach (var componentValidation in ComponentValidations.Values)
            {
                allErrors.AddRange(componentValidation.Errors.Select(e => $"Component '{componentValidation.ComponentName}': {e}"));
            }

            if (NavigationValidation != null && !NavigationValidation.IsValid)
            {
                allErrors.AddRange(NavigationValidation.Errors.Select(e => $"Navigation: {e.Message}"));
            }

            return allErrors;
        }

        /// <summary>
        /// Gets a summary of validation results
        /// </summary>
        public string GetSummary()
        {
            var errorCount = Errors.Count + PageValidations.Values.Sum(p => p.Errors.Count) + ComponentValidations.Values.Sum(c => c.Errors.Count) + (NavigationValidation?.Errors.Count ?? 0);
            var warningCount = Warnings.Count + PageValidations.Values.Sum(p => p.Warnings.Count) + ComponentValidations.Values.Sum(c => c.Warnings.Count) + (NavigationValidation?.Warnings.Count ?? 0);

            return $"Validation: {(IsValid ? "PASSED" : "FAILED")} - {errorCount} error(s), {warningCount} warning(s)";
        }
    }
}
