// Stand-in for UnityEngine.XR.Interaction.Toolkit.XRRayInteractor (XR Interaction Toolkit): a ray from the
// interactor's origin, cast against the scene's colliders; with no UI raycaster it reports no UI hits.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public class XRRayInteractor : XRBaseInteractor
    {
        [SerializeField] private Transform m_RayOriginTransform;

        public LayerMask raycastMask { get; set; } = -1;
        public QueryTriggerInteraction raycastTriggerInteraction { get; set; } = QueryTriggerInteraction.Ignore;
        public float maxRaycastDistance { get; set; } = 30f;
        public Transform rayOriginTransform { get => m_RayOriginTransform != null ? m_RayOriginTransform : transform; set => m_RayOriginTransform = value; }
        public Vector3 rayEndPoint => rayOriginTransform.position + rayOriginTransform.forward * maxRaycastDistance;

        public void GetLineOriginAndDirection(out Vector3 origin, out Vector3 direction)
        {
            origin = rayOriginTransform.position;
            direction = rayOriginTransform.forward;
        }

        /// <summary>
        /// Casts anew on each call and passes no trigger setting, so raycastTriggerInteraction is
        /// ignored; the toolkit returns the hit cached from its last update.
        /// </summary>
        public bool TryGetCurrent3DRaycastHit(out RaycastHit raycastHit) => Physics.Raycast(rayOriginTransform.position, rayOriginTransform.forward, out raycastHit, maxRaycastDistance, raycastMask);
        public bool TryGetCurrentUIRaycastResult(out RaycastResult raycastResult) { raycastResult = default; return false; }

        public bool IsOverUIGameObject() => false;
        public override void GetValidTargets(List<IXRInteractable> targets) => targets.Clear();
    }
}
