using AiCms.Framework.Services;
using AiCms.Templates.Models;
using AiCms.Templates.Validation;

namespace AiCms.Framework.Commands;

internal static class TemplateCommand
{
    // The template that the command's first argument names; null, once said so, when there is none
    public static async Task<Template?> LoadAsync(ITemplateThemeService themeService, CommandOptions options)
    {
        var templateId = options.Arguments[0];
        var template = await themeService.LoadTemplateAsync(templateId);
        if (template == null)
        {
            Console.WriteLine($"Template '{templateId}' not found");
        }

        return template;
    }

    // Pages, custom and layout components; the Navigation layout component is validated as navigation-settings
    public static Task<AggregatedValidationResult> ValidateAsync(ValidationService validationService, Template template)
    {
        var componentNames = template.CustomComponents.Keys.Concat(template.LayoutComponents.Keys.Where(name =>
            !name.Equals(nameof(TemplateLayoutComponentType.Navigation), StringComparison.OrdinalIgnoreCase)));
        return validationService.ValidateTemplateAsync(template.Id, template.GetPageNames(), componentNames);
    }
}
