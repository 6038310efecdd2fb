/*
 * Renders each page of a local template to an HTML file after validating the template's data. If
 * any validation result says not to continue, nothing is rendered: it prints a summary and returns
 * 1. Otherwise every page is rendered with one shared render context and written out. A failed
 * page sets exit code 1 without stopping the others.
 */
using AiCms.Framework.Services;
using AiCms.ScribanService.Engine;
using AiCms.Templates.Validation;

namespace AiCms.Framework.Commands;

// render <templateId>: every page of the template to templates_outputs/<templateId>/
public class RenderCommandHandler(
    ITemplateThemeService themeService,
    ITemplateRenderEngine renderEngine,
    ValidationService validationService) : ICommandHandler
{
    public async Task<int> HandleAsync(CommandOptions options)
    {
        var template = await TemplateCommand.LoadAsync(themeService, options);
        if (template == null)
        {
            return 1;
        }

        // Data that breaks its schema is not rendered
        var validation = await TemplateCommand.ValidateAsync(validationService, template);
        if (validation.Results.Any(result => !result.ShouldContinue(ValidationOptions.Default)))
        {
            Console.WriteLine(validation.GetSummary());
            return 1;
        }

        // Built once from the template and reused for every page.
        var renderContext = template.BuildRenderContextFromTemplate();
        var exitCode = 0;
        foreach (var page in template.Pages.Values)
        {
            var result = await renderEngine.RenderContent(renderContext, page.BuildRenderContentFromPage());

            // A failed page still gets the error page the engine built
            await themeService.SaveRenderedPageAsync(template.Id, page.GetOutputFileName(), result.RenderedHtml);
            // This path is only for the message; the file itself is written by the call above.
            var outputPath = Path.Combine(themeService.GetOutputDirectory(template.Id), page.GetOutputFileName());
            if (result.Success)
            {
                Console.WriteLine($"Rendered {page.Name}: {outputPath}");
            }
            else
            {
                // ErrorDetails may be null, which leaves the component part of this line blank.
                Console.WriteLine($"Failed {page.Name} in {result.ErrorDetails?.ComponentType} {result.ErrorDetails?.ComponentName}: {outputPath}");
                Console.WriteLine(result.ErrorMessage);
                exitCode = 1;
            }
        }

        return exitCode;
    }
}
