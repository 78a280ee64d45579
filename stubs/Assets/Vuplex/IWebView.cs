// Stand-in for Vuplex.WebView.IWebView (Vuplex 3D WebView): a web view's navigation API.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Vuplex.WebView
{
    public interface IWebView
    {
        event EventHandler<UrlChangedEventArgs> UrlChanged;
        event EventHandler<FocusedInputFieldChangedEventArgs> FocusedInputFieldChanged;
        string Url { get; }
        Vector2Int Size { get; }
        List<string> PageLoadScripts { get; }
        void LoadUrl(string url);
        void StopLoad();
        void Reload();
        Task<bool> CanGoBack();
        Task<bool> CanGoForward();
        void GoBack();
        void GoForward();
        void SendKey(string key);
        Task<string> ExecuteJavaScript(string javaScript);
    }
}
