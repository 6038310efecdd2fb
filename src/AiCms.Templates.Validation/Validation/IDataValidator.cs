using System.Threading.Tasks;


namespace AiCms.Templates.Validation;

/// <summary>
/// Validator API for template data.
/// </summary>
public interface IDataValidator
{
    /// <summary>
    /// Validates the data identified by <paramref name="dataIdentifier"/> against a template.
    /// </summary>
    /// <param name="templateId">Template ID.</param>
    /// <param name="dataIdentifier">Identifier of the data to validate.</param>
    /// <param name="options">Optional validation options.</param>
    /// <returns>Validation result.</returns>
    Task<ValidationResult> ValidateAsync(string templateId, string dataIdentifier, ValidationOptions? options = default);
}
