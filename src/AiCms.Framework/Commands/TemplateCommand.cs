using AiCms.Framework.Services;
using AiCms.Templates.Models;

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
}
