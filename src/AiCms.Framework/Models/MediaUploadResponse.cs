/*
 * The server's answer for one uploaded media file; publish prints its FileName and Url for each
 * asset.
 */
namespace AiCms.Framework.Models;

public class MediaUploadResponse
{
    public long Id { get; set; }
    public string FileName { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
    public long Size { get; set; }
    public string? ContentType { get; set; }
    public string? DirectoryPath { get; set; }
    public string? Description { get; set; }
}
