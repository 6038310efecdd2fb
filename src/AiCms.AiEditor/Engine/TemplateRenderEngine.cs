/*
 * Turns a render context and page content into one full HTML page by rendering each layout
 * component and the page body as Scriban templates, then handing the pieces to document builders.
 * RenderContent is the only public entry point. It renders the layout slots first, stopping at the
 * first failure, then the main page template, and only then builds the final document. Each
 * template goes through RenderTemplateContent, which turns parse and runtime errors into
 * RenderResult values instead of exceptions. Any failure, including an unexpected exception, still
 * returns HTML: an escaped error page built by BuildErrorPage, with Success set to false.
 */
using System.Text.RegularExpressions;
using AiCms.Templates.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Logging;
using Scriban;
using Scriban.Parsing;
using Scriban.Runtime;

namespace AiCms.ScribanService.Engine;

/// <summary>
/// The context factory builds each Scriban TemplateContext from a component's data plus named
/// global scopes; the logger receives every parse, render and unexpected error before it is turned
/// into a result.
/// </summary>
public class TemplateRenderEngine(
	Abstractions.ITemplateContextFactory contextFactory,
	ILogger<TemplateRenderEngine> logger) : ITemplateRenderEngine
{
	/// <summary>
	/// Built once per engine instance and reused for every call to BuildHtmlDocument.
	/// </summary>
	private readonly HtmlDocumentBuilderFactory _builderFactory = new();

	/// <summary>
	/// All work here is synchronous; the Task is already completed when returned.
	/// </summary>
	public Task<TemplateRenderEngineResult> RenderContent(TemplateRenderContext renderContext, TemplateRenderContent renderContent)
	{
		try
		{
			// Layout slots are rendered before the page so a broken layout component stops the
			// request without parsing the page template.
			var layoutComponentRenderResult = RenderAllLayoutComponents(renderContext);
			if (!layoutComponentRenderResult.Success)
			{
				// The error page built inside RenderAllLayoutComponents is passed through as
				// RenderedHtml, so callers can show it even though Success is false.
				return Task.FromResult(new TemplateRenderEngineResult
				{
					Success = false,
					ErrorMessage = layoutComponentRenderResult.ErrorMessage,
					ErrorDetails = layoutComponentRenderResult.ErrorDetails,
					RenderedHtml = layoutComponentRenderResult.Content ?? string.Empty
				});
			}

			// The page result already holds an error page in RenderedHtml when it fails, so it is
			// returned unchanged below.
			var pageRenderResult = RenderPageMainArea(renderContext, renderContent);
			if (!pageRenderResult.Success)
			{
				// Carries the page's error message, details and error page unchanged.
				return Task.FromResult(pageRenderResult);
			}

			// Build final HTML document
			var finalHtml = BuildHtmlDocument(
				renderContext,
				renderContent,
				layoutComponentRenderResult.LayoutComponents!,
				pageRenderResult.RenderedHtml);

			return Task.FromResult(new TemplateRenderEngineResult
			{
				Success = true,
				RenderedHtml = finalHtml
			});
		}
		catch (Exception ex)
		{
			// Reached only for exceptions not caught lower down, for example from the context
			// factory or the document builders, since template render exceptions are caught in
			// RenderTemplateContent.
			logger.LogError(ex, "Unexpected error during template rendering");

			// The failing component cannot be known here, so fixed placeholder names are used.
			var errorDetails = new RenderErrorDetails
			{
				ComponentName = "Unknown",
				ComponentType = "System",
				ErrorMessage = ex.Message,
				ExceptionType = ex.GetType().Name,
				StackTrace = ex.StackTrace
			};

			return Task.FromResult(new TemplateRenderEngineResult
			{
				Success = false,
				ErrorMessage = "Unexpected error during template rendering",
				ErrorDetails = errorDetails,
				RenderedHtml = BuildErrorPage("Unexpected Error", ex.Message)
			});
		}
	}

	/// <summary>
	/// Renders the nine layout slots in a fixed order: TopHeader, HeaderTop, HeaderBottom,
	/// Navigation, Footer, BodyTop, BodyBottom, GlobalStyles, GlobalScripts. The first failing slot
	/// ends the method, so later slots are never rendered and no partial LayoutComponents value is
	/// returned. LayoutComponents is set only on success, which the null-forgiving use in
	/// RenderContent relies on.
	/// </summary>
	private LayoutComponentsRenderResult RenderAllLayoutComponents(TemplateRenderContext renderContext)
	{
		// Every slot starts as an empty string, so a slot with no configured component adds
		// nothing to the document.
		var components = new LayoutComponentsRendered();

		// Render TopHeader
		var topHeaderResult = RenderLayoutComponent(TemplateLayoutComponentType.TopHeader, renderContext);
		// Each slot repeats this check: its error message and details are copied, and an error
		// page titled "Layout Component Error" goes in Content, with "Unknown error" when the
		// message is null.
		if (!topHeaderResult.Success)
		{
			return new LayoutComponentsRenderResult
			{
				Success = false,
				ErrorMessage = topHeaderResult.ErrorMessage,
				ErrorDetails = topHeaderResult.ErrorDetails,
				Content = BuildErrorPage("Layout Component Error", topHeaderResult.ErrorMessage ?? "Unknown error", topHeaderResult.ErrorDetails)
			};
		}
		// The coalesce keeps every stored slot a non-null string for BuildHtmlDocument.
		components.TopHeader = topHeaderResult.Content ?? string.Empty;

		// Render HeaderTop
		var headerTopResult = RenderLayoutComponent(TemplateLayoutComponentType.HeaderTop, renderContext);
		if (!headerTopResult.Success)
		{
			return new LayoutComponentsRenderResult
			{
				Success = false,
				ErrorMessage = headerTopResult.ErrorMessage,
				ErrorDetails = headerTopResult.ErrorDetails,
				Content = BuildErrorPage("Layout Component Error", headerTopResult.ErrorMessage ?? "Unknown error", headerTopResult.ErrorDetails)
			};
		}
		components.HeaderTop = headerTopResult.Content ?? string.Empty;

		// Render HeaderBottom
		var headerBottomResult = RenderLayoutComponent(TemplateLayoutComponentType.HeaderBottom, renderContext);
		if (!headerBottomResult.Success)
		{
			return new LayoutComponentsRenderResult
			{
				Success = false,
				ErrorMessage = headerBottomResult.ErrorMessage,
				ErrorDetails = headerBottomResult.ErrorDetails,
				Content = BuildErrorPage("Layout Component Error", headerBottomResult.ErrorMessage ?? "Unknown error", headerBottomResult.ErrorDetails)
			};
		}
		components.HeaderBottom = headerBottomResult.Content ?? string.Empty;

		// Render Navigation
		var navigationResult = RenderLayoutComponent(TemplateLayoutComponentType.Navigation, renderContext);
		if (!navigationResult.Success)
		{
			return new LayoutComponentsRenderResult
			{
				Success = false,
				ErrorMessage = navigationResult.ErrorMessage,
				ErrorDetails = navigationResult.ErrorDetails,
				Content = BuildErrorPage("Layout Component Error", navigationResult.ErrorMessage ?? "Unknown error", navigationResult.ErrorDetails)
			};
		}
		components.Navigation = navigationResult.Content ?? string.Empty;

		// Render Footer
		var footerResult = RenderLayoutComponent(TemplateLayoutComponentType.Footer, renderContext);
		if (!footerResult.Success)
		{
			return new LayoutComponentsRenderResult
			{
				Success = false,
				ErrorMessage = footerResult.ErrorMessage,
				ErrorDetails = footerResult.ErrorDetails,
				Content = BuildErrorPage("Layout Component Error", footerResult.ErrorMessage ?? "Unknown error", footerResult.ErrorDetails)
			};
		}
		components.Footer = footerResult.Content ?? string.Empty;

		// Render BodyTop
		var bodyTopResult = RenderLayoutComponent(TemplateLayoutComponentType.BodyTop, renderContext);
		if (!bodyTopResult.Success)
		{
			return new LayoutComponentsRenderResult
			{
				Success = false,
				ErrorMessage = bodyTopResult.ErrorMessage,
				ErrorDetails = bodyTopResult.ErrorDetails,
				Content = BuildErrorPage("Layout Component Error", bodyTopResult.ErrorMessage ?? "Unknown error", bodyTopResult.ErrorDetails)
			};
		}
		components.BodyTop = bodyTopResult.Content ?? string.Empty;

		// Render BodyBottom
		var bodyBottomResult = RenderLayoutComponent(TemplateLayoutComponentType.BodyBottom, renderContext);
		if (!bodyBottomResult.Success)
		{
			return new LayoutComponentsRenderResult
			{
				Success = false,
				ErrorMessage = bodyBottomResult.ErrorMessage,
				ErrorDetails = bodyBottomResult.ErrorDetails,
				Content = BuildErrorPage("Layout Component Error", bodyBottomResult.ErrorMessage ?? "Unknown error", bodyBottomResult.ErrorDetails)
			};
		}
		components.BodyBottom = bodyBottomResult.Content ?? string.Empty;

		// Render GlobalStyles
		var globalStylesResult = RenderLayoutComponent(TemplateLayoutComponentType.GlobalStyles, renderContext);
		if (!globalStylesResult.Success)
		{
			return new LayoutComponentsRenderResult
			{
				Success = false,
				ErrorMessage = globalStylesResult.ErrorMessage,
				ErrorDetails = globalStylesResult.ErrorDetails,
				Content = BuildErrorPage("Layout Component Error", globalStylesResult.ErrorMessage ?? "Unknown error", globalStylesResult.ErrorDetails)
			};
		}
		components.GlobalStyles = globalStylesResult.Content ?? string.Empty;

		// Render GlobalScripts
		var globalScriptsResult = RenderLayoutComponent(TemplateLayoutComponentType.GlobalScripts, renderContext);
		if (!globalScriptsResult.Success)
		{
			return new LayoutComponentsRenderResult
			{
				Success = false,
				ErrorMessage = globalScriptsResult.ErrorMessage,
				ErrorDetails = globalScriptsResult.ErrorDetails,
				Content = BuildErrorPage("Layout Component Error", globalScriptsResult.ErrorMessage ?? "Unknown error", globalScriptsResult.ErrorDetails)
			};
		}
		components.GlobalScripts = globalScriptsResult.Content ?? string.Empty;

		// Reached only when all nine slots rendered or were absent.
		return new LayoutComponentsRenderResult
		{
			Success = true,
			LayoutComponents = components
		};
	}

	/// <summary>
	/// Renders a single layout slot. A slot with no entry in LayoutComponents counts as success
	/// with empty content, so layout components are optional.
	/// </summary>
	private RenderResult RenderLayoutComponent(
		TemplateLayoutComponentType componentType,
		TemplateRenderContext renderContext)
	{
		// Missing is not an error: for example, a context built with no GlobalScripts entry yields
		// an empty GlobalScripts string.
		if (!renderContext.LayoutComponents.TryGetValue(componentType, out var component)) return new RenderResult { Success = true, Content = string.Empty };

		// Layout components see the site information under the "global:site" key, while the page
		// body gets it under "site". Custom components are not added here, so they are available
		// only to the page template.
		var globalScope = new Dictionary<string, Dictionary<string, object?>>
		{
			{ "global:site", renderContext.SiteInfo }
		};

		// The component's own Data is the main data for the template; the global scope and URL
		// context go to the factory along with it.
		var scribanContext = contextFactory.CreateContextFromDictionary(
			component.Data,
			globalScope,
			renderContext.UrlGenerateContext);


		// A null template becomes empty, which RenderTemplateContent treats as successful empty
		// output.
		var templateContent = component.TemplateContent ?? string.Empty;

		// The type label has the form "Layout/Footer", matching the slot, and reaches logs and the
		// error page.
		var contextInfo = new RenderContextInfo
		{
			ComponentName = component.Name,
			ComponentType = $"Layout/{componentType}",
			SourceFilePath = component.SourceFilePath
		};

		return RenderTemplateContent(templateContent, renderContext, scribanContext, contextInfo);
	}

	/// <summary>
	/// Renders the page's content template and wraps the result as a TemplateRenderEngineResult,
	/// putting an error page titled "Page Render Error" in RenderedHtml when rendering fails.
	/// </summary>
	private TemplateRenderEngineResult RenderPageMainArea(TemplateRenderContext renderContext, TemplateRenderContent renderContent)
	{
		// The "site" key is added before the custom components, so with TryAdd a custom component
		// named "site" cannot replace the site information.
		var pageGlobalScope = new Dictionary<string, Dictionary<string, object?>>
		{
			{ "site", renderContext.SiteInfo }
		};

		// Each custom component's data becomes a global entry keyed by the component's Name,
		// letting the page template reach it by that name.
		MergeCustomComponentDictionary(pageGlobalScope, renderContext.CustomComponents.Values);

		// The page's own Data is the main data, with site info and component data as extra global
		// scopes.
		var scribanContext = contextFactory.CreateContextFromDictionary(
			renderContent.Data,
			pageGlobalScope,
			renderContext.UrlGenerateContext);

		// A page has no source file path, so the "Source File" line is left out of its error
		// output.
		var contextInfo = new RenderContextInfo
		{
			ComponentName = renderContent.PageName ?? "Page",
			ComponentType = "Page/MainArea",
			SourceFilePath = null
		};

		// An empty or null content template renders as an empty page body with Success set to
		// true.
		var mainAreaRenderResult = RenderTemplateContent(renderContent.ContentTemplate, renderContext, scribanContext, contextInfo);
		// On success the HTML is the rendered body alone; the full document is assembled later by
		// RenderContent.
		return new TemplateRenderEngineResult
		{
			Success = mainAreaRenderResult.Success,
			ErrorMessage = mainAreaRenderResult.ErrorMessage,
			ErrorDetails = mainAreaRenderResult.ErrorDetails,
			RenderedHtml = mainAreaRenderResult.Success
				? (mainAreaRenderResult.Content ?? string.Empty)
				: BuildErrorPage("Page Render Error", mainAreaRenderResult.ErrorMessage ?? "Unknown error", mainAreaRenderResult.ErrorDetails)
		};
	}

	/// <summary>
	/// Shared by layout slots and the page body. It parses the template, renders it with the
	/// prepared Scriban context, and turns parse errors or render exceptions into a failed
	/// RenderResult with logged, readable details instead of throwing.
	/// </summary>
	private RenderResult RenderTemplateContent(
		string templateContent,
		TemplateRenderContext renderContext,
		TemplateContext scribanContext,
		RenderContextInfo contextInfo)
	{
		// Skips parsing entirely, so empty templates never reach Scriban and always succeed.
		if (string.IsNullOrEmpty(templateContent))
		{
			return new RenderResult { Success = true, Content = string.Empty };
		}

		// Scriban asks the context's TemplateLoader to resolve include calls, so each render gets
		// a loader tied to this render context.
		scribanContext.TemplateLoader = new CustomTemplateLoader(renderContext);

		// Parse problems are reported through HasErrors and Messages below rather than thrown.
		var template = Scriban.Template.Parse(templateContent);

		if (template.HasErrors)
		{
			var parseErrors = template.Messages.Select(m =>
				$"Line {m.Span.Start.Line + 1}, Column {m.Span.Start.Column + 1}: {m.Message}").ToList();

			// Joins every parse message, one per line, for both the log entry and the returned
			// ErrorMessage.
			var errorSummary = string.Join(Environment.NewLine, parseErrors);
			var errorMessage = $"Scriban Template Parse Error{Environment.NewLine}" +
							  $"  Component: {contextInfo.ComponentName} ({contextInfo.ComponentType}){Environment.NewLine}";

			// Only layout components can have a file path; for the page this line is skipped.
			if (!string.IsNullOrEmpty(contextInfo.SourceFilePath))
			{
				errorMessage += $"  Source File: {contextInfo.SourceFilePath}{Environment.NewLine}";
			}

			errorMessage += $"  Errors:{Environment.NewLine}{errorSummary}";

			// The full message is logged here because the caller only receives the summary and
			// details.
			logger.LogError(errorMessage);

			var errorDetails = new RenderErrorDetails
			{
				ComponentName = contextInfo.ComponentName,
				ComponentType = contextInfo.ComponentType,
				SourceFilePath = contextInfo.SourceFilePath,
				ErrorMessage = "Template parsing failed",
				ParseErrors = parseErrors
			};

			// The returned message starts with "Template parsing failed:" and carries every parse
			// message, while the details keep them as a list for the error page.
			return new RenderResult
			{
				Success = false,
				ErrorMessage = $"Template parsing failed: {errorSummary}",
				ErrorDetails = errorDetails
			};
		}

		try
		{
			// Failures during evaluation, such as bad member access or a failing function, throw
			// here and are handled by the catch below.
			var result = template.Render(scribanContext);
			return new RenderResult { Success = true, Content = result };
		}
		catch (Exception ex)
		{
			var exceptionMessage = ex.Message;
			var scriptPosition = string.Empty;

			// Looks for a position written as "<input>(line,column)" in the exception message; for
			// "<input>(3,15) : error", the groups capture 3 and 15.
			var lineColumnMatch = Regex.Match(exceptionMessage, @"<input>\((\d+),(\d+)\)");
			// With no match the position stays empty, and both the log line and the ParseErrors
			// entry are left out.
			if (lineColumnMatch.Success)
			{
				scriptPosition = $"Line {lineColumnMatch.Groups[1].Value}, Column {lineColumnMatch.Groups[2].Value}";
			}

			// Built in the same layout as the parse error message, with the position and exception
			// type added.
			var errorMessage = $"Scriban Template Render Error{Environment.NewLine}" +
							  $"  Component: {contextInfo.ComponentName} ({contextInfo.ComponentType}){Environment.NewLine}";

			if (!string.IsNullOrEmpty(contextInfo.SourceFilePath))
			{
				errorMessage += $"  Source File: {contextInfo.SourceFilePath}{Environment.NewLine}";
			}

			if (!string.IsNullOrEmpty(scriptPosition))
			{
				errorMessage += $"  {scriptPosition}{Environment.NewLine}";
			}

			errorMessage += $"  Error Message: {exceptionMessage}{Environment.NewLine}" +
						   $"  Exception Type: {ex.GetType().Name}";

			// Unlike the parse case, the exception itself is passed so the logger keeps its stack
			// trace.
			logger.LogError(ex, errorMessage);

			var errorDetails = new RenderErrorDetails
			{
				ComponentName = contextInfo.ComponentName,
				ComponentType = contextInfo.ComponentType,
				SourceFilePath = contextInfo.SourceFilePath,
				ErrorMessage = exceptionMessage,
				ExceptionType = ex.GetType().Name,
				StackTrace = ex.StackTrace
			};

			// The script position is the only entry added to ParseErrors for render errors, so the
			// error page still shows where evaluation failed.
			if (!string.IsNullOrEmpty(scriptPosition))
			{
				errorDetails.ParseErrors.Add(scriptPosition);
			}

			// The raw exception message, without the component header, is what callers see as
			// ErrorMessage.
			return new RenderResult
			{
				Success = false,
				ErrorMessage = exceptionMessage,
				ErrorDetails = errorDetails
			};
		}
	}

	/// <summary>
	/// Builds a standalone HTML page with its own inline styles, so it displays even when the
	/// layout components failed. Every dynamic value goes through SecurityElement.Escape before
	/// being inserted.
	/// </summary>
	private string BuildErrorPage(string title, string errorMessage, RenderErrorDetails? details = null)
	{
		var detailsHtml = string.Empty;
		// Without details only the title and summary message are shown.
		if (details != null)
		{
			// Optional rows appear only when they have content: the source file, the parse error
			// list when ParseErrors is not empty, the exception type and the stack trace.
			detailsHtml = $@"
				<div class='error-details'>
					<div class='error-field'><strong>Component:</strong> <code>{System.Security.SecurityElement.Escape(details.ComponentName)}</code></div>
					<div class='error-field'><strong>Component Type:</strong> <code>{System.Security.SecurityElement.Escape(details.ComponentType)}</code></div>
					{(!string.IsNullOrEmpty(details.SourceFilePath) ? $"<div class='error-field'><strong>Source File:</strong> <code>{System.Security.SecurityElement.Escape(details.SourceFilePath)}</code></div>" : string.Empty)}
					<div class='error-field'><strong>Error Message:</strong> <div class='error-message'>{System.Security.SecurityElement.Escape(details.ErrorMessage)}</div></div>
					{(details.ParseErrors.Count > 0 ? $"<div class='error-field'><strong>Parse Errors:</strong><ul>{string.Join("", details.ParseErrors.Select(e => $"<li>{System.Security.SecurityElement.Escape(e)}</li>"))}</ul></div>" : string.Empty)}
					{(!string.IsNullOrEmpty(details.ExceptionType) ? $"<div class='error-field'><strong>Exception Type:</strong> <code>{System.Security.SecurityElement.Escape(details.ExceptionType)}</code></div>" : string.Empty)}
					{(!string.IsNullOrEmpty(details.StackTrace) ? $"<div class='error-field'><strong>Stack Trace:</strong><pre class='stack-trace'>{System.Security.SecurityElement.Escape(details.StackTrace)}</pre></div>" : string.Empty)}
				</div>";
		}

		// The string is verbatim and interpolated, so CSS braces are doubled to be written out as
		// single braces.
		return $@"<!DOCTYPE html>
<html lang='en'>
<head>
    <meta charset='UTF-8'>
    <meta name='viewport' content='width=device-width, initial-scale=1.0'>
    <title>{System.Security.SecurityElement.Escape(title)}</title>
    <style>
        * {{ margin: 0; padding: 0; box-sizing: border-box; }}
        body {{
            font-family: -apple-system, BlinkMacSystemFont, 'Segoe UI', Roboto, Oxygen, Ubuntu, Cantarell, sans-serif;
            background: linear-gradient(135deg, #667eea 0%, #764ba2 100%);
            min-height: 100vh;
            display: flex;
            align-items: center;
            justify-content: center;
            padding: 20px;
        }}
        .error-container {{
            background: white;
            border-radius: 12px;
            box-shadow: 0 20px 60px rgba(0, 0, 0, 0.3);
            max-width: 900px;
            width: 100%;
            overflow: hidden;
        }}
        .error-header {{
            background: linear-gradient(135deg, #f093fb 0%, #f5576c 100%);
            color: white;
            padding: 30px;
            text-align: center;
        }}
        .error-icon {{
            font-size: 64px;
            margin-bottom: 10px;
        }}
        .error-header h1 {{
            font-size: 28px;
            margin-bottom: 10px;
        }}
        .error-body {{
            padding: 30px;
        }}
        .error-summary {{
            background: #fee;
            border-left: 4px solid #f5576c;
            padding: 15px;
            margin-bottom: 20px;
            border-radius: 4px;
        }}
        .error-details {{
            background: #f8f9fa;
            border-radius: 8px;
            padding: 20px;
        }}
        .error-field {{
            margin-bottom: 15px;
        }}
        .error-field:last-child {{
            margin-bottom: 0;
        }}
        .error-field strong {{
            display: block;
            color: #495057;
            margin-bottom: 5px;
            font-size: 14px;
            text-transform: uppercase;
            letter-spacing: 0.5px;
        }}
        .error-field code {{
            background: #e9ecef;
            padding: 4px 8px;
            border-radius: 4px;
            font-family: 'Monaco', 'Menlo', 'Consolas', monospace;
            font-size: 13px;
            color: #d63384;
        }}
        .error-message {{
            background: white;
            padding: 12px;
            border-radius: 4px;
            border: 1px solid #dee2e6;
            font-family: 'Monaco', 'Menlo', 'Consolas', monospace;
            font-size: 13px;
            color: #212529;
            word-break: break-word;
        }}
        .error-field ul {{
            background: white;
            padding: 12px 12px 12px 30px;
            border-radius: 4px;
            border: 1px solid #dee2e6;
            margin-top: 5px;
        }}
        .error-field li {{
            margin-bottom: 5px;
            font-family: 'Monaco', 'Menlo', 'Consolas', monospace;
            font-size: 13px;
            color: #d63384;
        }}
        .stack-trace {{
            background: #212529;
            color: #0f0;
            padding: 15px;
            border-radius: 4px;
            font-family: 'Monaco', 'Menlo', 'Consolas', monospace;
            font-size: 12px;
            overflow-x: auto;
            margin-top: 5px;
            max-height: 300px;
            overflow-y: auto;
        }}
        .error-footer {{
            padding: 20px 30px;
            background: #f8f9fa;
            border-top: 1px solid #dee2e6;
            text-align: center;
            color: #6c757d;
            font-size: 14px;
        }}
        .back-button {{
            display: inline-block;
            background: linear-gradient(135deg, #667eea 0%, #764ba2 100%);
            color: white;
            padding: 12px 24px;
            border-radius: 6px;
            text-decoration: none;
            font-weight: 600;
            margin-top: 15px;
            transition: transform 0.2s;
        }}
        .back-button:hover {{
            transform: translateY(-2px);
            box-shadow: 0 4px 12px rgba(102, 126, 234, 0.4);
        }}
    </style>
</head>
<body>
    <div class='error-container'>
        <div class='error-header'>
            <div class='error-icon'>??</div>
            <h1>{System.Security.SecurityElement.Escape(title)}</h1>
            <p>Template rendering failed - Please check the error details below</p>
        </div>
        <div class='error-body'>
            <div class='error-summary'>
                <strong>? Error Summary:</strong>
                <p>{System.Security.SecurityElement.Escape(errorMessage)}</p>
            </div>
            {detailsHtml}
        </div>
        <div class='error-footer'>
            <p>?? <strong>Tips:</strong> Check your template syntax, verify data bindings, and ensure all required components exist.</p>
            <a href='javascript:history.back()' class='back-button'>�� Go Back</a>
        </div>
    </div>
</body>
</html>";
	}

	/// <summary>
	/// Assembles the final page from parts rendered earlier; the order of arguments decides which
	/// rendered slot each builder parameter receives.
	/// </summary>
	private string BuildHtmlDocument(
		TemplateRenderContext renderContext,
		TemplateRenderContent renderContent,
		LayoutComponentsRendered layoutComponents,
		string pageContent)
	{
		// The head and document builders are created per render from the render context.
		var headBuilder = _builderFactory.CreateHeadBuilder(renderContext);

		// The head gets the page's SEO metadata together with the HeaderTop, GlobalStyles and
		// HeaderBottom slots, passed in that order.
		var headTag = headBuilder.BuildFromDictionary(
			renderContent.PageSeoMetadata, // SEO metadata
			layoutComponents.HeaderTop, layoutComponents.GlobalStyles, layoutComponents.HeaderBottom); // inject metadata and styles/head scripts

		// The built head goes in with TopHeader, BodyTop, Navigation, the page body, Footer,
		// GlobalScripts and BodyBottom, in that order.
		var builder = _builderFactory.CreateHtmlDocumentBuilder(renderContext);
		return builder.Build(
			headTag, 
			layoutComponents.TopHeader, layoutComponents.BodyTop, layoutComponents.Navigation, pageContent, layoutComponents.Footer, layoutComponents.GlobalScripts, layoutComponents.BodyBottom);
	}

	/// <summary>
	/// Builds a global scope holding only custom component data, without the "site" entry that
	/// RenderPageMainArea adds first.
	/// </summary>
	private Dictionary<string, Dictionary<string, object?>> MergeCustomComponentData(TemplateRenderContext renderContext, TemplateRenderContent renderContent)
	{
		var result = new Dictionary<string, Dictionary<string, object?>>();

		MergeCustomComponentDictionary(result, renderContext.CustomComponents.Values);
		return result;
	}

	/// <summary>
	/// Adds each component's Data to the target keyed by component Name. Because TryAdd is used, an
	/// existing key wins: a key already present stays, and for two components sharing a name only
	/// the first one enumerated is kept.
	/// </summary>
	private static void MergeCustomComponentDictionary(Dictionary<string, Dictionary<string, object?>> target, IEnumerable<TemplateComponent> components)
	{
		foreach (var component in components)
		{
			target.TryAdd(component.Name, component.Data);
		}
	}

	/// <summary>
	/// Internal result of rendering one template; Content is set on success and the error fields on
	/// failure.
	/// </summary>
	private class RenderResult
	{
		public bool Success { get; init; }
		public string? Content { get; init; }
		public string? ErrorMessage { get; init; }
		public RenderErrorDetails? ErrorDetails { get; init; }
	}

	/// <summary>
	/// On success LayoutComponents holds every slot; on failure Content holds the error page for
	/// the first failing slot.
	/// </summary>
	private class LayoutComponentsRenderResult
	{
		public bool Success { get; init; }
		public LayoutComponentsRendered? LayoutComponents { get; init; }
		public string? Content { get; init; }
		public string? ErrorMessage { get; init; }
		public RenderErrorDetails? ErrorDetails { get; init; }
	}

	/// <summary>
	/// Rendered HTML for each layout slot, filled by RenderAllLayoutComponents and read by
	/// BuildHtmlDocument.
	/// </summary>
	private class LayoutComponentsRendered
	{
		public string TopHeader { get; set; } = string.Empty;
		public string HeaderTop { get; set; } = string.Empty;
		public string HeaderBottom { get; set; } = string.Empty;
		public string Navigation { get; set; } = string.Empty;
		public string Footer { get; set; } = string.Empty;
		public string BodyTop { get; set; } = string.Empty;

		public string BodyBottom { get; set; } = string.Empty;

		public string GlobalStyles { get; set; } = string.Empty;
		public string GlobalScripts { get; set; } = string.Empty;
	}

	/// <summary>
	/// Identifies the template being rendered so log entries and error details can name it.
	/// </summary>
	private class RenderContextInfo
	{
		public string ComponentName { get; init; } = string.Empty;
		public string ComponentType { get; init; } = string.Empty;
		public string? SourceFilePath { get; init; }
	}
}
