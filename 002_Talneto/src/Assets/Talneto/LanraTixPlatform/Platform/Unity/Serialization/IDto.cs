namespace Assets.Talneto.LanraTixPlatform.Platform.Unity.Serialization
{
    /// <summary>
    /// Marks the data a service saves with the room's state.
    /// </summary>
    public interface IDto
    {
    }
}
