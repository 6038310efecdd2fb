/*
 * Assembles a Template from one template folder by asking the theme service for each piece in
 * turn. Metadata comes first, and its absence means no template. Next come the .sbn files under
 * pages/ with their data files, then the custom and layout components, converted from loosely
 * typed objects. Everything goes through the Template builder, and layout and head settings are
 * set only when the metadata carries them.
 */
using AiCms.Templates.Models;

namespace AiCms.Framework.Services;

public static class TemplateLoader
{
    private const string PagesFolderName = "pages";

    // Joins the files of templates/<templateId>/ into a Template; null when it has no template.json
    public static async Task<Template?> LoadTemplateAsync(this ITemplateThemeService themeService, string templateId)
    {
        var metadata = await themeService.GetTemplateByIdAsync(templateId);
        if (metadata == null)
        {
            return null;
        }

        var templateDirectory = themeService.GetTemplateDirectory(templateId);
        var pages = new Dictionary<string, TemplatePage>();
        // Pages are read in sorted path order; e.g. pages/home.sbn is keyed home and takes its
        // data from home.data.json.
        foreach (var pageFile in Directory.GetFiles(Path.Combine(templateDirectory, PagesFolderName), "*.sbn").Order())
        {
            var pageName = Path.GetFileNameWithoutExtension(pageFile);
            pages[pageName] = new TemplatePage
            {
                Name = pageName,
                TemplateContent = await themeService.GetPageTemplateContentAsync(templateId, Path.GetFileName(pageFile)),
                Data = await themeService.GetPageDataAsync(templateId, $"{pageName}.data.json")
            };
        }

        var builder = Template.Create(templateId)
            .WithMetadata(metadata)
            .WithTemplatePath(templateDirectory)
            .WithPages(pages)
            .WithCustomComponents(ToComponents(await themeService.LoadCustomComponentsAsync(templateId)))
            .WithLayoutComponents(ToComponents(await themeService.LoadLayoutComponentsAsync(templateId)));

        if (metadata.LayoutSettings != null)
        {
            builder.WithLayoutSettings(metadata.LayoutSettings);
        }

        if (metadata.HeadSettings != null)
        {
            builder.WithHeadSettings(metadata.HeadSettings);
        }

        return builder.Build();
    }

    // The theme service hands each component on as an object with Name, Data, Content and FilePath
    private static Dictionary<string, TemplateComponent> ToComponents(Dictionary<string, object> components)
    {
        // The member access on the dynamic value binds at run time, so a component object lacking
        // any of these members throws a RuntimeBinderException here.
        return components.ToDictionary(kv => kv.Key, kv =>
        {
            dynamic component = kv.Value;
            return new TemplateComponent
            {
                Name = component.Name,
                Data = component.Data,
                TemplateContent = component.Content,
                SourceFilePath = component.FilePath
            };
        });
    }
}
