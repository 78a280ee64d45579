namespace Assets.Talneto.LanraTixPlatform.Platform.Unity.Serialization
{
    /// <summary>
    /// A service whose state is saved only when it asks for it.
    /// </summary>
    public interface IManualSerializationHandler : ISerializationHandlerBase
    {
    }
}
