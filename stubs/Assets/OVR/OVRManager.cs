// Stand-in for OVRManager (Meta XR Core SDK): there is no headset, so it is never initialized and never mounts.
using System;
using UnityEngine;

public class OVRManager : MonoBehaviour
{
    public enum TrackingOrigin { EyeLevel, FloorLevel, Stage }

    public static OVRManager instance { get; private set; }
    public static bool OVRManagerinitialized => false;
    public static event Action HMDMounted;
    public static event Action HMDUnmounted;

    public bool AllowRecenter { get; set; } = true;
    public TrackingOrigin trackingOriginType { get; set; } = TrackingOrigin.EyeLevel;

    private void Awake() => instance = this;
}
