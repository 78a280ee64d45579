namespace Talneto.LanraTix.Platform.Core.PropertyTemplates
{
    /// <summary>
    /// The kind of value a property template holds; string values are never unit-converted.
    /// </summary>
    public enum PropertyType
    {
        Float,
        Discrete,
        String
    }
}
