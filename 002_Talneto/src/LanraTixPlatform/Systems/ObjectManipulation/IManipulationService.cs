using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using UnityEngine;
using UIManipulationTools.Scripts;

namespace Talneto.LanraTixPlatform.Systems.ObjectManipulation
{
    /// <summary>
    /// Sets up objects and UI for manipulation.
    /// </summary>
    public interface IManipulationService
    {
        /// <summary>
        /// Prepare an object for interaction, add the required scripts if they are not added.
        /// </summary>
        /// <param name="gameObject"></param>
        /// <returns></returns>
        public IObjectManipulator[] PrepareInteractable(GameObject gameObject);
        
        /// <summary>
        /// To manipulate a UI component in 3d space.
        /// </summary>
        /// <param name="gameObject">The UI component.</param>
        /// <param name="isPCUI">declares if the UI manipulation is for VR or PC UI.</param>
        public void PrepareUI(GameObject gameObject, bool isPCUI);
    }
}    
