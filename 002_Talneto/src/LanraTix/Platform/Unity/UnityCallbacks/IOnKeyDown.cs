using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.UnityCallbacks
{
    /// <summary>
    /// Delivers key-down events to non-MonoBehaviour classes.
    /// </summary>
    public interface IOnKeyDown
    {
        /// <summary>
        /// Called on keydown of an event.
        /// </summary>
        public void OnKeyDown(KeyCode keyCode);
    }
}
