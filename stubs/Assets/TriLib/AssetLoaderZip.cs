// Stand-in for TriLibCore.AssetLoaderZip (TriLib 2): unpacks the archive to a temporary folder (removed afterwards) and loads the first glTF model
// in it (see AssetLoader).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;

namespace TriLibCore
{
    public static class AssetLoaderZip
    {
        public static AssetLoaderContext LoadModelFromZipFile(string path, Action<AssetLoaderContext> onLoad, Action<AssetLoaderContext> onMaterialsLoad,
            Action<AssetLoaderContext, float> onProgress, Action<IContextualizedError> onError, GameObject wrapperGameObject, AssetLoaderOptions assetLoaderOptions)
        {
            var context = new AssetLoaderContext { Filename = path, WrapperGameObject = wrapperGameObject, Options = assetLoaderOptions };
            AssetLoader.Run(() =>
            {
                var folder = Path.Combine(Path.GetTempPath(), "trilib-" + Guid.NewGuid().ToString("N"));
                try
                {
                    ZipFile.ExtractToDirectory(path, folder);
                    var files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
                    // A file of any type is taken when no .glb or .gltf is present, and Load then
                    // rejects it by extension; TriLib looks only for a file in a model format it
                    // supports.
                    var model = files.FirstOrDefault(f => f.EndsWith(".glb", StringComparison.OrdinalIgnoreCase))
                        ?? files.FirstOrDefault(f => f.EndsWith(".gltf", StringComparison.OrdinalIgnoreCase))
                        ?? files.FirstOrDefault()
                        ?? throw new FileNotFoundException("No model found in the zip file.", path);
                    AssetLoader.Load(context, model, onLoad, onMaterialsLoad, onProgress);
                }
                finally
                {
                    if (Directory.Exists(folder)) Directory.Delete(folder, true);
                }
            }, onError);
            return context;
        }
    }
}
