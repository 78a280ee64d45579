/*
 * Computes a grabbed object's target position from the hands holding it. Setup stores an offset,
 * and Update re-runs Setup whenever the number of hands changes, so the object keeps its place
 * instead of jumping. Update then applies the offset.
 */
using System.Collections.Generic;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

namespace Talneto.LanraTixHead.Systems.ControllerInput.GrabInteractable
{
    /// <summary>
    /// Moves the object with the hands: with one hand it keeps its offset in the hand's space, so it
    /// also swings when the hand turns; with more it keeps its offset from the hands' centre.
    /// </summary>
    public class MoveLogic : ManipulationLogicCustom<Vector3>
    {
        private Vector3 m_offset;

        public override void Setup(List<IXRSelectInteractor> interactors, IXRSelectInteractable interactable, TransformPose currentTarget)
        {
            base.Setup(interactors, interactable, currentTarget);
            if (interactors.Count == 0) return;

            if (interactors.Count == 1)
            {
                var attach = interactors[0].GetAttachTransform(interactable);
                // The offset is stored in the hand's local frame. With the object 0.2 m ahead of
                // the hand, a 90° turn of the hand moves it 0.2 m to the side.
                m_offset = Quaternion.Inverse(attach.rotation) * (currentTarget.Position - attach.position);
            }
            else
            {
                // With several hands the offset stays in world space, so turning the hands does
                // not swing the object.
                m_offset = currentTarget.Position - Centroid(interactors, interactable);
            }
        }

        public override Vector3 Update(List<IXRSelectInteractor> interactors, IXRSelectInteractable interactable, TransformPose currentTarget)
        {
            // The count is read before base.Update so the count from the last setup can be
            // compared with the current one.
            var setupCount = NumInteractors;
            base.Update(interactors, interactable, currentTarget);
            if (interactors.Count == 0) return currentTarget.Position;
            if (interactors.Count != setupCount) Setup(interactors, interactable, currentTarget);

            if (interactors.Count == 1)
            {
                var attach = interactors[0].GetAttachTransform(interactable);
                return attach.position + attach.rotation * m_offset;
            }
            return Centroid(interactors, interactable) + m_offset;
        }

        private static Vector3 Centroid(List<IXRSelectInteractor> interactors, IXRSelectInteractable interactable)
        {
            var sum = Vector3.zero;
            foreach (var interactor in interactors) sum += interactor.GetAttachTransform(interactable).position;
            // This is called only with at least one hand, so the division is never by zero.
            return sum / interactors.Count;
        }
    }
}
