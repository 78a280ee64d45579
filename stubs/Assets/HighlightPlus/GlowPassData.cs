// Stand-in for HighlightPlus.GlowPassData (Highlight Plus): one glow pass.
using System;
using UnityEngine;

namespace HighlightPlus
{
    [Serializable]
    public struct GlowPassData
    {
        public Color color;
    }
}
