namespace Assets.Talneto.LanraTixPlatform.Platform.Unity.Serialization
{
    /// <summary>
    /// A service whose state is saved with the project's state.
    /// </summary>
    public interface ISerializationHandler : ISerializationHandlerBase
    {
    }
}
