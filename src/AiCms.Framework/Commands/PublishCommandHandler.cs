/*
 * Publishes one local template to the AiCms server in three steps. First it reuses the server
 * template with the same name or creates one from the local metadata, settings and components.
 * Next it uploads every file under the template's assets folder in one batch. Last it creates one
 * page post per local page, tied to that server template. It returns 1 only when the template
 * cannot be loaded.
 */
using AiCms.Framework.Models;
using AiCms.Framework.Services;

namespace AiCms.Framework.Commands;

// publish <templateId>: the template, its assets and its pages to the AiCms server
public class PublishCommandHandler(ITemplateThemeService themeService, IAiCmsApiClient apiClient) : ICommandHandler
{
    public async Task<int> HandleAsync(CommandOptions options)
    {
        var template = await TemplateCommand.LoadAsync(themeService, options);
        if (template == null)
        {
            return 1;
        }

        var metadata = template.Metadata;
        // When a server template with this name already exists, its id is used as is and nothing
        // local is sent for it.
        var siteTemplateId = (await apiClient.GetTemplateByNameAsync(metadata.Name))?.Id
                             ?? await apiClient.CreateTemplateAsync(new SiteTemplateCreateModel
                             {
                                 Name = metadata.Name,
                                 Description = metadata.Description,
                                 Version = metadata.Version,
                                 LayoutSettings = template.LayoutSettings,
                                 HeadSettings = template.HeadSettings,
                                 LayoutComponents = template.LayoutComponents,
                                 CustomComponents = template.CustomComponents
                             });
        Console.WriteLine($"Site template '{metadata.Name}': {siteTemplateId}");

        var assetsDirectory = Path.Combine(themeService.GetTemplateDirectory(template.Id), "assets");
        // Files are sorted by path so the upload order is stable; a missing assets folder skips
        // the upload call.
        List<string> assets = Directory.Exists(assetsDirectory)
            ? Directory.GetFiles(assetsDirectory, "*", SearchOption.AllDirectories).Order().ToList()
            : [];
        foreach (var media in assets.Count > 0 ? await apiClient.UploadMediaBatchAsync(assets) : [])
        {
            Console.WriteLine($"Asset {media.FileName}: {media.Url}");
        }

        // A page goes into the category whose slug is the page's name
        var categories = await apiClient.SearchCategoriesAsync();
        foreach (var page in template.Pages.Values)
        {
            // Title is the page metadata's title entry, falling back to the page name when the
            // entry is absent or its ToString gives null.
            var post = await apiClient.CreateTemplatePageAsync(new TemplatePageCreateModel
            {
                SiteTemplateId = siteTemplateId,
                CategoryId = categories.FirstOrDefault(c => string.Equals(c.NodeSlug, page.Name, StringComparison.OrdinalIgnoreCase))?.Id,
                Title = page.GetMetadata().TryGetValue("title", out var title) ? title.ToString() ?? page.Name : page.Name,
                Slug = page.Name,
                TemplateContent = page.TemplateContent,
                Data = page.Data
            });
            Console.WriteLine($"Page {page.Name}: post {post.Id}, category {post.CategoryId?.ToString() ?? "none"}");
        }

        return 0;
    }
}
