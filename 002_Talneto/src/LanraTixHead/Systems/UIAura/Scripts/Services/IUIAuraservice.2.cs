using UnityEngine;
using System;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity;
namespace Talneto.LanraTixHead.Systems.UIAura.Scripts.Services
{
    /// <summary>
    /// Links UI menus to the aura, handling teleport requests and height offset.
    /// </summary>
    public interface IUIAuraService
    {
        /// <summary>
        /// The height offset, which is reported through UIAuraHeightOffsetChanged.
        /// </summary>
        public float Offset { get; set; }

        //invokes teleportation to ui
        public event Action<UIAuraMenuConnection> UIConnectionRequest;

        //invokes teleportation to ui, but targeted towards an object
        public event Action<Transform, Transform> TargetedUIConnectionRequest;

        //invokes the aura connection request
        public event Action<UIAuraMenuConnection> AuraConnectionRequest;

        //once the spaceship service has been initialized, UIAura will be ready to set toggle
        public event Action<bool> UIAuraToggleRequest;

        //invoked when the height of the spaceship service has changed
        public event Action<float> UIAuraHeightOffsetChanged;

        //initializes connection necessary for uiaura to work
        //method will be called on every CentralUIController has successfully initialized

        public void ConnectUI(UIAuraMenuConnection transform);
        //variant of method where an over arching parent can be given
        public void ConnectUI(Transform transform, Transform targetTransform);

        //we need to pass change the aura connection that the spaceship service has
        public void SetAuraConnection(UIAuraMenuConnection connection);

        //toggles uiaura on and off
        public void ToggleUIAura(bool toggle);
    }
}
