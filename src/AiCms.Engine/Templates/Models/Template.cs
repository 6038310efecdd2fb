/*
 * Holds a loaded template's metadata, settings, pages and components in an object whose properties
 * can only be set through the nested TemplateBuilder. Create(id) starts a builder around a
 * Template already filled with defaults, and each With method overwrites one property. Build
 * checks the ID and metadata, then returns that same instance. Lookups by name return null for
 * unknown keys, and IsValid just reports the stored validation state.
 */
using AiCms.Templates.Validation;

namespace AiCms.Templates.Models
{
    /// <summary>
    /// Represents a complete template with all its pages, components, and settings
    /// </summary>
    public class Template
    {
        public string Id { get; private set; }
        public TemplateMetadata Metadata { get; private set; }
        public LayoutSettings LayoutSettings { get; private set; }
        public HeadSettings HeadSettings { get; private set; }
        /// <summary>
        /// WithPages stores the caller's dictionary reference here, so later changes to that
        /// dictionary show up in the template's pages.
        /// </summary>
        public IReadOnlyDictionary<string, TemplatePage> Pages { get; private set; }
        public IReadOnlyDictionary<string, TemplateComponent> CustomComponents { get; private set; }
        public IReadOnlyDictionary<string, TemplateComponent> LayoutComponents { get; private set; }
        public string? TemplatePath { get; private set; }
        public TemplateValidationState ValidationState { get; private set; }

        /// <summary>
        /// Private so instances come only from TemplateBuilder. Every property starts non-null, so
        /// a builder that sets only the ID still yields empty page and component maps, default
        /// layout and head settings, and a validation state that reports valid.
        /// </summary>
        private Template()
        {
            Id = string.Empty;
            Metadata = new TemplateMetadata();
            LayoutSettings = LayoutSettings.GetDefaultSettings("default");
            HeadSettings = HeadSettings.GetDefaultSettings();
            Pages = new Dictionary<string, TemplatePage>();
            CustomComponents = new Dictionary<string, TemplateComponent>();
            LayoutComponents = new Dictionary<string, TemplateComponent>();
            ValidationState = new TemplateValidationState();
        }

        public static TemplateBuilder Create(string id) => new(id);

        /// <summary>
        /// Gets a specific page by name
        /// </summary>
        public TemplatePage? GetPage(string pageName)
        {
            // TryGetValue means a missing name returns null instead of throwing; key matching
            // follows the comparer of the dictionary passed to the builder.
            return Pages.TryGetValue(pageName, out var page) ? page : null;
        }

        /// <summary>
        /// Gets all page names
        /// </summary>
        public IEnumerable<string> GetPageNames()
        {
            return Pages.Keys;
        }

        /// <summary>
        /// Gets a custom component by name
        /// </summary>
        public TemplateComponent? GetCustomComponent(string componentName)
        {
            return CustomComponents.TryGetValue(componentName, out var component) ? component : null;
        }

        /// <summary>
        /// Gets a layout component by name
        /// </summary>
        public TemplateComponent? GetLayoutComponent(string componentName)
        {
            return LayoutComponents.TryGetValue(componentName, out var component) ? component : null;
        }

        /// <summary>
        /// Checks if template is valid
        /// </summary>
        public bool IsValid()
        {
            // ValidationState starts out valid, so a template built without WithValidationState
            // reports true here.
            return ValidationState.IsValid;
        }

        public class TemplateBuilder
        {
            /// <summary>
            /// Every With call changes this single instance, and Build hands it out without
            /// copying, so With calls made after Build also change the template already returned.
            /// </summary>
            private readonly Template _template;

            internal TemplateBuilder(string id)
            {
                // The nested builder may use Template's private constructor and private setters.
                _template = new Template { Id = id };
            }

            public TemplateBuilder WithMetadata(TemplateMetadata metadata)
            {
                _template.Metadata = metadata;
                return this;
            }

            public TemplateBuilder WithLayoutSettings(LayoutSettings layoutSettings)
            {
                _template.LayoutSettings = layoutSettings;
                return this;
            }

            public TemplateBuilder WithHeadSettings(HeadSettings headSettings)
            {
                _template.HeadSettings = headSettings;
                return this;
            }

            public TemplateBuilder WithPages(Dictionary<string, TemplatePage> pages)
            {
                _template.Pages = pages;
                return this;
            }

            public TemplateBuilder WithCustomComponents(Dictionary<string, TemplateComponent> components)
            {
                _template.CustomComponents = components;
                return this;
            }

            public TemplateBuilder WithLayoutComponents(Dictionary<string, TemplateComponent> components)
            {
                _template.LayoutComponents = components;
                return this;
            }

            public TemplateBuilder WithTemplatePath(string? templatePath)
            {
                _template.TemplatePath = templatePath;
                return this;
            }

            public TemplateBuilder WithValidationState(TemplateValidationState validationState)
            {
                _template.ValidationState = validationState;
                return this;
            }

            public Template Build()
            {
                // An empty ID passed to Create, for example Create(""), is only rejected here, not
                // when the builder is created.
                if (string.IsNullOrEmpty(_template.Id))
                {
                    throw new InvalidOperationException("Template ID is required");
                }

                // Metadata starts non-null, so this throws only when WithMetadata was given null.
                if (_template.Metadata == null)
                {
                    throw new InvalidOperationException("Template metadata is required");
                }

                return _template;
            }
        }
    }
}
