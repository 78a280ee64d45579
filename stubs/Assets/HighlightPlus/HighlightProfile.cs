// Stand-in for HighlightPlus.HighlightProfile (Highlight Plus): a stored set of effect settings.
using UnityEngine;

namespace HighlightPlus
{
    public class HighlightProfile : ScriptableObject
    {
        public TargetOptions effectGroup = TargetOptions.Children;
        public float outlineWidth = 0.45f;
        public float glowWidth = 0.4f;
    }
}
