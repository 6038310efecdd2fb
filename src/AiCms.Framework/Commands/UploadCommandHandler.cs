using AiCms.Framework.Models;
using AiCms.Framework.Services;

namespace AiCms.Framework.Commands;

// upload <file> [--dir <path>] [--description <text>], or upload <file> <file>...
public class UploadCommandHandler(IAiCmsApiClient apiClient) : ICommandHandler
{
    public async Task<int> HandleAsync(CommandOptions options)
    {
        // With exactly one file, --dir and --description are sent. With several, the batch call
        // takes only the paths, so both options are ignored.
        List<MediaUploadResponse> uploaded = options.Arguments.Count == 1
            ? [await apiClient.UploadMediaAsync(options.Arguments[0], options.Options.GetValueOrDefault("dir"), options.Options.GetValueOrDefault("description"))]
            : await apiClient.UploadMediaBatchAsync(options.Arguments);

        foreach (var media in uploaded)
        {
            Console.WriteLine($"{media.FileName}: {media.Url}");
        }

        // A file that was not found is skipped with a warning, and the command fails
        return uploaded.Count == options.Arguments.Count ? 0 : 1;
    }
}
