// Stand-in for UnityEngine.XR.OpenXR.OpenXRRuntime (OpenXR Plugin): no runtime is loaded.
namespace UnityEngine.XR.OpenXR
{
    public static class OpenXRRuntime
    {
        public static string name => string.Empty;
        public static string version => string.Empty;
    }
}
