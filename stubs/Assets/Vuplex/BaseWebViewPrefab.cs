// Stand-in for Vuplex.WebView.BaseWebViewPrefab (Vuplex 3D WebView): the component holding a web view (a StandaloneWebView),
// created on Start or when first awaited.
using System.Threading.Tasks;
using UnityEngine;

namespace Vuplex.WebView
{
    public class BaseWebViewPrefab : MonoBehaviour
    {
        public IWebView WebView { get; private set; }
        public bool KeyboardEnabled { get; set; }

        public Task WaitUntilInitialized()
        {
            WebView ??= new StandaloneWebView();
            return Task.CompletedTask;
        }

        public void Destroy()
        {
            WebView?.StopLoad();
            Object.Destroy(gameObject);
        }

        private void Start() => WaitUntilInitialized();
    }
}
