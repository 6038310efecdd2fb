/*
 * Declares the file access behind local templates: reading metadata, page templates, page data and
 * the custom and layout components, giving the template and output folder paths, and writing
 * rendered pages. TemplateLoader builds a whole Template from these calls.
 */
using AiCms.Templates.Models;

namespace AiCms.Framework.Services;

// Reads templates from templates/ and writes rendered pages to templates_outputs/
public interface ITemplateThemeService
{
    Task<List<TemplateMetadata>> GetAllTemplatesAsync();
    Task<TemplateMetadata?> GetTemplateByIdAsync(string templateId);
    Task<string> GetPageTemplateContentAsync(string templateId, string templateFile);
    Task<Dictionary<string, object>> GetPageDataAsync(string templateId, string dataFile);
    Task SaveRenderedPageAsync(string templateId, string outputFile, string content);
    string GetTemplateDirectory(string templateId);
    string GetOutputDirectory(string templateId);
    Task<Dictionary<string, object>> LoadCustomComponentsAsync(string templateId);
    Task<Dictionary<string, object>> LoadLayoutComponentsAsync(string templateId);
}
