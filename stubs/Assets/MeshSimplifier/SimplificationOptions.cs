// Stand-in for UnityMeshSimplifier.SimplificationOptions (UnityMeshSimplifier): the simplifier's options.
using System;

namespace UnityMeshSimplifier
{
    [Serializable]
    public struct SimplificationOptions
    {
        public static readonly SimplificationOptions Default = new SimplificationOptions();
        public bool PreserveBorderEdges;
    }
}
