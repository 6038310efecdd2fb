/*
 * Wraps an IDataValidator with named entry points that turn navigation settings, pages and
 * components into identifier strings ("navigation-settings", "page:<name>", "component:<name>")
 * and pass them to ValidateAsync. Each method uses the options given at construction, or
 * ValidationOptions.Default, when the caller passes none. ValidateTemplateAsync builds the full
 * identifier list and runs it through ValidateMultipleAsync. That method validates the identifiers
 * in order and stops at the first invalid result unless ContinueOnError is set.
 */
using Microsoft.Extensions.Logging;

namespace AiCms.Templates.Validation
{
    /// <summary>
    /// High-level service for validating multiple data sources
    /// </summary>
    public class ValidationService
    {
        private readonly IDataValidator _validator;
        /// <summary>
        /// Optional; every log call uses ?. so a missing logger just skips the debug output.
        /// </summary>
        private readonly ILogger<ValidationService>? _logger;
        private readonly ValidationOptions _defaultOptions;

        public ValidationService(
            IDataValidator validator,
            ValidationOptions? defaultOptions = null,
            ILogger<ValidationService>? logger = null)
        {
            _validator = validator;
            // Chosen once here, so every call that passes null options uses this same object.
            _defaultOptions = defaultOptions ?? ValidationOptions.Default;
            _logger = logger;
        }

        /// <summary>
        /// Validates navigation settings
        /// </summary>
        public async Task<ValidationResult> ValidateNavigationSettingsAsync(
            string templateId,
            ValidationOptions? options = null)
        {
            _logger?.LogDebug("Validating navigation settings for template {TemplateId}", templateId);
            return await _validator.ValidateAsync(templateId, "navigation-settings", options ?? _defaultOptions);
        }

        /// <summary>
        /// Validates a page's data.json
        /// </summary>
        public async Task<ValidationResult> ValidatePageDataAsync(
            string templateId,
            string pageName,
            ValidationOptions? options = null)
        {
            _logger?.LogDebug("Validating page data for page {PageName} in template {TemplateId}", pageName, templateId);
            // For example, pageName "about" becomes the identifier "page:about".
            return await _validator.ValidateAsync(templateId, $"page:{pageName}", options ?? _defaultOptions);
        }

        /// <summary>
        /// Validates a component's data
        /// </summary>
        public async Task<ValidationResult> ValidateComponentDataAsync(
            string templateId,
            string componentName,
            ValidationOptions? options = null)
        {
            _logger?.LogDebug("Validating component data for component {ComponentName} in template {TemplateId}", componentName, templateId);
            return await _validator.ValidateAsync(templateId, $"component:{componentName}", options ?? _defaultOptions);
        }

        /// <summary>
        /// Validates multiple data sources and returns aggregated results
        /// </summary>
        public async Task<AggregatedValidationResult> ValidateMultipleAsync(
            string templateId,
            IEnumerable<string> dataIdentifiers,
            ValidationOptions? options = null)
        {
            var results = new List<ValidationResult>();
            // Resolved once before the loop, so every identifier is validated with the same
            // options and the stop check reads the same ContinueOnError.
            options ??= _defaultOptions;

            foreach (var identifier in dataIdentifiers)
            {
                // Each validation is awaited before the next starts, so results keep the input
                // order.
                var result = await _validator.ValidateAsync(templateId, identifier, options);
                results.Add(result);

                // The failed result is added before breaking, so the aggregate includes and counts
                // it; later identifiers are never validated. For example, [navigation-settings,
                // page:a, page:b] with page:a invalid and ContinueOnError false gives two results,
                // one of them failed.
                if (!result.IsValid && !options.ContinueOnError)
                {
                    break;
                }
            }

            // An empty identifier list yields no results, and the aggregate then reports all valid
            // with zero counts.
            return new AggregatedValidationResult(results);
        }

        /// <summary>
        /// Validates all pages and components in a template
        /// </summary>
        public async Task<AggregatedValidationResult> ValidateTemplateAsync(
            string templateId,
            IEnumerable<string> pageNames,
            IEnumerable<string> componentNames,
            ValidationOptions? options = null)
        {
            // Navigation settings come first, so when ContinueOnError is off a navigation failure
            // ends the run before any page or component is checked.
            var dataIdentifiers = new List<string> { "navigation-settings" };
            dataIdentifiers.AddRange(pageNames.Select(p => $"page:{p}"));
            dataIdentifiers.AddRange(componentNames.Select(c => $"component:{c}"));

            return await ValidateMultipleAsync(templateId, dataIdentifiers, options);
        }
    }
}
