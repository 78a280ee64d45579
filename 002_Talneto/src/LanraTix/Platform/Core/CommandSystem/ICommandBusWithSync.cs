using System;
using System.Threading.Tasks;

namespace Talneto.LanraTix.Platform.Core.CommandSystem
{
    /// <summary>
    /// A command bus that also sends each dispatched command over the network.
    /// </summary>
    public interface ICommandBusWithSync : ICommandBus, IDisposable
    {
        Task SyncOverNetwork(ICommandDto command);
    }
}
