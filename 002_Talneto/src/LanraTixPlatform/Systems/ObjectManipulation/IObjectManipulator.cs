using System;
using System.Collections.Generic;
using Talneto.LanraTixPlatform.Platform.Unity;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.ObjectManipulation
{
    /// <summary>
    /// Manipulation settings and events for a single interactable object.
    /// </summary>
    public interface IObjectManipulator
    {
        /// <summary>
        /// All the manipulations that are possible are enabled by default.
        /// </summary>
        public TransformFlags AllowedManipulations { get; set; }
        
        /// <summary>
        /// The transformers to use, each transformer gets its own list of possible snap points.
        /// </summary>
        public List<CustomTransformer> Transformers { get; set; }

        /// <summary>
        /// All the colliders that are used for this interaction.
        /// </summary>
        public List<Collider> Colliders { get; }
        
        /// <summary>
        /// Event to be called when an object interaction was started (e.g. grabbed with grab controller)
        /// </summary>
        public event Action ObjectManipulationStarted;

        /// <summary>
        /// Event to be called when an object interaction was ended (e.g. you let go of an object with grab controller)
        /// </summary>
        public event Action ObjectManipulationEnded; 
        
        /// <summary>
        /// Event to be called when an object is hovered over.
        /// </summary>
        public event Action ObjectHoverStarted;
        
        /// <summary>
        /// Event to be called when an object is not hovered over anymore.
        /// </summary>
        public event Action ObjectHoverEnded; 
        
        /// <summary>
        /// Override the colliders with a given list of colliders for a more fine grained colliders.
        /// </summary>
        /// <param name="colliders">The colliders to use for interaction.</param>
        public void OverrideColliders(List<Collider> colliders);

        /// <summary>
        /// Toggle the interaction based on a boolean.
        /// </summary>
        /// <param name="doEnable">Whether to enable the interaction.</param>
        public void ToggleInteraction(bool doEnable);

        /// <summary>
        /// Update the colliders if the object has changed.
        /// </summary>
        public void UpdateColliders();
    }
}
