// Stand-in for UnityEngine.XR.XRSettings (Unity XR): XR is off and no device is loaded.
namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get => false; set { } }
        public static bool isDeviceActive => false;
        public static string loadedDeviceName => string.Empty;
        public static string[] supportedDevices => new string[0];
        public static int eyeTextureWidth => 0;
        public static int eyeTextureHeight => 0;
        public static float renderViewportScale { get; set; } = 1f;
        public static float eyeTextureResolutionScale { get; set; } = 1f;
    }
}
