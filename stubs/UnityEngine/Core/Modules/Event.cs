// Stand-in for UnityEngine.Event (Unity engine's IMGUI event): the engine stand-in runs no OnGUI, so the current event is a Layout one.
namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Ignore = 11, Used = 12 }

    public sealed class Event
    {
        public static Event current { get; set; } = new Event();
        public EventType type { get; set; } = EventType.Layout;
        public int button { get; set; }
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public bool isMouse => type <= EventType.MouseDrag && type != EventType.KeyDown;
        public void Use() => type = EventType.Used;
    }
}
