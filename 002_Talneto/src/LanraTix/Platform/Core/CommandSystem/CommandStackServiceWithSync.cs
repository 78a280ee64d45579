using System;
using System.ComponentModel;
using Talneto.LanraTix.Platform.Core.Services;

namespace Talneto.LanraTix.Platform.Core.CommandSystem
{
    public class CommandStackServiceWithSync : INotifyPropertyChanged, IDisposable, ICommandStackServiceWithSync
    {
        private readonly ICommandStackService m_commandStackService;
        private readonly ICommandSerializationService m_commandSerializationService;

        public CommandStackServiceWithSync(ICommandStackService commandStackService)
        {
            // Gets the serialization service from the global container, not through the
            // constructor.
            this.m_commandSerializationService = ServiceContainer.Instance.GetService<ICommandSerializationService>();
            this.m_commandStackService = commandStackService;
        }

        /// <summary>
        /// The local undo or redo runs first, then the notice goes out. The network task is not
        /// awaited, so its failures are not seen here. Both flags are raised, and the
        /// inner service's PropertyChanged is not passed on.
        /// </summary>
        public void Undo()
        {
            this.m_commandStackService.Undo();
            this.m_commandSerializationService.SyncUndoOverNetworkAsync();
            this.OnNotifyPropertyChanged("CanUndo");
            this.OnNotifyPropertyChanged("CanRedo");
        }

        public void Redo()
        {
            this.m_commandStackService.Redo();
            this.m_commandSerializationService.SyncRedoOverNetworkAsync();
            this.OnNotifyPropertyChanged("CanUndo");
            this.OnNotifyPropertyChanged("CanRedo");
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnNotifyPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Makes no subscriptions, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
