namespace AiCms.Templates.Models
{
    /// <summary>
    /// The layout component slots of a page; a layout component's file name is one of these
    /// </summary>
    public enum TemplateLayoutComponentType
    {
        TopHeader,
        HeaderTop,
        HeaderBottom,
        Navigation,
        Footer,
        BodyTop,
        BodyBottom,
        GlobalStyles,
        GlobalScripts
    }
}
