namespace AiCms.ScribanService.Factories;

public  class UrlGenerateContext
{
    /// <summary>
    /// Current Language
    /// </summary>
    public string Lang { get; set; } = "";

    /// <summary>
    /// Site Host with scheme
    /// </summary>
    public string HostWithScheme { get; set; } = "";

    /// <summary>
    /// Site Base Path, default is `/`
    /// </summary>
    public string BasePath { get; set; } = "/";
}
