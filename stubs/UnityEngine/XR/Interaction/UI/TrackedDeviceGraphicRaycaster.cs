// Stand-in for UnityEngine.XR.Interaction.Toolkit.UI.TrackedDeviceGraphicRaycaster (XR Interaction Toolkit): a canvas
// raycaster for tracked devices; with no renderer it reports no hits.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.XR.Interaction.Toolkit.UI
{
    public class TrackedDeviceGraphicRaycaster : BaseRaycaster
    {
        public bool ignoreReversedGraphics { get; set; }
        public bool checkFor2DOcclusion { get; set; }
        public bool checkFor3DOcclusion { get; set; }
        public LayerMask blockingMask { get; set; } = -1;
        public QueryTriggerInteraction raycastTriggerInteraction { get; set; } = QueryTriggerInteraction.Ignore;
        public override Camera eventCamera => GetComponent<Canvas>()?.worldCamera;
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }
}
