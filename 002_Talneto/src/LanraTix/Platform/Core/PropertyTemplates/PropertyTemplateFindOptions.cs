namespace Talneto.LanraTix.Platform.Core.PropertyTemplates
{
    /// <summary>
    /// How JewelPropertyTemplateMapper matches a template name.
    /// </summary>
    public class PropertyTemplateFindOptions
    {
        public bool IgnoreCase { get; set; }
    }
}
