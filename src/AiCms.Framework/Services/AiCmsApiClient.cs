/*
 * Wraps the CMS HTTP API for templates, media, template pages and categories, using relative URLs
 * that rely on the injected HttpClient's BaseAddress. Authentication is lazy: every call except
 * LoginAsync first runs EnsureAuthenticatedAsync, which logs in with credentials from
 * configuration when no token is held. A successful login stores the token and sets it as the
 * Bearer header on the shared HttpClient, so later requests carry it automatically. Most calls
 * throw HttpRequestException on a non-success status, but GetTemplateByNameAsync returns null
 * instead.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using AiCms.Framework.Models;
using Microsoft.Extensions.Configuration;

namespace AiCms.Framework.Services;

// API client implementation
public class AiCmsApiClient : IAiCmsApiClient
{
    private readonly HttpClient _httpClient;
    private readonly IConfiguration _configuration;
    /// <summary>
    /// Null until a login succeeds. Once set, it is reused for the life of the instance and never
    /// cleared, so EnsureAuthenticatedAsync does not log in again.
    /// </summary>
    private string? _accessToken;

    public AiCmsApiClient(HttpClient httpClient, IConfiguration configuration)
    {
        _httpClient = httpClient;
        _configuration = configuration;
    }

    public async Task<LoginResult> LoginAsync(string userName, string password)
    {
        var loginRequest = new LoginRequest
        {
            UserName = userName,
            Password = password
        };

        var response = await _httpClient.PostAsJsonAsync("/api/general/account/login", loginRequest);
        // A non-success status throws here. A rejected login that still gets a 2xx response is
        // reported through the result's Success flag.
        response.EnsureSuccessStatusCode();

        var result = await response.Content.ReadFromJsonAsync<LoginResult>();

        // Only a successful result with a non-empty token changes state; otherwise any header set
        // by an earlier login stays in place.
        if (result?.Success == true && !string.IsNullOrEmpty(result.Token))
        {
            _accessToken = result.Token;
            _httpClient.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", _accessToken);
        }

        // A null response body becomes a failure result, so callers never receive null.
        return result ?? new LoginResult { Success = false, Message = "Login failed" };
    }

    public async Task<List<SiteTemplateResponseModel>> GetAllTemplatesAsync()
    {
        await EnsureAuthenticatedAsync();

        var response = await _httpClient.GetAsync("/api/site-console/site-template/get-all");
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<List<SiteTemplateResponseModel>>() ?? [];
    }

    public async Task<SiteTemplateResponseModel?> GetTemplateByNameAsync(string name)
    {
        await EnsureAuthenticatedAsync();

        // The name is URL-escaped, e.g. "My Theme" is sent as name=My%20Theme.
        var response = await _httpClient.GetAsync($"/api/site-console/site-template/get-by-name?name={Uri.EscapeDataString(name)}");

        // Any non-success status, including not found, is reported as null rather than as an
        // exception.
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }

        return await response.Content.ReadFromJsonAsync<SiteTemplateResponseModel>();
    }

    public async Task<long> CreateTemplateAsync(SiteTemplateCreateModel model)
    {
        await EnsureAuthenticatedAsync();

        var response = await _httpClient.PostAsJsonAsync("/api/site-console/site-template/create", model);
        response.EnsureSuccessStatusCode();

        // The response body is read as a bare JSON number holding the new template's id.
        return await response.Content.ReadFromJsonAsync<long>();
    }

    public async Task<MediaUploadResponse> UploadMediaAsync(string filePath, string? directoryPath = null, string? description = null)
    {
        await EnsureAuthenticatedAsync();

        if (!File.Exists(filePath))
        {
            throw new FileNotFoundException($"File not found: {filePath}");
        }

        // The using declarations dispose the form, stream and content in reverse order when the
        // method returns, after the request has completed.
        using var form = new MultipartFormDataContent();
        using var fileStream = File.OpenRead(filePath);
        using var fileContent = new StreamContent(fileStream);

        var fileName = Path.GetFileName(filePath);
        fileContent.Headers.ContentType = new MediaTypeHeaderValue(GetContentType(filePath));

        form.Add(fileContent, "file", fileName);

        // Optional form fields are sent only when non-empty, so null and empty strings are both
        // omitted.
        if (!string.IsNullOrEmpty(directoryPath))
        {
            form.Add(new StringContent(directoryPath), "directoryPath");
        }

        if (!string.IsNullOrEmpty(description))
        {
            form.Add(new StringContent(description), "description");
        }

        var response = await _httpClient.PostAsync("/api/site-console/media/upload", form);
        response.EnsureSuccessStatusCode();

        return await response.Content.ReadFromJsonAsync<MediaUploadResponse>()
               ?? throw new InvalidOperationException("Failed to upload media");
    }

    public async Task<List<MediaUploadResponse>> UploadMediaBatchAsync(List<string> filePaths)
    {
        await EnsureAuthenticatedAsync();

        using var form = new MultipartFormDataContent();

        // Every existing file is added under the same field name "files". Missing files are
        // skipped with a console warning, so if none exist the form is posted with no file parts.
        foreach (var filePath in filePaths)
        {
            if (!File.Exists(filePath))
            {
                Console.WriteLine($"Warning: File not found: {filePath}");
                continue;
            }

            var fileStream = File.OpenRead(filePath);
            var fileContent = new StreamContent(fileStream);
            var fileName = Path.GetFileName(filePath);

            fileContent.Headers.ContentType = new MediaTypeHeaderValue(GetContentType(filePath));
            form.Add(fileContent, "files", fileName);
        }

        var response = await _httpClient.PostAsync("/api/site-console/media/upload-batch", form);
        response.EnsureSuccessStatusCode();

        return await response.Content.ReadFromJsonAsync<List<MediaUploadResponse>>() ?? [];
    }

    public async Task<Post> CreateTemplatePageAsync(TemplatePageCreateModel model)
    {
        await EnsureAuthenticatedAsync();

        var response = await _httpClient.PostAsJsonAsync("/api/site-console/post/template-page/create", model);
        response.EnsureSuccessStatusCode();

        return await response.Content.ReadFromJsonAsync<Post>()
               ?? throw new InvalidOperationException("Failed to create template page");
    }

    public async Task<List<CategoryTree>> GetCategoryTreeAsync()
    {
        await EnsureAuthenticatedAsync();

        var response = await _httpClient.GetAsync("/api/site-console/category/tree");
        response.EnsureSuccessStatusCode();

        return await response.Content.ReadFromJsonAsync<List<CategoryTree>>() ?? [];
    }

    public async Task<List<Category>> SearchCategoriesAsync(SearchParameters? parameters = null)
    {
        await EnsureAuthenticatedAsync();

        // A null argument becomes a search for up to 1000 categories; an object passed by the
        // caller is sent unchanged.
        parameters ??= new SearchParameters
        {
            PageSize = 1000
        };

        var response = await _httpClient.PostAsJsonAsync("/api/site-console/category/search", parameters);
        response.EnsureSuccessStatusCode();

        var page = await response.Content.ReadFromJsonAsync<CategoryPage>();
        // Only the records of the returned page are kept, and paging information is dropped.
        return page?.Records ?? [];
    }

    private async Task EnsureAuthenticatedAsync()
    {
        // Checks only that a token is held, not whether the server still accepts it. A token the
        // server rejects shows up as an HTTP error in the calling method.
        if (string.IsNullOrEmpty(_accessToken))
        {
            // The configuration indexer yields null for a missing key, which throws here before
            // any request is sent.
            var userName = _configuration["AiCms:UserName"]
                           ?? throw new InvalidOperationException("AiCms:UserName not configured");
            var password = _configuration["AiCms:Password"]
                           ?? throw new InvalidOperationException("AiCms:Password not configured");

            var loginResult = await LoginAsync(userName, password);
            if (!loginResult.Success)
            {
                throw new InvalidOperationException($"Login failed: {loginResult.Message}");
            }
        }
    }

    private static string GetContentType(string filePath)
    {
        // Lower-casing makes the match case-insensitive, e.g. Logo.PNG maps to image/png. An
        // unknown or absent extension falls back to application/octet-stream.
        var extension = Path.GetExtension(filePath).ToLowerInvariant();
        return extension switch
        {
            ".jpg" or ".jpeg" => "image/jpeg",
            ".png" => "image/png",
            ".gif" => "image/gif",
            ".svg" => "image/svg+xml",
            ".webp" => "image/webp",
            ".css" => "text/css",
            ".js" => "application/javascript",
            ".json" => "application/json",
            ".html" => "text/html",
            ".pdf" => "application/pdf",
            _ => "application/octet-stream"
        };
    }
}
