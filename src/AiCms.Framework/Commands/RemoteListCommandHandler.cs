/*
 * Lists the templates stored on the AiCms server, one tab-separated line each with id, name,
 * version and description; an empty list prints a notice, and it returns 0 either way.
 */
using AiCms.Framework.Services;

namespace AiCms.Framework.Commands;

// remote-list: the templates on the AiCms server
public class RemoteListCommandHandler(IAiCmsApiClient apiClient) : ICommandHandler
{
    public async Task<int> HandleAsync(CommandOptions options)
    {
        var templates = await apiClient.GetAllTemplatesAsync();
        if (templates.Count == 0)
        {
            Console.WriteLine("No templates on the server");
        }

        foreach (var template in templates)
        {
            Console.WriteLine($"{template.Id}\t{template.Name}\t{template.Version}\t{template.Description}");
        }

        return 0;
    }
}
