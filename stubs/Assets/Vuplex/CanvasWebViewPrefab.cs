// Stand-in for Vuplex.WebView.CanvasWebViewPrefab (Vuplex 3D WebView): a web view on a UI canvas.
using UnityEngine;

namespace Vuplex.WebView
{
    public class CanvasWebViewPrefab : BaseWebViewPrefab
    {
        public static CanvasWebViewPrefab Instantiate()
            => new GameObject("CanvasWebViewPrefab", typeof(RectTransform)).AddComponent<CanvasWebViewPrefab>();
    }
}
