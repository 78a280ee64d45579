// Stand-in for UnityEngine.EventSystems.PhysicsRaycaster (Unity UI): no physics scene, so no hits.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class PhysicsRaycaster : BaseRaycaster
    {
        public override Camera eventCamera => GetComponent<Camera>();
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }
}
