namespace Talneto.LanraTix.Platform.Core.PropertyTemplates
{
    /// <summary>
    /// How a property's values are spread over its colour range.
    /// </summary>
    public enum PropertyScaleType
    {
        Linear,
        Logarithmic
    }
}
