// Stand-in for Unity.XR.CoreUtils.XROrigin (XR Core Utilities): the rig's origin and its camera.
using UnityEngine;

namespace Unity.XR.CoreUtils
{
    public class XROrigin : MonoBehaviour
    {
        public Camera Camera { get; set; }
        public GameObject Origin { get; set; }
    }
}
