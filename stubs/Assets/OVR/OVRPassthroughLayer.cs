// Stand-in for OVRPassthroughLayer (Meta XR Core SDK): the camera passthrough; there is no camera to show.
using UnityEngine;

public class OVRPassthroughLayer : MonoBehaviour
{
}
