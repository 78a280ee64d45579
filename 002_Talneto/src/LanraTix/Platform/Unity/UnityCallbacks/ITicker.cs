using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UnityCallbacks;
using Talneto.LanraTix.Platform.Unity.Utils;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Platform.Unity.UnityCallbacks
{
    /// <summary>
    /// Simple interface that allows a class to receive Tick() callbacks.
    /// </summary>
    public interface ITicker
    {
        /// <summary>
        /// Called on Unity Update() maximum once per frame.
        /// </summary>
        public void Tick();
    }
}
