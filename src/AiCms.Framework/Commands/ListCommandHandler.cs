/*
 * Lists the local templates the theme service finds, one tab-separated line each with id, name,
 * version and description; an empty set prints a notice, and it returns 0 either way.
 */
using AiCms.Framework.Services;

namespace AiCms.Framework.Commands;

// list: the templates in templates/
public class ListCommandHandler(ITemplateThemeService themeService) : ICommandHandler
{
    public async Task<int> HandleAsync(CommandOptions options)
    {
        var templates = await themeService.GetAllTemplatesAsync();
        if (templates.Count == 0)
        {
            Console.WriteLine("No templates found in templates/");
        }

        foreach (var template in templates)
        {
            Console.WriteLine($"{template.TemplateId}\t{template.Name}\t{template.Version}\t{template.Description}");
        }

        return 0;
    }
}
