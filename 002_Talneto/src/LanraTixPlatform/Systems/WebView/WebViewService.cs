using System;

namespace Talneto.LanraTixPlatform.Systems.WebView
{
    /// <summary>
    /// The concrete implementation for the IWebViewService to enabled or disable the webview panel,
    /// the panel is an interface that the user can navigate through the online websites
    /// and reflect the changes in your application.
    /// </summary>
    public class WebViewService : IWebViewService
    {
        // The event is invoked when the script needs to change the current url in the webview
        public event Action<string> OnChangeURL;
        
        // The event is invoked when the user toggle the webview to be enabled or disabled
        public event Action<bool, bool, bool> OnToggleWebView;
        
        // The event is invoked when the webview receives a new url from the web page
        public event Action<string> OnURLChanged;
        
        #region Private Data Members
        
        /// <summary>
        /// Set on each enable; when true, the page is blanked on any later disable.
        /// </summary>
        private bool m_clearWebViewOnClose;
        /// <summary>
        /// Cleared after each disable, so a callback runs at most once per enable.
        /// </summary>
        private Action m_webViewClosingAction;
        /// <summary>
        /// Invoked only by DisableWebviewViaButton, before the normal closing callback.
        /// </summary>
        private Action m_webViewClosingViaButtonAction;
        #endregion
        
        #region Public Methods

        /// <summary>
        /// The method is invoked to change the url in the webview
        /// </summary>
        /// <param name="url">The new website url which is provided</param>
        public void ChangeURL(string url)
        {
            OnChangeURL?.Invoke(url);
        }
        
        /// <summary>
        /// The method is invoked to enable the webview and navigate to a current url
        /// </summary>
        /// <param name="newURL">The new givven url which is in the webview</param>
        /// <param name="clearOnClose">
        /// Helper bool value to determine if when the webview is disabled
        /// that we have to navigate to a blank web page
        /// </param>
        /// <param name="onWebViewClosingCallback">The callback to be invokated when the webview gets disabled</param>
        /// <param name="onWebViewClosingViaButtonCallback">The button callback to be invokated when the webview gets disabled via button</param>
        /// <param name="openInSafeMode">Heler bool value to switch mode and not in the view mode</param>
        /// <param name="openScreenWebView">Heler bool value to know if the webview is screen overlay or is in a model</param>
        public void EnableWebView(string newURL = "", bool clearOnClose = false, Action onWebViewClosingCallback = null,
            Action onWebViewClosingViaButtonCallback = null, bool openInSafeMode = false, bool openScreenWebView = false)
        {
            // Each enable overwrites the previous callbacks, so an enable that is not closed first
            // loses the earlier callbacks without calling them.
            m_clearWebViewOnClose = clearOnClose;

            m_webViewClosingAction = onWebViewClosingCallback;

            m_webViewClosingViaButtonAction = onWebViewClosingViaButtonCallback;
            // A null or empty URL skips navigation and leaves the current page showing.
            if (!string.IsNullOrEmpty(newURL))
                OnChangeURL?.Invoke(newURL);
            
            // The URL change is sent before the toggle, so listeners already have the new address
            // when the panel opens.
            OnToggleWebView?.Invoke(true, openInSafeMode, openScreenWebView);
        }
        
        /// <summary>
        /// The method invokes the via button closing callback and then disables the webview
        /// </summary>
        public void DisableWebviewViaButton(bool resetWebView = false, bool closeScreenWebView = false)
        {
            // Runs before DisableWebView clears both callbacks.
            m_webViewClosingViaButtonAction?.Invoke();
            DisableWebView(resetWebView, closeScreenWebView);
        }

        /// <summary>
        /// The method is invokes the webview to disable
        /// </summary>
        /// <param name="resetWebView">Change the current url to blank</param>
        /// <param name="closeScreenWebView">Helper bool value to know if the screen overlay webview is closed</param>
        public void DisableWebView(bool resetWebView = false, bool closeScreenWebView = false)
        {
            // Change to a blank web page
            if (resetWebView || m_clearWebViewOnClose)
                OnChangeURL?.Invoke("about:blank");

            // Blanking happens before the callback, so the callback sees the cleared page.
            m_webViewClosingAction?.Invoke();
            m_webViewClosingAction = null;
            m_webViewClosingViaButtonAction = null;
            // Safe mode is always reported false on close.
            OnToggleWebView?.Invoke(false, false, closeScreenWebView);
        }
            
        /// <summary>
        /// Notify to the UI that the URL has changed
        /// </summary>
        /// <param name="url"></param>
        public void NotifyURLChanged(string url)
        {
            OnURLChanged?.Invoke(url);
        }
        
        #endregion
    }
}
