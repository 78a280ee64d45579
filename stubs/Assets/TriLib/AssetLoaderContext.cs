// Stand-in for TriLibCore.AssetLoaderContext (TriLib 2): the state of one model load.
using System.Collections.Generic;
using UnityEngine;

namespace TriLibCore
{
    public class AssetLoaderContext
    {
        public string Filename;
        public GameObject WrapperGameObject;
        public GameObject RootGameObject;
        public AssetLoaderOptions Options;
        public List<Texture> UsedTextures = new List<Texture>();
    }
}
