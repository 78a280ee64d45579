// Stand-in for UnityEngine.XR.Management.XRLoader (XR Plug-in Management): a loader of an XR runtime.
namespace UnityEngine.XR.Management
{
    public abstract class XRLoader : ScriptableObject
    {
        public virtual bool Initialize() => false;
        public virtual bool Start() => false;
        public virtual bool Stop() => false;
        public virtual bool Deinitialize() => false;
    }
}
