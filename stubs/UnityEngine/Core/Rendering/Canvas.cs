// Stand-in for UnityEngine.Canvas (Unity engine): draws nothing; holds its render settings. A screen-space root canvas'
// RectTransform has the screen's size; an overlay one is centred on the screen.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int targetDisplay { get; set; }

        // A screen-space overlay root canvas sits at the screen's centre, so world units are screen pixels.
        private void OnEnable() { if (renderMode == RenderMode.ScreenSpaceOverlay && transform.parent == null) transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f); }
    }
}
