// Stand-in for UnityEngine.XR.Hand (Unity XR): tracked hand data; never tracked here.
using System.Collections.Generic;

namespace UnityEngine.XR
{
    public struct Hand
    {
    }
}
