// Stand-in for TriLibCore.AssetLoader (TriLib 2): loads glTF 2.0 models (.gltf/.glb) by handing on to the SharpGLTF package;
// other formats are reported through the error callback. Callbacks run on the calling thread's context (the frame loop).
using System;
using System.IO;
using System.Threading;
using UnityEngine;

namespace TriLibCore
{
    public static class AssetLoader
    {
        public static AssetLoaderOptions CreateDefaultLoaderOptions() => new AssetLoaderOptions();

        public static AssetLoaderContext LoadModelFromFile(string path, Action<AssetLoaderContext> onLoad, Action<AssetLoaderContext> onMaterialsLoad,
            Action<AssetLoaderContext, float> onProgress, Action<IContextualizedError> onError, GameObject wrapperGameObject, AssetLoaderOptions assetLoaderOptions)
        {
            var context = new AssetLoaderContext { Filename = path, WrapperGameObject = wrapperGameObject, Options = assetLoaderOptions };
            Run(() => Load(context, path, onLoad, onMaterialsLoad, onProgress), onError);
            return context;
        }

        internal static void Run(Action load, Action<IContextualizedError> onError)
        {
            void Body()
            {
                try { load(); }
                catch (Exception e) { onError?.Invoke(new ContextualizedError(e)); }
            }
            var sync = SynchronizationContext.Current;
            if (sync != null) sync.Post(_ => Body(), null);
            else Body();
        }

        internal static void Load(AssetLoaderContext context, string modelPath, Action<AssetLoaderContext> onLoad,
            Action<AssetLoaderContext> onMaterialsLoad, Action<AssetLoaderContext, float> onProgress)
        {
            var extension = Path.GetExtension(modelPath);
            if (!string.Equals(extension, ".glb", StringComparison.OrdinalIgnoreCase) && !string.Equals(extension, ".gltf", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException($"TriLib stand-in: '{extension}' models are not supported; only glTF 2.0 (.gltf/.glb) is loaded.");
            // Only GenerateColliders is read from the options here; TriLib also applies its other
            // loader options, such as scale, animation and material settings.
            context.RootGameObject = GltfModelBuilder.Build(modelPath, context.Options?.GenerateColliders == true);
            if (context.WrapperGameObject != null) context.RootGameObject.transform.SetParent(context.WrapperGameObject.transform, false);
            context.RootGameObject.AddComponent<AssetUnloader>();
            onProgress?.Invoke(context, 1f);
            onLoad?.Invoke(context);
            // onMaterialsLoad fires straight after onLoad with no textures read; TriLib calls it
            // only once materials and textures have finished loading.
            onMaterialsLoad?.Invoke(context);
        }
    }
}
