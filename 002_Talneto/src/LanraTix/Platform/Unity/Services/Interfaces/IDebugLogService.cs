namespace Talneto.LanraTix.Platform.Unity.Services.Interfaces
{
    /// <summary>
    /// Decides which callers' log messages are written.
    /// </summary>
    public interface IDebugLogService
    {
    }
}
