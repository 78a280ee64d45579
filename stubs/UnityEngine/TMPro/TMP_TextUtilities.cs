// Stand-in for TMPro.TMP_TextUtilities (TextMeshPro): hit tests on text; with no glyph layout nothing is hit.
using UnityEngine;

namespace TMPro
{
    public static class TMP_TextUtilities
    {
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) => -1;
    }
}
