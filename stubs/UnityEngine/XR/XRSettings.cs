// Stand-in for UnityEngine.XR.XRSettings (Unity XR): XR is off and no device is loaded.
namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get => false; set { } }
        public static string[] supportedDevices => new string[0];
    }
}
