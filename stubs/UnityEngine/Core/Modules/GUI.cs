// Stand-in for UnityEngine.GUI (Unity engine's IMGUI): draws nothing.
namespace UnityEngine
{
    public static class GUI
    {
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static Color color { get; set; } = Color.white;
        public static string TextArea(Rect position, string text) => text;
        public static void Label(Rect position, string text) { }
        /// <summary>
        /// Never reports a click, unlike Unity's GUI.Button.
        /// </summary>
        public static bool Button(Rect position, string text) => false;
    }
}
