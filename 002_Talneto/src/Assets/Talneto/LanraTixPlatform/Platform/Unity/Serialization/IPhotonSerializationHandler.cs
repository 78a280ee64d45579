namespace Assets.Talneto.LanraTixPlatform.Platform.Unity.Serialization
{
    /// <summary>
    /// A service whose state is sent to the room's other participants.
    /// </summary>
    public interface IPhotonSerializationHandler : ISerializationHandlerBase
    {
    }
}
