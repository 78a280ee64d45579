using System;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Core.CommandSystem
{
    /// <summary>
    /// Maps DTO types to serializers and relays executed commands, undo and redo to other devices.
    /// </summary>
    public interface ICommandSerializationService : IService
    {
        /// <summary>
        /// Pairs a DTO type with its serializer type; each DTO needs a pairing before it can be
        /// serialized.
        /// </summary>
        void Register(Type dto, Type serializer);

        object[] Serialize(ICommandDto dto);

        T Deserialize<T>(object[] data) where T : ICommandDto;

        /// <summary>
        /// Fired after this device ran a command that should be synced over the network.
        /// Subscribe to this event to send it to other devices.
        /// </summary>
        event EventHandler<SyncCommandEventArgs> SyncCommand;

        /// <summary>
        /// Fired after this device ran UNDO command that should be synced over the network.
        /// Subscribe to this event to send it to other devices.
        /// </summary>
        event EventHandler<EventArgs> SyncUndoCommand;

        /// <summary>
        /// Fired after this device ran REDO command that should be synced over the network.
        /// Subscribe to this event to send it to other devices.
        /// </summary>
        event EventHandler<EventArgs> SyncRedoCommand;
        
        /// <summary>
        /// Called to execute a command that has run on another device.
        /// </summary>
        Task SyncOverNetworkAsync(ICommandDto command);
        /// <summary>
        /// Undo and redo carry no payload, matching the EventArgs of their sync events.
        /// </summary>
        Task SyncUndoOverNetworkAsync();
        Task SyncRedoOverNetworkAsync();

        /// <summary>
        /// Resolves only types that were registered.
        /// </summary>
        Type GetRegisteredTypeFromString(string typeString);
    }
}
