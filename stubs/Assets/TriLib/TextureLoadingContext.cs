// Stand-in for TriLibCore.TextureLoadingContext (TriLib 2): the state of one texture load.
using UnityEngine;

namespace TriLibCore
{
    public class TextureLoadingContext
    {
        public AssetLoaderContext Context;
        public Texture2D LoadedTexture;
    }
}
