// Stand-in for Unity.Mathematics.bool3 (Unity Mathematics): the component-wise result of a comparison.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct bool3
    {
        public bool x, y, z;
        public bool3(bool x, bool y, bool z) { this.x = x; this.y = y; this.z = z; }
        public override string ToString() => $"bool3({x}, {y}, {z})";
    }
}
