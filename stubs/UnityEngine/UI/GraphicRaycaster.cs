// Stand-in for UnityEngine.UI.GraphicRaycaster (Unity UI): a canvas raycaster; with no renderer it reports no hits.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : BaseRaycaster
    {
        public bool ignoreReversedGraphics { get; set; } = true;
        public LayerMask blockingMask { get; set; }
        public override Camera eventCamera => GetComponent<Canvas>()?.worldCamera;
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }
}
