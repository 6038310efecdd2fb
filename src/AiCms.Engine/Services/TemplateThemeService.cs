/*
 * Reads template themes from a templates folder under the process's current working directory and
 * writes rendered pages to a parallel templates_outputs folder, creating both on construction.
 * Each theme is a subfolder whose name is its id, and GetTemplateDirectory and GetOutputDirectory
 * map an id to those folders. Every other method builds its paths from them. Metadata comes from
 * template.json, page markup and page data come from the pages subfolder, and .sbn components with
 * optional .data.json companions come from components/custom and components/layout. Missing or
 * unreadable files mostly give null or empty results with a logged warning or error; missing page
 * markup throws instead.
 */
using System.Text.Json;
using AiCms.Framework.Models;
using AiCms.Templates.Models;
using Microsoft.Extensions.Logging;

namespace AiCms.Framework.Services;

// Template theme service implementation
public class TemplateThemeService : ITemplateThemeService
{
    private readonly ILogger<TemplateThemeService> _logger;
    /// <summary>
    /// Root of all theme folders, resolved once at construction, so changing the working directory
    /// later does not move it.
    /// </summary>
    private readonly string _themesBasePath;
    private readonly string _outputsBasePath;

    // Constants for folder names
    private const string TemplatesFolderName = "templates";
    private const string OutputsFolderName = "templates_outputs";
    private const string ComponentsFolderName = "components";
    private const string CustomComponentsFolderName = "custom";
    private const string LayoutComponentsFolderName = "layout";
    private const string PagesFolderName = "pages";

    public TemplateThemeService(ILogger<TemplateThemeService> logger)
    {
        _logger = logger;

        // The current working directory is used, not the assembly location, so where both folders
        // land depends on where the process was started.
        var baseDirectory = Directory.GetCurrentDirectory();
        _themesBasePath = Path.Combine(baseDirectory, TemplatesFolderName);
        _outputsBasePath = Path.Combine(baseDirectory, OutputsFolderName);

        // Ensure directories exist
        Directory.CreateDirectory(_themesBasePath);
        // CreateDirectory does nothing when the folder already exists, so an existing folder and
        // its contents are left as they are.
        Directory.CreateDirectory(_outputsBasePath);
    }

    public async Task<List<TemplateMetadata>> GetAllTemplatesAsync()
    {
        var templates = new List<TemplateMetadata>();

        // The constructor creates this folder, so this branch runs only if the folder was removed
        // afterwards.
        if (!Directory.Exists(_themesBasePath))
        {
            _logger.LogWarning("Template directory does not exist: {ThemesPath}", _themesBasePath);
            return templates;
        }

        var templateDirectories = Directory.GetDirectories(_themesBasePath);

        // Templates are loaded one after another. A subfolder without a readable template.json
        // yields null and is left out, so the list holds only themes whose metadata parsed.
        foreach (var templateDir in templateDirectories)
        {
            var templateId = Path.GetFileName(templateDir);
            var templateInfo = await GetTemplateByIdAsync(templateId);
            if (templateInfo != null)
            {
                templates.Add(templateInfo);
            }
        }

        return templates;
    }

