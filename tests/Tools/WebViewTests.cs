using System.Collections.Generic;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixAR.Systems.WebView;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts.ScreenMainMenu;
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
        static Button Button(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.AddComponent<Button>();
        }

        static void WaitFor(System.Func<bool> done)
        {
            for (var i = 0; i < 300 && !done(); i++) { EngineLoop.RunFrame(); System.Threading.Thread.Sleep(5); }
        }

        [Fact]
        public void TheBrowserOpensOnItsPageAndGoesToATypedAddressAndBack()
        {
            using var scene = new ToolScene();
            var home = scene.Url + "/api/v2/isAlive";
            var other = scene.Url + "/api/v2/config";
            GameObject panel = null;
            TMP_InputField urlBar = null;
            Button back = null, enter = null;
            scene.Make("WebView", go =>
            {
                panel = new GameObject("Panel");
                panel.transform.SetParent(go.transform);
                var view = panel.AddComponent<CanvasWebViewPrefab>();
                var web = go.AddComponent<WebViewObject>();
                Set(web, "m_webView", view);
                Set(web, "m_parentGameObject", panel);
                Set(web, "m_loadingIcon", new GameObject("Loading"));
                Set(web, "m_backButton", back = Button(go, "Back"));
                Set(web, "m_forwardButton", Button(go, "Forward"));
                Set(web, "m_refreshButton", Button(go, "Refresh"));
                Set(web, "m_closeButton", Button(go, "Close"));
                Set(web, "m_urlEnterButton", enter = Button(go, "Enter"));
                Set(web, "m_urlBar", urlBar = go.AddComponent<TMP_InputField>());
            });
            var open = scene.Make("WebViewButton", go =>
            {
                go.AddComponent<Button>();
                var menuButton = go.AddComponent<ScreenMainMenuButton>();
                Set(menuButton, "m_buttonCollection", go.AddComponent<ScreenMainMenuButtonCollection>());
                var button = go.AddComponent<WebViewButton>();
                Set(button, "m_mainMenuButton", menuButton);
                Set(button, "m_applicableApplicationTypes", new List<ApplicationType> { ApplicationType.PCVR });
                Set(button, "m_uiAuraButton", go.AddComponent<ToggleButtonHelper>());
                Set(button, "m_defaultURL", home);
            }).GetComponent<Button>();

            open.onClick.Invoke();
            Assert.True(panel.activeSelf);
            Assert.Equal(home, urlBar.text);

            urlBar.text = other;
            enter.onClick.Invoke();
            var webView = panel.GetComponent<CanvasWebViewPrefab>().WebView;
            WaitFor(() => webView.Url == other);
            Assert.Equal(other, urlBar.text);
            back.onClick.Invoke();
            WaitFor(() => webView.Url == home);
            Assert.Equal(home, urlBar.text);

            open.onClick.Invoke();
            Assert.False(panel.activeSelf);
        }
    }
}
