// Stand-in for the AiCms server, which can't be had here: a small in-memory replacement of the
// endpoints that TemplateStarter's AiCmsApiClient calls, written from those calls. It is not the
// real server. Its account is in appsettings.json, its categories in categories.json, and the
// uploaded files are kept in the folder that the MediaPath setting names.
using System.Collections.Concurrent;
using System.Text.Json;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions
{
    Args = args,
    ContentRootPath = AppContext.BaseDirectory
});
var app = builder.Build();

var account = app.Configuration.GetSection("Account");
var mediaPath = Path.GetFullPath(app.Configuration["MediaPath"] ?? "media", AppContext.BaseDirectory);
var categories = JsonSerializer.Deserialize<List<Category>>(
    File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "categories.json")), JsonSerializerOptions.Web)!;
var tokens = new ConcurrentDictionary<string, string>();
var templates = new ConcurrentDictionary<long, SiteTemplate>();
var posts = new ConcurrentDictionary<long, Post>();
var templateLock = new object();
long lastId = 0;

app.MapPost("/api/general/account/login", (LoginRequest login) =>
{
    if (login.UserName != account["UserName"] || login.Password != account["Password"])
    {
        return Results.Ok(new { success = false, message = "Invalid user name or password" });
    }

    var token = Guid.NewGuid().ToString("N");
    tokens[token] = login.UserName;
    return Results.Ok(new { success = true, token });
});

// Every site-console call needs a token that login issued
var console = app.MapGroup("/api/site-console").AddEndpointFilter(async (context, next) =>
{
    var authorization = context.HttpContext.Request.Headers.Authorization.ToString();
    return authorization.StartsWith("Bearer ") && tokens.ContainsKey(authorization["Bearer ".Length..])
        ? await next(context)
        : Results.Unauthorized();
});

console.MapGet("/site-template/get-all", () => templates.Values.OrderBy(t => t.Id));

console.MapGet("/site-template/get-by-name", (string name) =>
    templates.Values.FirstOrDefault(t => t.Name == name) is { } template ? Results.Ok(template) : Results.NotFound());

console.MapPost("/site-template/create", (SiteTemplateCreate model) =>
{
    lock (templateLock)
    {
        if (templates.Values.Any(t => t.Name == model.Name))
        {
            return Results.Conflict($"A site template named '{model.Name}' exists");
        }

        var template = new SiteTemplate(Interlocked.Increment(ref lastId), model.Name, model.Description, model.Version, DateTime.UtcNow);
        templates[template.Id] = template;
        return Results.Ok(template.Id);
    }
});

console.MapPost("/media/upload", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    return form.Files.GetFile("file") is { } file
        ? Results.Ok(await SaveMediaAsync(request, file, form["directoryPath"], form["description"]))
        : Results.BadRequest("No file");
});

console.MapPost("/media/upload-batch", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var uploaded = new List<Media>();
    foreach (var file in form.Files.GetFiles("files"))
    {
        uploaded.Add(await SaveMediaAsync(request, file, null, null));
    }

    return uploaded;
});

console.MapPost("/post/template-page/create", (TemplatePageCreate model) =>
{
    if (!templates.ContainsKey(model.SiteTemplateId))
    {
        return Results.BadRequest($"Unknown site template {model.SiteTemplateId}");
    }

    var post = new Post(Interlocked.Increment(ref lastId), model.Title, model.Slug, model.CategoryId, model.SiteTemplateId, DateTime.UtcNow);
    posts[post.Id] = post;
    return Results.Ok(post);
});

console.MapGet("/category/tree", () => BuildTree(null));

console.MapPost("/category/search", (SearchParameters search) =>
{
    var matches = categories
        .Where(c => string.IsNullOrEmpty(search.Keyword)
                    || c.Name.Contains(search.Keyword, StringComparison.OrdinalIgnoreCase)
                    || (c.NodeSlug?.Contains(search.Keyword, StringComparison.OrdinalIgnoreCase) ?? false))
        .OrderBy(c => c.Id)
        .ToList();
    return new
    {
        paging = new { search.PageIndex, search.PageSize, totalCount = matches.Count },
        records = matches.Skip(search.PageIndex * search.PageSize).Take(search.PageSize)
    };
});

app.Run();

// Children by parentCategoryId, ordered by displayOrder
List<Category> BuildTree(long? parentId) => categories
    .Where(c => c.ParentCategoryId == parentId)
    .OrderBy(c => c.DisplayOrder)
    .Select(c => c with { Children = BuildTree(c.Id) })
    .ToList();

// The bytes go to MediaPath/<id>/<file name>
async Task<Media> SaveMediaAsync(HttpRequest request, IFormFile file, string? directoryPath, string? description)
{
    var id = Interlocked.Increment(ref lastId);
    var fileName = Path.GetFileName(file.FileName);
    var folder = Directory.CreateDirectory(Path.Combine(mediaPath, id.ToString()));
    await using (var stream = File.Create(Path.Combine(folder.FullName, fileName)))
    {
        await file.CopyToAsync(stream);
    }

    var url = $"{request.Scheme}://{request.Host}/media/{id}/{Uri.EscapeDataString(fileName)}";
    return new Media(id, fileName, url, file.Length, file.ContentType, directoryPath, description);
}

record LoginRequest(string UserName, string Password);
record SiteTemplateCreate(string Name, string? Description, string? Version);
record SiteTemplate(long Id, string Name, string? Description, string? Version, DateTime CreatedOnUtc);
record Media(long Id, string FileName, string Url, long Size, string ContentType, string? DirectoryPath, string? Description);
record TemplatePageCreate(long SiteTemplateId, long? CategoryId, string Title, string Slug);
record Post(long Id, string Title, string Slug, long? CategoryId, long SiteTemplateId, DateTime CreatedOnUtc);
record SearchParameters(int PageIndex, int PageSize, string? Keyword);
record Category(long Id, string Name, long SiteId, long? ParentCategoryId, int Level, int DisplayOrder, int NodeType,
    string? NodeSlug, string? FullSlug)
{
    public List<Category>? Children { get; init; }
}
