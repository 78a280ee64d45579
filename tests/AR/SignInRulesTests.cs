/*
 * Tests two sign-in rules. With the device-code login flow, a login started against an unreachable
 * server never calls its callback, while the sign-in button still signs the test user in and fills
 * the code text. When a server is added on the register screen, https is prefixed to its URL. An
 * unreachable server is refused and the screen stays open, while the test server is stored under
 * its alias and the app returns to sign-in, whose dropdown then offers it. Private fields of the
 * screens are read by reflection through Field.
 */
using System.Reflection;
using Assets.Talneto.LanraTixHead.Systems.SignIn.Scripts;
using Talneto.LanraTix.Apps.GeologyApp.AR.Scripts;
using Talneto.LanraTix.Apps.GeologyApp.AR.UI;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTixPlatform.Platform.Core.Cloud.Infrastructure;
using Talneto.LanraTixPlatform.Platform.Unity.SignIn;
using Talneto.LanraTixPlatform.Systems.ServerSelection;
using TMPro;
using Xunit;
using static Tests.AR.ARApp;

namespace Tests.AR
{
    public class SignInRulesTests
    {
        /// <summary>
        /// Reads a private instance field by name; a wrong name makes GetField return null so the
        /// call throws, and a wrong T throws on the cast.
        /// </summary>
        static T Field<T>(object target, string name) => (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        [Fact]
        public void DeviceCodeSignInShowsTheCodeMessageAndAnUnreachableServerStopsQuietly()
        {
            using var app = new ARApp();
            app.Cloud.LoginFlow = "DeviceCode";
            Until(() => Shown("SignIn") && Find<ServerSelectionDropdown>().SelectedServer != null, "the sign-in screen with its servers");
            var deviceCode = Find<DeviceCodeFlowScreenControllerAR>();
            var loggedIn = false;
            // Port 1 on the loopback address is used as the unreachable server, and the callback
            // flag must stay false afterwards.
            deviceCode.TryStartLogin(new LanraTixServer { Name = "Nowhere", Url = "http://127.0.0.1:1" }, () => loggedIn = true);
            Find<UISignIn>().btnSignIn.GetActive().onClick.Invoke();
            Until(() => Shown("ProjectTypeSelection"), "signed in with the device code");
            Assert.False(loggedIn);
            Assert.Equal(User, ServiceContainer.Instance.GetService<ILanraTixCloudService>().Account.Current.Email);
            // The private m_codeText field must hold some text once the device-code sign-in has
            // run.
            Assert.False(string.IsNullOrEmpty(Field<TMP_Text>(deviceCode, "m_codeText").text));
        }

        [Fact]
        public void AddingAServerPrefixesHttpsKeepsOnlyReachableServersAndReturnsToSignIn()
        {
            using var app = new ARApp();
            Until(() => Shown("SignIn") && !ServiceContainer.Instance.GetService<IGeologyMenuNavigation>().IsMenuSceneChanging, "the sign-in screen");
            Find<UISignIn>().btnAddServer.GetActive().onClick.Invoke();
            Until(() => Shown("AddServer"), "the add-server screen");
            var register = Find<UIRegisterServer>();
            var alias = Field<MultiLayoutInputField>(register, "inputAlias");
            var url = Field<MultiLayoutInputField>(register, "inputURL");
            var confirm = Field<MultilayoutButton>(register, "btnConfirm").GetActive();
            var message = Field<MultilayoutTextMeshPro>(register, "m_serverConnectionText").GetActive();
            var servers = ServiceContainer.Instance.GetService<IUserDefinedLoginServerCollection>();

            alias.GetActive().text = "Office";
            // The URL is typed without a scheme.
            url.GetActive().text = "127.0.0.1:1";
            confirm.onClick.Invoke();
            Until(() => message.text != "", "the connection result");
            Assert.Equal("https://127.0.0.1:1", url.Text);
            Assert.NotEqual(ConnectResult.Success.ToString(), message.text);
            // A failed connection stores nothing under the alias.
            Assert.Null(servers.GetServer("Office"));
            Assert.True(Shown("AddServer"));

            // The same alias is kept, so this confirm registers the test server's URL as Office.
            url.GetActive().text = app.Url;
            confirm.onClick.Invoke();
            Until(() => Shown("SignIn"), "back to sign-in");
            Assert.Equal(ConnectResult.Success.ToString(), message.text);
            Assert.Equal(app.Url.TrimEnd('/'), servers.GetServer("Office").Url.TrimEnd('/'));
            // The new server's appearance in the dropdown is waited for rather than asserted at
            // once.
            Until(() => Field<TMP_Dropdown>(Find<ServerSelectionDropdown>(), "m_dropdown").options.Exists(o => o.text == "Office"), "the sign-in list offers the added server");
        }
    }
}
