using System.Reflection;
using Assets.Talneto.LanraTixHead.Systems.SignIn.Scripts;
using Talneto.LanraTix.Apps.GeologyApp.AR.Scripts;
using Talneto.LanraTix.Apps.GeologyApp.AR.UI;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTixPlatform.Platform.Core.Cloud.Infrastructure;
using Talneto.LanraTixPlatform.Systems.ServerSelection;
using TMPro;
using Xunit;
using static Tests.AR.ARApp;

namespace Tests.AR
{
    public class SignInRulesTests
    {
        static T Field<T>(object target, string name) => (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        [Fact]
        public void DeviceCodeSignInShowsTheCodeMessageAndAnUnreachableServerStopsQuietly()
        {
            using var app = new ARApp();
            app.Cloud.LoginFlow = "DeviceCode";
            Until(() => Shown("SignIn"), "the sign-in screen");
            var deviceCode = Find<DeviceCodeFlowScreenControllerAR>();
            var loggedIn = 0;
            deviceCode.TryStartLogin(new LanraTixServer { Name = "Nowhere", Url = "http://127.0.0.1:1" }, () => loggedIn++);
            deviceCode.TryStartLogin(new LanraTixServer { Name = "Local", Url = app.Url }, () => loggedIn++);
            Until(() => loggedIn > 0, "signed in with the device code");
            Assert.Equal(1, loggedIn);
            Assert.Equal(User, ServiceContainer.Instance.GetService<ILanraTixCloudService>().Account.Current.Email);
            Assert.False(string.IsNullOrEmpty(Field<TMP_Text>(deviceCode, "m_codeText").text));
        }

        [Fact]
        public void AddingAServerPrefixesHttpsKeepsOnlyReachableServersAndReturnsToSignIn()
        {
            using var app = new ARApp();
            Until(() => Shown("SignIn"), "the sign-in screen");
            Navigate(MenuNavigationStateEnum.AddServer);
            var register = Find<UIRegisterServer>();
            var alias = Field<MultiLayoutInputField>(register, "inputAlias");
            var url = Field<MultiLayoutInputField>(register, "inputURL");
            var confirm = Field<MultilayoutButton>(register, "btnConfirm").GetActive();
            var message = Field<MultilayoutTextMeshPro>(register, "m_serverConnectionText").GetActive();
            var servers = ServiceContainer.Instance.GetService<IUserDefinedLoginServerCollection>();

            alias.GetActive().text = "Office";
            url.GetActive().text = "127.0.0.1:1";
            confirm.onClick.Invoke();
            Until(() => message.text != "", "the connection result");
            Assert.Equal("https://127.0.0.1:1", url.Text);
            Assert.NotEqual(ConnectResult.Success.ToString(), message.text);
            Assert.Null(servers.GetServer("Office"));
            Assert.True(Shown("AddServer"));

            url.GetActive().text = app.Url;
            confirm.onClick.Invoke();
            Until(() => Shown("SignIn"), "back to sign-in");
            Assert.Equal(ConnectResult.Success.ToString(), message.text);
            Assert.Equal(app.Url.TrimEnd('/'), servers.GetServer("Office").Url.TrimEnd('/'));
        }
    }
}
