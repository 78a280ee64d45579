namespace Talneto.LanraTix.Platform.Unity.Services.Interfaces
{
    /// <summary>
    /// Reads the room's view model state when the room is joined.
    /// </summary>
    public interface IRoomSyncService
    {
        void AddListeners();
    }
}
