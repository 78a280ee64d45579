/*
 * Walks the browser panel through one session. The hand-menu button's start page is set to the
 * test server's isAlive address, and its toggle opens the panel on that page. A typed address is
 * then entered and loaded, Back returns to the start page, and a second toggle closes the panel.
 */
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixAR.Systems.WebView;
using Talneto.LanraTixPlatform.Systems.WebView;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vuplex.WebView;
using Xunit;
using static global::Player.Scenes;

namespace Tests.Tools
{
    public class WebViewTests
    {
        /// <summary>
        /// Reads a private instance field of the owner's own type by reflection and casts it to T.
        /// </summary>
        static T Field<T>(object owner, string name) where T : class =>
            (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);

        [Fact]
        public void TheBrowserOpensOnItsPageAndGoesToATypedAddressAndBack()
        {
            using var scene = new ToolScene();
            var home = scene.Url + "/api/v2/isAlive";
            var other = scene.Url + "/api/v2/config";
            // The hand menu's browser button, its start page set to the cloud's, and the browser panel, as the player builds them.
            var button = ToolScene.Find<WebViewButton>();
            Set(button, "m_defaultURL", home);
            var open = button.GetComponentInChildren<ToggleButtonHelper>(true).GetComponent<Button>();
            var web = ToolScene.Find<WebViewObject>();
            var panel = Field<BaseWebViewPrefab>(web, "m_webView").gameObject;
            var urlBar = Field<TMP_InputField>(web, "m_urlBar");

            open.onClick.Invoke();
            Assert.True(panel.activeSelf);
            Assert.Equal(home, urlBar.text);

            urlBar.text = other;
            Field<Button>(web, "m_urlEnterButton").onClick.Invoke();
            var webView = panel.GetComponent<CanvasWebViewPrefab>().WebView;
            // Navigation is asynchronous, so the test polls the web view's Url before checking
            // that the bar shows it.
            Assert.True(ToolScene.Until(() => webView.Url == other));
            Assert.Equal(other, urlBar.text);
            Field<Button>(web, "m_backButton").onClick.Invoke();
            Assert.True(ToolScene.Until(() => webView.Url == home));
            Assert.Equal(home, urlBar.text);

            open.onClick.Invoke();
            // The same toggle that opened the panel now closes it.
            Assert.False(panel.activeSelf);
        }
    }
}
