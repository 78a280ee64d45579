// Stand-in for Vuplex.WebView.StandaloneWebView (Vuplex 3D WebView): a web view with no browser engine. It requests pages with
// HttpClient and follows redirects itself, raising UrlChanged for each address reached (a redirect to a non-HTTP scheme, such
// as an app's sign-in callback, ends there); nothing is drawn and no script runs.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Vuplex.WebView
{
    public class StandaloneWebView : IWebView
    {
        private readonly List<string> m_history = new List<string>();
        private int m_index = -1;
        private CancellationTokenSource m_load;

        public event EventHandler<UrlChangedEventArgs> UrlChanged;
        public event EventHandler<FocusedInputFieldChangedEventArgs> FocusedInputFieldChanged;

        public string Url { get; private set; }
        /// <summary>
        /// Size is fixed at 1280×720 here; Vuplex reports the view's actual size in pixels.
        /// </summary>
        public Vector2Int Size { get; } = new Vector2Int(1280, 720);
        public List<string> PageLoadScripts { get; } = new List<string>();

        /// <summary>
        /// Completes at once without stopping anything, whereas Vuplex ends its Chromium browser
        /// process.
        /// </summary>
        public static Task TerminateBrowserProcess() => Task.CompletedTask;

        public void LoadUrl(string url)
        {
            if (m_index < m_history.Count - 1) m_history.RemoveRange(m_index + 1, m_history.Count - m_index - 1);
            m_history.Add(url);
            m_index = m_history.Count - 1;
            _ = Navigate(url);
        }

        public void StopLoad() => m_load?.Cancel();
        public void Reload() { if (Url != null) _ = Navigate(Url); }
        public Task<bool> CanGoBack() => Task.FromResult(m_index > 0);
        public Task<bool> CanGoForward() => Task.FromResult(m_index < m_history.Count - 1);

        public void GoBack()
        {
            if (m_index > 0) _ = Navigate(m_history[--m_index]);
        }

        public void GoForward()
        {
            if (m_index < m_history.Count - 1) _ = Navigate(m_history[++m_index]);
        }

        /// <summary>
        /// Keys are dropped here; Vuplex sends them to the page's focused element.
        /// </summary>
        public void SendKey(string key) { }
        public Task<string> ExecuteJavaScript(string javaScript) => Task.FromResult<string>(null);

        private async Task Navigate(string url)
        {
            m_load?.Cancel();
            var cts = m_load = new CancellationTokenSource();
            var handler = new HttpClientHandler { AllowAutoRedirect = false, UseCookies = true };
            if (Web.IgnoreCertificateErrors) handler.ServerCertificateCustomValidationCallback = (_, _, _, _) => true;
            using var client = new HttpClient(handler);
            try
            {
                for (var hop = 0; hop < 20 && !cts.IsCancellationRequested; hop++)
                {
                    SetUrl(url);
                    var uri = new Uri(url);
                    if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return;
                    using var response = await client.GetAsync(uri, cts.Token);
                    if ((int)response.StatusCode < 300 || (int)response.StatusCode >= 400 || response.Headers.Location == null) return;
                    var location = response.Headers.Location;
                    url = location.IsAbsoluteUri ? location.OriginalString : new Uri(uri, location).ToString();
                }
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
                Debug.LogWarning($"WebView: loading {url} failed: {e.Message}");
            }
        }

        private void SetUrl(string url)
        {
            if (url == Url) return;
            Url = url;
            UrlChanged?.Invoke(this, new UrlChangedEventArgs(url));
        }
    }
}
