using System.Collections.Generic;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using UnityEngine.XR.Interaction.Toolkit;

namespace Talneto.LanraTixHead.Systems.ControllerInput.GrabInteractable
{
    /// <summary>
    /// One part of a grab (move, rotate or scale): Setup takes the start of the grab, Update gives
    /// the new value from the interactors holding the object.
    /// </summary>
    public abstract class ManipulationLogicCustom<T>
    {
        protected int NumInteractors { get; private set; }

        public virtual void Setup(List<IXRSelectInteractor> interactors, IXRSelectInteractable interactable, TransformPose currentTarget)
        {
            NumInteractors = interactors.Count;
        }

        public virtual T Update(List<IXRSelectInteractor> interactors, IXRSelectInteractable interactable, TransformPose currentTarget)
        {
            NumInteractors = interactors.Count;
            return default;
        }
    }
}
