/*
 * XR ray interactor that adds layer-priority targeting and reports pointer data through
 * ILanraTixInteractor. Awake turns the configured layer list into a priority map and a combined
 * mask. Each GetValidTargets call then narrows the ray's raycastMask before the base class gathers
 * targets. While the ray is over a UI-layer element the mask is UI only; otherwise it is the
 * single highest-priority configured layer that the ray hits. The other members report the hand,
 * the grab state and the ray's hit point, normal or object, and fall back to the ray end point
 * when nothing is hit.
 */
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.XR.Interaction.Toolkit;

namespace Talneto.LanraTixHead.Systems.ControllerInput.GrabInteractable
{
    public class XRRayInteractorCustom : XRRayInteractor, ILanraTixInteractor
    {
        #region Serialized Fields

        [SerializeField]
        private LanraTixHandedness m_lanraTixHandedness = default;

        /// <summary>
        /// List order sets priority, with the first entry highest; with the defaults, layer 23
        /// outranks layer 0.
        /// </summary>
        [SerializeField, NaughtyAttributes.Layer]
        private List<int> m_objectInteractionLayers = new() { 23, 0 };

        #endregion

        #region Private Fields

        private bool m_isOverPriorityUI = false;
        private Dictionary<int, int> m_layerPriorityDict;
        private LayerMask m_raycastLayerMask;

        #endregion

        #region ILanraTixInteractor

        public LanraTixHandedness LanraTixHandedness => m_lanraTixHandedness;
        public bool IsOverUI => IsOverUIGameObject();
        /// <summary>
        /// Set from outside the class, so IsGrabbing can report a grab that has no XR selection.
        /// </summary>
        public bool IsGrabbingPC { get; set; }
        public bool IsGrabbing => hasSelection || IsGrabbingPC;
        public bool IsOverPriorityUI => m_isOverPriorityUI;
        public Vector3 GlobalPosition => transform.position;
        public Quaternion GlobalRotation => transform.rotation;

        /// <summary>
        /// Returns the live raycastMask, which GetValidTargets rewrites on each call.
        /// </summary>
        public LayerMask LayerMask => raycastMask;

        #endregion

        protected override void Awake()
        {
            base.Awake();

            m_layerPriorityDict = new Dictionary<int, int>();
            m_raycastLayerMask = 0;

            // With the defaults {23, 0}, the map becomes 23 to priority 0 and 0 to priority 1, and
            // the mask gets bits 23 and 0. Negative entries are skipped, and a repeated layer
            // keeps its first priority.
            for (int priority = 0; priority < m_objectInteractionLayers.Count; priority++)
            {
                int layer = m_objectInteractionLayers[priority];

                if (layer >= 0)
                {
                    if (!m_layerPriorityDict.ContainsKey(layer))
                    {
                        m_layerPriorityDict.Add(layer, priority);
                    }

                    m_raycastLayerMask |= 1 << layer;
                }
            }
        }

        public override void GetValidTargets(List<IXRInteractable> targets)
        {
            bool isOverPriorityUI = TryGetCurrentUIRaycastResult(out RaycastResult raycastResult) && raycastResult.gameObject.layer == LayerMask.NameToLayer("UI");

            // The mask is set to UI only on the call where the ray first reaches UI. The flag then
            // records that state, so later calls do not set the mask again.
            if (!m_isOverPriorityUI && isOverPriorityUI)
            {
                raycastMask = 1 << LayerMask.NameToLayer("UI"); // UI Monitoring
                m_isOverPriorityUI = true;
            }
            else if (m_isOverPriorityUI && !isOverPriorityUI)
            {
                m_isOverPriorityUI = false;
            }

            if (!isOverPriorityUI)
            {
                // Clears every configured layer bit and then sets the layer chosen by
                // GetHighestPriorityLayer. Bits outside the configured set are left unchanged.
                raycastMask &= ~m_raycastLayerMask;  // Reset
                raycastMask |= 1 << GetHighestPriorityLayer();
            }

            base.GetValidTargets(targets);
        }

        /// <summary>
        /// Casts against all configured layers and returns the layer of the hit with the lowest
        /// priority index. For example, hits on layers 0 and 23 sort layer 23 first. With no hit,
        /// FirstOrDefault gives a default hit with no collider, so layer 0 is returned.
        /// </summary>
        private int GetHighestPriorityLayer()
        {
            int highestPriorityLayer = 0;

            var raycastHitsSorted = Physics.RaycastAll(GetRaycastOrigin(), GetDirection(), maxRaycastDistance, m_raycastLayerMask)
                                        .Where(hit => m_layerPriorityDict.ContainsKey(hit.collider.gameObject.layer))
                                        .OrderBy(hit => m_layerPriorityDict[hit.collider.gameObject.layer]);

            RaycastHit highestPriorityRaycastHit = raycastHitsSorted.FirstOrDefault();

            if (highestPriorityRaycastHit.collider != null)
            {
                highestPriorityLayer = highestPriorityRaycastHit.collider.gameObject.layer;
            }

            return highestPriorityLayer;
        }

        #region ILanraTixInteractor

        public bool TryGetRaycastHit(out RaycastHit raycastHit)
        {
            return TryGetCurrent3DRaycastHit(out raycastHit);
        }

        public Vector3 GetRaycastOrigin() => rayOriginTransform.position;

        public bool TryGetPointerPositionOnObject(out Vector3 pointerPosition)
        {
            if (TryGetRaycastHit(out RaycastHit raycastHit))
            {
                pointerPosition = raycastHit.point;
                return true;
            }

            // On a miss the out value is still the ray end point, so callers get a usable position
            // even though the method returns false.
            pointerPosition = rayEndPoint;
            return false;
        }

        public bool TryGetPointerPositionAndNormalOnObject(out Vector3 pointerPosition, out Vector3 pointerNormal)
        {
            if (TryGetRaycastHit(out RaycastHit raycastHit))
            {
                pointerPosition = raycastHit.point;
                pointerNormal = raycastHit.normal;
                return true;
            }

            // Unlike TryGetPointerPositionOnObject, this method also counts UI hits as a surface.
            if (TryGetCurrentUIRaycastResult(out RaycastResult raycastResult))
            {
                pointerPosition = raycastResult.worldPosition;
                pointerNormal = raycastResult.worldNormal;
                return true;
            }

            pointerPosition = rayEndPoint;
            pointerNormal = Vector3.zero;
            return false;
        }

        public Vector3 GetDirection()
        {
            GetLineOriginAndDirection(out Vector3 origin, out Vector3 direction);
            return direction;
        }

        public bool TryGetTargetGameObject(out GameObject targetGameObject)
        {
            if (TryGetRaycastHit(out RaycastHit raycastHit) && raycastHit.collider != null)
            {
                targetGameObject = raycastHit.collider.gameObject;
                return targetGameObject != null;
            }

            targetGameObject = null;
            return false;
        }

        #endregion
    }
}