    public async Task<TemplateMetadata?> GetTemplateByIdAsync(string templateId)
    {
        // The id is used directly as a folder name under the themes root, e.g. id "blog" reads
        // templates/blog/template.json.
        var templateMetadataFile = Path.Combine(GetTemplateDirectory(templateId), "template.json");

        if (!File.Exists(templateMetadataFile))
        {
            _logger.LogWarning("Template metadata file does not exist: {MetadataFile}", templateMetadataFile);
            return null;
        }

        try
        {
            var jsonContent = await File.ReadAllTextAsync(templateMetadataFile);
            // Property names bind case-insensitively, so "name" and "Name" both match. A file
            // holding only the JSON literal null deserializes to null and is returned as null.
            var templateInfo = JsonSerializer.Deserialize<TemplateMetadata>(
                jsonContent,
                new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true,
                    WriteIndented = true
                });

            if (templateInfo != null)
            {
                // The folder name overrides any id stored in the JSON, so the returned id always
                // matches the directory the metadata was loaded from.
                templateInfo.TemplateId = templateId;
            }

            return templateInfo;
        }
        catch (Exception ex)
        {
            // Malformed JSON or a read failure is logged and reported as null, which
            // GetAllTemplatesAsync treats the same as a missing template.
            _logger.LogError(ex, "Failed to read template metadata: {TemplateId}", templateId);
            return null;
        }
    }

    public async Task<string> GetPageTemplateContentAsync(string templateId, string templateFile)
    {
        // templateFile is relative to the theme's pages folder and may include subfolders, e.g.
        // ("blog", "post/detail") resolves to templates/blog/pages/post/detail.
        var pagePath = Path.Combine(
            Path.Combine(GetTemplateDirectory(templateId), PagesFolderName),
            templateFile);

        if (!File.Exists(pagePath))
        {
            // Missing markup throws instead of returning an empty string, so callers must handle
            // FileNotFoundException.
            throw new FileNotFoundException($"Template file does not exist: {pagePath}");
        }

        return await File.ReadAllTextAsync(pagePath);
    }

    public async Task<Dictionary<string, object>> GetPageDataAsync(string templateId, string dataFile)
    {
        var dataPath = Path.Combine(
            Path.Combine(GetTemplateDirectory(templateId), PagesFolderName),
            dataFile);

        if (!File.Exists(dataPath))
        {
            _logger.LogWarning("Data file does not exist: {DataPath}, using empty data", dataPath);
            // A missing data file is not an error, and callers get an empty dictionary.
            return new Dictionary<string, object>();
        }

        try
        {
            var jsonContent = await File.ReadAllTextAsync(dataPath);
            // Values deserialized as object arrive as JsonElement instances, not as CLR primitives
            // or nested dictionaries, so consumers must unwrap them. A document that is just JSON
            // null falls back to an empty dictionary.
            return JsonSerializer.Deserialize<Dictionary<string, object>>(
                jsonContent,
                new JsonSerializerOptions { PropertyNameCaseInsensitive = true }
            ) ?? new Dictionary<string, object>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to read page data: {DataFile}", dataFile);
            return new Dictionary<string, object>();
        }
    }

    public async Task SaveRenderedPageAsync(string templateId, string outputFile, string content)
    {
        var outputDir = GetOutputDirectory(templateId);
        Directory.CreateDirectory(outputDir);

        // outputFile may name subfolders, e.g. "blog/index.html" for template "site" writes
        // templates_outputs/site/blog/index.html. WriteAllTextAsync overwrites any existing file
        // at that path.
        var outputPath = Path.Combine(outputDir, outputFile);

        // Ensure the output subdirectory exists
        var outputFileDir = Path.GetDirectoryName(outputPath);
        // Creates any subfolders named in outputFile; files placed directly in the template folder
        // are already covered by the outputDir created above.
        if (!string.IsNullOrEmpty(outputFileDir))
        {
            Directory.CreateDirectory(outputFileDir);
        }

        await File.WriteAllTextAsync(outputPath, content);

        _logger.LogInformation("Rendered result saved: {OutputPath}", outputPath);
    }

    /// <summary>
    /// Only joins paths and does not check that the folder exists; callers test for the files they
    /// need.
    /// </summary>
    public string GetTemplateDirectory(string templateId)
    {
        return Path.Combine(_themesBasePath, templateId);
    }

    public string GetOutputDirectory(string templateId)
    {
        return Path.Combine(_outputsBasePath, templateId);
    }

    /// <summary>
    /// Finds every .sbn file under components/custom, including nested folders, and returns a map
    /// from each file name without its extension to a component object. A missing folder gives an
    /// empty map.
    /// </summary>
    public async Task<Dictionary<string, object>> LoadCustomComponentsAsync(string templateId)
    {
        var components = new Dictionary<string, object>();
        var templateDir = GetTemplateDirectory(templateId);
        var customDir = Path.Combine(templateDir, ComponentsFolderName, CustomComponentsFolderName);

        if (!Directory.Exists(customDir))
        {
            _logger.LogWarning("Custom components directory does not exist: {CustomDir}", customDir);
            return components;
        }

        var componentFiles = Directory.GetFiles(customDir, "*.sbn", SearchOption.AllDirectories);

        foreach (var componentFile in componentFiles)
        {
            try
            {
                var componentName = Path.GetFileNameWithoutExtension(componentFile);
                var componentContent = await File.ReadAllTextAsync(componentFile);

                // Try to load the corresponding JSON data file
                var dataFile = Path.ChangeExtension(componentFile, ".data.json");
                // ChangeExtension replaces only the last extension, so hero.sbn pairs with
                // hero.data.json in the same folder. Data stays empty when that file is missing or
                // fails to parse, but the component itself is still loaded.
                var componentData = new Dictionary<string, object>();

                if (File.Exists(dataFile))
                {
                    try
                    {
                        var dataContent = await File.ReadAllTextAsync(dataFile);
                        componentData = JsonSerializer.Deserialize<Dictionary<string, object>>(
                            dataContent,
                            new JsonSerializerOptions { PropertyNameCaseInsensitive = true }
                        ) ?? new Dictionary<string, object>();
                        _logger.LogDebug("Loaded data for custom component: {ComponentName} from {DataFile}",
                            componentName, dataFile);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Failed to load data file for custom component: {DataFile}", dataFile);
                    }
                }

                // Each entry is an anonymous-typed object stored as object, so callers can reach
                // Name, Data, Content, ComponentType, IsBuiltIn and FilePath only through
                // reflection or dynamic access.
                var componentInfo = new
                {
                    Name = componentName,
                    Data = componentData,
                    Content = componentContent,
                    ComponentType = CustomComponentsFolderName,
                    IsBuiltIn = true,
                    FilePath = componentFile
                };

                // Keys are bare file names, so two files with the same name in different
                // subfolders collide, and the one enumerated later replaces the earlier one.
                components[componentName] = componentInfo;
                _logger.LogDebug("Loaded custom component: {ComponentName} from {FilePath}", componentName,
                    componentFile);
            }
            catch (Exception ex)
            {
                // A failure reading one .sbn file skips only that component, and the rest still
                // load.
                _logger.LogError(ex, "Failed to load custom component: {ComponentFile}", componentFile);
            }
        }

        _logger.LogInformation("Loaded {Count} custom components from {CustomDir}", components.Count, customDir);
        return components;
    }

    /// <summary>
    /// Follows the same steps as LoadCustomComponentsAsync but reads components/layout and tags
    /// entries with the layout folder name. The two maps are built separately, so one name can
    /// appear in both.
    /// </summary>
    public async Task<Dictionary<string, object>> LoadLayoutComponentsAsync(string templateId)
    {
        var components = new Dictionary<string, object>();
        var templateDir = GetTemplateDirectory(templateId);
        var layoutDir = Path.Combine(templateDir, ComponentsFolderName, LayoutComponentsFolderName);

        if (!Directory.Exists(layoutDir))
        {
            _logger.LogWarning("Layout components directory does not exist: {LayoutDir}", layoutDir);
            return components;
        }

        var componentFiles = Directory.GetFiles(layoutDir, "*.sbn", SearchOption.AllDirectories);

        foreach (var componentFile in componentFiles)
        {
            try
            {
                var componentName = Path.GetFileNameWithoutExtension(componentFile);
                var componentContent = await File.ReadAllTextAsync(componentFile);

                // Try to load the corresponding JSON data file
                var dataFile = Path.ChangeExtension(componentFile, ".data.json");
                var componentData = new Dictionary<string, object>();

                if (File.Exists(dataFile))
                {
                    try
                    {
                        var dataContent = await File.ReadAllTextAsync(dataFile);
                        componentData = JsonSerializer.Deserialize<Dictionary<string, object>>(
                            dataContent,
                            new JsonSerializerOptions { PropertyNameCaseInsensitive = true }
                        ) ?? new Dictionary<string, object>();
                        _logger.LogDebug("Loaded data for layout component: {ComponentName} from {DataFile}",
                            componentName, dataFile);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Failed to load data file for layout component: {DataFile}", dataFile);
                    }
                }

                var componentInfo = new
                {
                    Name = componentName,
                    Data = componentData,
                    Content = componentContent,
                    ComponentType = LayoutComponentsFolderName,
                    IsBuiltIn = true,
                    FilePath = componentFile
                };

                components[componentName] = componentInfo;
                _logger.LogDebug("Loaded layout component: {ComponentName} from {FilePath}", componentName,
                    componentFile);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to load layout component: {ComponentFile}", componentFile);
            }
        }

        _logger.LogInformation("Loaded {Count} layout components from {LayoutDir}", components.Count, layoutDir);
        return components;
    }
}

/// <summary>
/// Deserialization shape for the category search response; SearchCategoriesAsync keeps only Records
/// and drops Paging.
/// </summary>
public class CategoryPage
{
    public Paging? Paging { get; set; }
    public List<Category>? Records { get; set; }
}
