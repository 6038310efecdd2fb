using System.Text.Json;
using AiCms.Framework.Services;
using Json.Schema;

namespace AiCms.Templates.Validation;

/// <summary>
/// Validates a template's JSON data files against the JSON schemas beside them.
/// </summary>
public class JsonSchemaDataValidator : IDataValidator
{
    private readonly ITemplateThemeService _themeService;

    public JsonSchemaDataValidator(ITemplateThemeService themeService)
    {
        _themeService = themeService;
    }

    /// <summary>
    /// Data and schema share one base path. A missing schema sets SchemaNotFound and returns
    /// without evaluating. It is an error unless SkipIfSchemaNotFound is set, in which case IsValid
    /// is left as is.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(string templateId, string dataIdentifier, ValidationOptions? options = default)
    {
        options ??= ValidationOptions.Default;
        var basePath = GetBasePath(_themeService.GetTemplateDirectory(templateId), dataIdentifier);
        var result = new ValidationResult
        {
            TemplateId = templateId,
            DataIdentifier = dataIdentifier,
            DataFilePath = basePath + ".data.json",
            SchemaFilePath = basePath + ".schema.json"
        };

        if (!File.Exists(result.SchemaFilePath))
        {
            result.SchemaNotFound = true;
            if (!options.SkipIfSchemaNotFound)
            {
                result.IsValid = false;
                result.Errors.Add(new ValidationError { Message = $"Schema not found: {result.SchemaFilePath}" });
            }

            return result;
        }

        // Each schema file is built in a registry of its own, so that two files with one $id don't clash
        var schema = JsonSchema.FromText(await File.ReadAllTextAsync(result.SchemaFilePath), new BuildOptions { SchemaRegistry = new SchemaRegistry() });
        // A missing data file is checked as an empty object, so only schemas with required members
        // fail it.
        var data = File.Exists(result.DataFilePath) ? await File.ReadAllTextAsync(result.DataFilePath) : "{}";
        using var document = JsonDocument.Parse(data);
        var evaluation = schema.Evaluate(document.RootElement, new EvaluationOptions { OutputFormat = OutputFormat.List });

        result.IsValid = evaluation.IsValid;
        // Each message is "keyword: text". The JSON Pointer location becomes a dotted path:
        // "/items/0/title" gives "$.items.0.title", and the root "" gives "$".
        var errors = (evaluation.Details ?? [])
            .SelectMany(detail => (detail.Errors ?? new Dictionary<string, string>()).Select(error => new ValidationError
            {
                Message = $"{error.Key}: {error.Value}",
                Path = "$" + detail.InstanceLocation.ToString().Replace('/', '.')
            }));
        // MaxErrors of zero or less keeps every error. IsValid reflects all errors, even those cut
        // off here.
        result.Errors.AddRange(options.MaxErrors > 0 ? errors.Take(options.MaxErrors) : errors);

        return result;
    }

    // The data file and its schema share this path: navigation-settings, page:<page>, component:<name>
    private static string GetBasePath(string templateDirectory, string dataIdentifier)
    {
        var components = Path.Combine(templateDirectory, "components");
        // Navigation settings live with the layout Navigation component.
        if (dataIdentifier == "navigation-settings")
        {
            return Path.Combine(components, "layout", "Navigation");
        }

        if (dataIdentifier.StartsWith("page:"))
        {
            // "page:about" gives <template>/pages/about.
            return Path.Combine(templateDirectory, "pages", dataIdentifier["page:".Length..]);
        }

        if (dataIdentifier.StartsWith("component:"))
        {
            var name = dataIdentifier["component:".Length..];
            var custom = Path.Combine(components, "custom", name);
            // A custom component wins when its .sbn file exists. Otherwise the layout folder is
            // used, whether or not the file is there.
            return File.Exists(custom + ".sbn") ? custom : Path.Combine(components, "layout", name);
        }

        // An unknown identifier throws rather than returning an invalid result.
        throw new ArgumentException($"Unknown data identifier: {dataIdentifier}", nameof(dataIdentifier));
    }
}
