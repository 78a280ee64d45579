namespace Talneto.LanraTix.Platform.Core.CommandSystem
{
    /// <summary>
    /// Marks a handler whose command changes only how an item is shown.
    /// </summary>
    public interface ICommandGraphicsHandler
    {
    }
}
