// Stand-in for UnityEngine.XR.Management.XRGeneralSettings (XR Plug-in Management): the settings with their manager.
namespace UnityEngine.XR.Management
{
    public class XRGeneralSettings : ScriptableObject
    {
        private static XRGeneralSettings s_Instance;
        public static XRGeneralSettings Instance => s_Instance ??= CreateInstance<XRGeneralSettings>();
        public XRManagerSettings Manager { get; set; } = CreateInstance<XRManagerSettings>();
    }
}
