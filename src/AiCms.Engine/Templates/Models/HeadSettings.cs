namespace AiCms.Templates.Models
{
    /// <summary>
    /// Defines HTML head metadata settings for templates
    /// </summary>
    public class HeadSettings
    {
        /// <summary>
        /// Enable Open Graph meta tags
        /// </summary>
        public bool EnableOpenGraph { get; set; } = true;

        /// <summary>
        /// Enable Twitter Card meta tags
        /// </summary>
        public bool EnableTwitterCard { get; set; } = true;

        /// <summary>
        /// Enable canonical URL meta tag
        /// </summary>
        public bool EnableCanonicalUrl { get; set; } = true;

        /// <summary>
        /// Enable author meta tag
        /// </summary>
        public bool EnableAuthorTag { get; set; } = true;

        /// <summary>
        /// Twitter card type (summary, summary_large_image, etc.)
        /// </summary>
        public string TwitterCardType { get; set; } = "summary_large_image";

        /// <summary>
        /// Twitter site handle
        /// </summary>
        public string? TwitterSite { get; set; }

        /// <summary>
        /// Twitter creator handle
        /// </summary>
        public string? TwitterCreator { get; set; }

        /// <summary>
        /// Open Graph type (website, article, etc.)
        /// </summary>
        public string OpenGraphType { get; set; } = "website";

        /// <summary>
        /// Open Graph site name
        /// </summary>
        public string? OpenGraphSiteName { get; set; }

        /// <summary>
        /// Open Graph locale (e.g., en_US)
        /// </summary>
        public string OpenGraphLocale { get; set; } = "en_US";

        /// <summary>
        /// Gets the default head settings
        /// </summary>
        public static HeadSettings GetDefaultSettings()
        {
            return new HeadSettings
            {
                EnableOpenGraph = true,
                EnableTwitterCard = true,
                EnableCanonicalUrl = true,
                EnableAuthorTag = true,
                TwitterCardType = "summary_large_image",
                OpenGraphType = "website",
                OpenGraphLocale = "en_US"
            };
        }
    }
}
