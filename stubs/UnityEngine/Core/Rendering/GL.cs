// Stand-in for UnityEngine.GL (Unity engine): immediate-mode drawing, which draws nothing.
namespace UnityEngine
{
    public static class GL
    {
        public static bool wireframe { get; set; }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void Flush() { }
    }
}
