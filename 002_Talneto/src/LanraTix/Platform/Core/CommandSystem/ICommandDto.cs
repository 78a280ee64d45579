namespace Talneto.LanraTix.Platform.Core.CommandSystem
{
    /// <summary>
    /// Marks a command's data, the thing dispatched to its handler and synced over the network.
    /// </summary>
    public interface ICommandDto
    {
    }
}
