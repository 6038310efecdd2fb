using AiCms.Framework.Services;
using AiCms.Templates.Models;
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

        var validation = await ValidateAsync(validationService, template);
        Console.WriteLine(validation.GetDetailedReport());
        return validation.IsAllValid ? 0 : 1;
    }

    // Pages, custom and layout components; the Navigation layout component is validated as navigation-settings
    internal static Task<AggregatedValidationResult> ValidateAsync(ValidationService validationService, Template template)
    {
        var componentNames = template.CustomComponents.Keys.Concat(template.LayoutComponents.Keys.Where(name =>
            !name.Equals(nameof(TemplateLayoutComponentType.Navigation), StringComparison.OrdinalIgnoreCase)));
        return validationService.ValidateTemplateAsync(template.Id, template.GetPageNames(), componentNames);
    }
}
