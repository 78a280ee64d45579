namespace Talneto.LanraTix.Platform.Unity.Utils
{
    /// <summary>
    /// Marks objects placed under a geo model that survive when the model's children are rebuilt.
    /// </summary>
    public interface IDontDestroyOnGeoModelUpdate
    {
    }
}
