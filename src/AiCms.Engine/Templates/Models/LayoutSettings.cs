namespace AiCms.Templates.Models
{
    /// <summary>
    /// Layout-specific settings for HTML structure and rendering
    /// </summary>
    public class LayoutSettings
    {
        /// <summary>
        /// Additional HTML attributes for the html element
        /// </summary>
        public Dictionary<string, string> HtmlAttributes { get; set; } = new();

        /// <summary>
        /// Additional attributes for the body element
        /// </summary>
        public Dictionary<string, string> BodyAttributes { get; set; } = new();

        /// <summary>
        /// Gets the HTML attributes as an HTML attribute string
        /// </summary>
        public string GetHtmlAttributesString()
        {
            if (!HtmlAttributes.Any())
            {
                return string.Empty;
            }

            return string.Join(" ", HtmlAttributes.Select(kvp => $"{kvp.Key}=\"{kvp.Value}\""));
        }

        /// <summary>
        /// Gets the body element attributes as an HTML attribute string
        /// </summary>
        public string GetBodyAttributesString()
        {
            var attributes = new List<string>();

            if (BodyClasses.Any())
            {
                attributes.Add($"class=\"{string.Join(" ", BodyClasses)}\"");
            }

            foreach (var kvp in BodyAttributes)
            {
                attributes.Add($"{kvp.Key}=\"{kvp.Value}\"");
            }

            foreach (var kvp in BodyDataAttributes)
            {
                attributes.Add($"data-{kvp.Key}=\"{kvp.Value}\"");
            }

            return string.Join(" ", attributes);
        }

        /// <summary>
        /// CSS classes to add to the body element
        /// </summary>
        public List<string> BodyClasses { get; set; } = new();

        /// <summary>
        /// Data attributes to add to the body element (without the 'data-' prefix)
        /// </summary>
        public Dictionary<string, string> BodyDataAttributes { get; set; } = new();

        /// <summary>
        /// Gets the default layout settings for a theme
        /// </summary>
        public static LayoutSettings GetDefaultSettings(string theme)
        {
            return new LayoutSettings
            {
                BodyClasses = new List<string> { "font-sans", "antialiased" },
                BodyAttributes = new Dictionary<string, string>(),
                HtmlAttributes = new Dictionary<string, string> { { "lang", "en" } },
                BodyDataAttributes = new Dictionary<string, string>()
            };
        }
    }
}
