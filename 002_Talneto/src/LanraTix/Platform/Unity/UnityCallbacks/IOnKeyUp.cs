using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.UnityCallbacks
{
    /// <summary>
    /// Delivers key-up events.
    /// </summary>
    public interface IOnKeyUp
    {
        /// <summary>
        /// Called on keyup of an event.
        /// </summary>
        public void OnKeyUp(KeyCode keyCode);
    }
}
