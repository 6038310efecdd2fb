/*
 * Declares the AiCms server operations: login, listing templates and finding one by name, creating
 * templates and page posts, uploading media singly or in a batch, and reading categories as a tree
 * or through a search whose parameters are optional.
 */
using AiCms.Framework.Models;

namespace AiCms.Framework.Services;

// API client of the AiCms server
public interface IAiCmsApiClient
{
    Task<LoginResult> LoginAsync(string userName, string password);
    Task<List<SiteTemplateResponseModel>> GetAllTemplatesAsync();
    Task<SiteTemplateResponseModel?> GetTemplateByNameAsync(string name);
    Task<long> CreateTemplateAsync(SiteTemplateCreateModel model);
    Task<MediaUploadResponse> UploadMediaAsync(string filePath, string? directoryPath = null, string? description = null);
    Task<List<MediaUploadResponse>> UploadMediaBatchAsync(List<string> filePaths);
    Task<Post> CreateTemplatePageAsync(TemplatePageCreateModel model);
    Task<List<CategoryTree>> GetCategoryTreeAsync();
    Task<List<Category>> SearchCategoriesAsync(SearchParameters? parameters = null);
}
