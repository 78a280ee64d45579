/*
 * Computes a grabbed object's target rotation from the hands holding it. Setup is re-run whenever
 * the number of hands changes, so the object does not snap.
 */
using System.Collections.Generic;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

namespace Talneto.LanraTixHead.Systems.ControllerInput.GrabInteractable
{
    /// <summary>
    /// Turns the object with the hands: with one hand it turns as the hand turns; with two it turns
    /// as the line between the first two hands turns.
    /// </summary>
    public class RotateLogic : ManipulationLogicCustom<Quaternion>
    {
        private Quaternion m_startRotation;
        private Quaternion m_offset;
        private Vector3 m_startHandsLine;

        public override void Setup(List<IXRSelectInteractor> interactors, IXRSelectInteractable interactable, TransformPose currentTarget)
        {
            base.Setup(interactors, interactable, currentTarget);
            m_startRotation = currentTarget.Rotation;
            if (interactors.Count == 1)
            {
                // This is the object's rotation relative to the hand. Update multiplies the hand's
                // current rotation back in, so the object keeps the same orientation in the hand.
                m_offset = Quaternion.Inverse(interactors[0].GetAttachTransform(interactable).rotation) * currentTarget.Rotation;
            }
            else if (interactors.Count > 1)
            {
                m_startHandsLine = HandsLine(interactors, interactable);
            }
        }

        public override Quaternion Update(List<IXRSelectInteractor> interactors, IXRSelectInteractable interactable, TransformPose currentTarget)
        {
            var setupCount = NumInteractors;
            base.Update(interactors, interactable, currentTarget);
            if (interactors.Count == 0) return currentTarget.Rotation;
            if (interactors.Count != setupCount) Setup(interactors, interactable, currentTarget);

            if (interactors.Count == 1)
            {
                return interactors[0].GetAttachTransform(interactable).rotation * m_offset;
            }
            // Only the turn of the line between the first two hands is applied, on top of the
            // start rotation. Because FromToRotation takes the shortest turn, rolling about that
            // line does not rotate the object. A line turning from +X to +Z turns the object 90°
            // about the vertical axis.
            return Quaternion.FromToRotation(m_startHandsLine, HandsLine(interactors, interactable)) * m_startRotation;
        }

        private static Vector3 HandsLine(List<IXRSelectInteractor> interactors, IXRSelectInteractable interactable)
            => interactors[1].GetAttachTransform(interactable).position - interactors[0].GetAttachTransform(interactable).position;
    }
}
