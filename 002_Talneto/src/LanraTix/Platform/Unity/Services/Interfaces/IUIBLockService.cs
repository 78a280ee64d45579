using System;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Unity.Services.Interfaces
{
    /// <summary>
    /// Lets one user take control of a UI element so that other users cannot use it at the same
    /// time.
    /// </summary>
    public interface IUIBLockService
    {
        /// <summary>
        /// Raised when the block state of a UI element changes, carrying the new configuration.
        /// </summary>
        public event Action<UIBlockConfiguration> UIBlockChanged;

        /// <summary>
        /// Block's the ui for all other users (even offline).
        /// </summary>
        /// <param name="id">Selectable id of the ui</param>
        public void BlockUIForOtherUsers(string id);
        /// <summary>
        /// Unblocks's the ui for all other users (even offline).
        /// </summary>
        /// <param name="id">Selectable id of the ui</param>
        public void UnblockUIForOtherUsers(string id);

        /// <summary>
        /// Checks if the UI isn't blocked by other users.
        /// </summary>
        /// <param name="id">Selectable id of the ui</param>
        public bool IsUIInteractable(string id);

        /// <summary>
        /// Is the current user controlling the UI.
        /// </summary>
        /// <param name="id">Selectable id of the ui</param>
        public bool IsThisUserControllingUI(string id); 
    }
}
