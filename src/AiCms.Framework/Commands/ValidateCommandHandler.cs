/*
 * Validates a local template's pages and components against their JSON schemas and prints the
 * detailed report. It returns 0 only when everything is valid, and 1 when a result is invalid or
 * the template is missing.
 */
using AiCms.Framework.Services;
using AiCms.Templates.Validation;

namespace AiCms.Framework.Commands;

// validate <templateId>: the template's data against its JSON schemas
public class ValidateCommandHandler(ITemplateThemeService themeService, ValidationService validationService) : ICommandHandler
{
    public async Task<int> HandleAsync(CommandOptions options)
    {
        var template = await TemplateCommand.LoadAsync(themeService, options);
        if (template == null)
        {
            return 1;
        }

        var validation = await TemplateCommand.ValidateAsync(validationService, template);
        Console.WriteLine(validation.GetDetailedReport());
        return validation.IsAllValid ? 0 : 1;
    }
}
