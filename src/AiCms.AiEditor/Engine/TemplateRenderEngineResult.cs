namespace AiCms.ScribanService.Engine;

public class TemplateRenderEngineResult
{
	/// <summary>
	/// Defaults to true, so a newly constructed result counts as successful until something sets it
	/// to false.
	/// </summary>
	public bool Success { get; set; } = true;
	/// <summary>
	/// Starts empty rather than null, so readers get an empty string when nothing was rendered.
	/// </summary>
	public string RenderedHtml { get; set; } = string.Empty;
	public string? ErrorMessage { get; set; }
	public RenderErrorDetails? ErrorDetails { get; set; }
}

public class RenderErrorDetails
{
	/// <summary>
	/// Name of the component that failed (e.g., "TopHeader", "HeaderTop", "Page/MainArea")
	/// </summary>
	public string ComponentName { get; set; } = string.Empty;

	/// <summary>
	/// Type of component (e.g., "Layout/TopHeader", "Page")
	/// </summary>
	public string ComponentType { get; set; } = string.Empty;

	/// <summary>
	/// Path to the source file if available
	/// </summary>
	public string? SourceFilePath { get; set; }

	/// <summary>
	/// Main error message
	/// </summary>
	public string ErrorMessage { get; set; } = string.Empty;

	/// <summary>
	/// Detailed parse errors from Scriban (if any)
	/// </summary>
	public List<string> ParseErrors { get; set; } = new();

	/// <summary>
	/// Exception type if an exception occurred
	/// </summary>
	public string? ExceptionType { get; set; }

	/// <summary>
	/// Stack trace for debugging
	/// </summary>
	public string? StackTrace { get; set; }
}
