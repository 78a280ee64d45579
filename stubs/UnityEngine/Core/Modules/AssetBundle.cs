// Stand-in for UnityEngine.AssetBundle (Unity engine): there are no asset bundles, so none loads.
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path) { Debug.LogWarning($"AssetBundle.LoadFromFile: no asset bundles in the engine stand-in ({path})"); return null; }
        public Object LoadAsset(string name) => null;
        public T LoadAsset<T>(string name) where T : Object => null;
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
