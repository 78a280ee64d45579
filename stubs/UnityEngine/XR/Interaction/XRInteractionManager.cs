// Stand-in for UnityEngine.XR.Interaction.Toolkit.XRInteractionManager (XR Interaction Toolkit): the registry of
// interactors and interactables, with select/hover enter and exit; no device drives it here.
using System.Collections.Generic;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public class XRInteractionManager : MonoBehaviour
    {
        private readonly List<IXRInteractor> m_Interactors = new List<IXRInteractor>();
        private readonly List<IXRInteractable> m_Interactables = new List<IXRInteractable>();

        internal static XRInteractionManager FindOrCreate()
        {
            var m = FindFirstObjectByType<XRInteractionManager>();
            return m != null ? m : new GameObject("XR Interaction Manager").AddComponent<XRInteractionManager>();
        }

        public void RegisterInteractor(IXRInteractor interactor) { if (!m_Interactors.Contains(interactor)) m_Interactors.Add(interactor); }
        public void UnregisterInteractor(IXRInteractor interactor) => m_Interactors.Remove(interactor);

        public void RegisterInteractable(IXRInteractable interactable) { if (!m_Interactables.Contains(interactable)) m_Interactables.Add(interactable); }

        public void UnregisterInteractable(IXRInteractable interactable)
        {
            // Only selections are exited, with isCanceled left false; the toolkit cancels both the
            // hovers and the selections of an unregistered interactable and flags those exits as
            // canceled.
            if (interactable is XRBaseInteractable b)
                foreach (var i in b.interactorsSelecting.ToArray()) SelectExit(i, b);
            m_Interactables.Remove(interactable);
        }


        public virtual void SelectEnter(IXRSelectInteractor interactor, IXRSelectInteractable interactable)
        {
            if (interactable is not XRBaseInteractable b || b.interactorsSelecting.Contains(interactor)) return;
            if (b.selectMode == InteractableSelectMode.Single)
                foreach (var other in b.interactorsSelecting.ToArray()) SelectExit(other, b);
            var args = new SelectEnterEventArgs { interactorObject = interactor, interactableObject = interactable, manager = this };
            b.SelectEntering(args);
            b.SelectEntered(args);
        }

        public virtual void SelectExit(IXRSelectInteractor interactor, IXRSelectInteractable interactable)
        {
            if (interactable is not XRBaseInteractable b || !b.interactorsSelecting.Contains(interactor)) return;
            var args = new SelectExitEventArgs { interactorObject = interactor, interactableObject = interactable, manager = this };
            b.SelectExiting(args);
            b.SelectExited(args);
        }

        public virtual void HoverEnter(IXRHoverInteractor interactor, IXRHoverInteractable interactable)
        {
            if (interactable is not XRBaseInteractable b || b.interactorsHovering.Contains(interactor)) return;
            var args = new HoverEnterEventArgs { interactorObject = interactor, interactableObject = interactable, manager = this };
            b.HoverEntering(args);
            b.HoverEntered(args);
        }

        public virtual void HoverExit(IXRHoverInteractor interactor, IXRHoverInteractable interactable)
        {
            if (interactable is not XRBaseInteractable b || !b.interactorsHovering.Contains(interactor)) return;
            var args = new HoverExitEventArgs { interactorObject = interactor, interactableObject = interactable, manager = this };
            b.HoverExiting(args);
            b.HoverExited(args);
        }

        /// <summary>
        /// Only interactables are processed, in the Dynamic and Late phases; the toolkit's manager
        /// also updates interactors and runs the Fixed and OnBeforeRender phases.
        /// </summary>
        protected virtual void Update()
        {
            foreach (var i in m_Interactables.ToArray()) i.ProcessInteractable(XRInteractionUpdateOrder.UpdatePhase.Dynamic);
        }

        protected virtual void LateUpdate()
        {
            foreach (var i in m_Interactables.ToArray()) i.ProcessInteractable(XRInteractionUpdateOrder.UpdatePhase.Late);
        }
    }
}
