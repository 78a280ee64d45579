namespace Assets.Talneto.LanraTixPlatform.Platform.Unity.Serialization
{
    /// <summary>
    /// A service whose state is saved as JSON with the project's state.
    /// </summary>
    public interface IJSonSerializationHandler : ISerializationHandlerBase
    {
    }
}
