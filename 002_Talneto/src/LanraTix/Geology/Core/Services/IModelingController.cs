namespace Talneto.LanraTix.Geology.Core.Services
{
    /// <summary>
    /// Marker for the controllers that model new items through commands.
    /// </summary>
    public interface IModelingController
    {
    }
}
