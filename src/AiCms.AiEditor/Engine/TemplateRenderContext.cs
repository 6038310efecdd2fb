using AiCms.ScribanService.Factories;
using AiCms.Templates.Models;

namespace AiCms.ScribanService.Engine;

/// <summary>
/// Template render context for page rendering.
/// The caller provides the LayoutSettings so the engine knows which components to instantiate.
/// </summary>
public class TemplateRenderContext
{
	/// <summary>
	/// SiteInfo is not set by the builder. Layout templates see it as "global:site" and the page
	/// template sees it as "site".
	/// </summary>
	public Dictionary<string, object?> SiteInfo { get; set; } = new();

	public LayoutSettings LayoutSettings { get; private set; }
	public HeadSettings HeadSettings { get; private set; }

	/// <summary>
	/// Custom components keyed by component name (TemplateName from the component's TemplateMetadata).
	/// Components are referenced in Scriban templates via their TemplateName, e.g. {{services_section.icon_class}}.
	/// </summary>
	public IReadOnlyDictionary<string, TemplateComponent> CustomComponents { get; private set; }

	/// <summary>
	/// Layout components keyed by their type (TopHeader, HeaderTop, HeaderBottom, Navigation, Footer, GlobalScripts).
	/// </summary>
	public IReadOnlyDictionary<TemplateLayoutComponentType, TemplateComponent> LayoutComponents { get; private set; }

	public UrlGenerateContext UrlGenerateContext { get; private set; }

	/// <summary>
	/// Validation state containing dead components and missing components
	/// </summary>
	public TemplateValidationState ValidationState { get; private set; }

	/// <summary>
	/// Defaults make every property non-null even when the builder sets nothing: layout settings
	/// named "default", default head settings, empty component maps, a fresh URL context and
	/// validation state.
	/// </summary>
	private TemplateRenderContext()
	{
		LayoutSettings = LayoutSettings.GetDefaultSettings("default");
		HeadSettings = HeadSettings.GetDefaultSettings();
		CustomComponents = new Dictionary<string, TemplateComponent>();
		LayoutComponents = new Dictionary<TemplateLayoutComponentType, TemplateComponent>();
		UrlGenerateContext = new UrlGenerateContext();
		ValidationState = new TemplateValidationState();
	}

	public static TemplateRenderContextBuilder Create()
	{
		return new TemplateRenderContextBuilder();
	}

	/// <summary>
	/// Get a custom component by its name
	/// </summary>
	public TemplateComponent? GetCustomComponent(string componentName)
	{
		// An unknown name gives null rather than throwing.
		return CustomComponents.GetValueOrDefault(componentName);
	}

	/// <summary>
	/// Get a layout component by its type
	/// </summary>
	public TemplateComponent? GetLayoutComponent(TemplateLayoutComponentType layoutComponentType)
	{
		return LayoutComponents.GetValueOrDefault(layoutComponentType);
	}

	/// <summary>
	/// Check if the template context is valid (no critical issues)
	/// </summary>
	public bool IsValid()
	{
		return ValidationState.IsValid;
	}

	/// <summary>
	/// Every With call changes one shared instance, and Build returns that same instance each time.
	/// A With call made after Build therefore changes a context that is already in use.
	/// </summary>
	public class TemplateRenderContextBuilder
	{
		private readonly TemplateRenderContext _renderContext;

		internal TemplateRenderContextBuilder()
		{
			_renderContext = new TemplateRenderContext();
		}

		public TemplateRenderContextBuilder WithLayoutSettings(LayoutSettings layoutSettings)
		{
			_renderContext.LayoutSettings = layoutSettings;
			return this;
		}

		public TemplateRenderContextBuilder WithHeadSettings(HeadSettings headSettings)
		{
			_renderContext.HeadSettings = headSettings;
			return this;
		}

		/// <summary>
		/// The dictionary is stored as given, not copied. Later changes to the caller's dictionary
		/// show up here, and lookups use that dictionary's key comparer.
		/// </summary>
		public TemplateRenderContextBuilder WithCustomComponents(Dictionary<string, TemplateComponent> components)
		{
			_renderContext.CustomComponents = components;
			return this;
		}

		public TemplateRenderContextBuilder WithLayoutComponents(
			Dictionary<TemplateLayoutComponentType, TemplateComponent> components)
		{
			_renderContext.LayoutComponents = components;
			return this;
		}

		public TemplateRenderContextBuilder WithUrlGenerateContext(UrlGenerateContext urlGenerateContext)
		{
			_renderContext.UrlGenerateContext = urlGenerateContext;
			return this;
		}

		public TemplateRenderContextBuilder WithValidationState(TemplateValidationState validationState)
		{
			_renderContext.ValidationState = validationState;
			return this;
		}

		public TemplateRenderContext Build()
		{
			return _renderContext;
		}
	}
}
