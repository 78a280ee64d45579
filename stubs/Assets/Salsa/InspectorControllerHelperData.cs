// Stand-in for CrazyMinnow.SALSA.InspectorControllerHelperData (SALSA LipSync): the blend shape a viseme drives.
using UnityEngine;

namespace CrazyMinnow.SALSA
{
    public class InspectorControllerHelperData
    {
        public SkinnedMeshRenderer smr;
        public int blendIndex;
        public float minShape;
        public float maxShape = 1f;
    }
}
