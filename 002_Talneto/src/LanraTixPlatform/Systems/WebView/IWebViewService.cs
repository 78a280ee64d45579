using System;

namespace Talneto.LanraTixPlatform.Systems.WebView
{
    /// <summary>
    /// Opens and closes the web view panel and passes URL changes between the panel and its users.
    /// </summary>
    public interface IWebViewService
    {
        event Action<string> OnChangeURL;
        event Action<bool, bool, bool> OnToggleWebView;
        event Action<string> OnURLChanged;

        void ChangeURL(string url);

        void EnableWebView(string newURL = "", bool clearOnClose = false, Action onWebViewClosingCallback = null,
            Action onWebViewClosingViaButtonCallback = null, bool openInSafeMode = false, bool openScreenWebView = false);

        void DisableWebviewViaButton(bool resetWebView = false, bool closeScreenWebView = false);

        void DisableWebView(bool resetWebView = false, bool closeScreenWebView = false);

        void NotifyURLChanged(string url);
    }
}
