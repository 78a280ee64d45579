// Stand-in for UnityEngine.Cursor (Unity engine): holds the cursor's settings.
namespace UnityEngine
{
    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }
}
