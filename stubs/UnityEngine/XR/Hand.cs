// Stand-in for UnityEngine.XR.Hand (Unity XR): tracked hand data; never tracked here.
using System.Collections.Generic;

namespace UnityEngine.XR
{
    public struct Hand
    {
        public bool TryGetRootBone(out Bone boneOut) { boneOut = default; return false; }
        public bool TryGetFingerBones(HandFinger finger, List<Bone> bonesOut) { bonesOut?.Clear(); return false; }
    }
}
