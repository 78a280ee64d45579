namespace Talneto.LanraTix.Platform.Core.CommandSystem
{
    /// <summary>
    /// Undo and redo that are also sent over the network.
    /// </summary>
    public interface ICommandStackServiceWithSync : ICommandStackService
    {
    }
}
