/*
 * Drives a first-run launch through the whole menu flow. The intro gives way to the startup
 * scene's terms. Accepting the terms stores a preference and shows the welcome, and skipping the
 * welcome shows sign-in. Signing in to the listed test server reaches the project type choice. The
 * profile is then opened through the navigation service, and its sign-out button returns to
 * sign-in with no current account. Each step waits for its screen to be shown before it clicks.
 */
using Talneto.LanraTix.Apps.GeologyApp.AR.Scripts;
using Talneto.LanraTix.Apps.GeologyApp.AR.UI;
using Talneto.LanraTixPlatform.Platform.Unity.SignIn;
using Talneto.LanraTix.HEAD.Systems.FirstTimeUser;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.MRTK.UIControl.SignIn;
using Talneto.LanraTixPlatform.Platform.Core.Cloud.Infrastructure;
using Talneto.LanraTix.Platform.Unity.Settings;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.AR.ARApp;
using Scenes = Player.Scenes;

namespace Tests.AR
{
    public class MenuFlowTests
    {
        [Fact]
        public void IntroTermsWelcomeBrowserSignInThenProfileSignsOut()
        {
            // The first-run app starts from the intro and the terms, while the other tests'
            // default app goes straight to sign-in.
            using var app = new ARApp(firstRun: true);
            Until(() => SceneManager.GetSceneByName(Scenes.ARStartup).isLoaded && Shown("TermsOfService"), "terms shown after the intro");
            // By the time the terms are shown, the intro scene is unloaded and the base scene is
            // still loaded.
            Assert.False(SceneManager.GetSceneByName(Scenes.ARIntro).isLoaded);
            Assert.True(SceneManager.GetSceneByName(Scenes.ARBase).isLoaded);

            Find<TermsPanelController>().ContinueButton.onClick.Invoke();
            Until(() => Shown("Welcome"), "welcome after the terms");
            Assert.True(PlayerPrefs.HasKey("TermsAccepted"));
            Find<WelcomePanelController>().SkipButton.onClick.Invoke();
            Until(() => Shown("SignIn"), "sign-in after the welcome");

            // The navigation service is fetched here so the profile can later be opened directly
            // rather than through a screen button.
            var navigation = ServiceContainer.Instance.GetService<IGeologyMenuNavigation>();
            // The sign-in screen's button signs in to the server chosen in its list (the web view follows the cloud's sign-in
            // to its bzapp:// redirect), then the project type choice is shown.
            Until(() => Find<ServerSelectionDropdown>().SelectedServer != null, "the sign-in screen's servers");
            // The dropdown's default choice must be the test app's own server; trailing slashes
            // are trimmed on both sides because either URL may carry one.
            Assert.Equal(app.Url.TrimEnd('/'), Find<ServerSelectionDropdown>().SelectedServer.Url.TrimEnd('/'));
            Find<UISignIn>().btnSignIn.GetActive().onClick.Invoke();
            Until(() => Shown("ProjectTypeSelection"), "the project type choice");
            Assert.Equal(User, ServiceContainer.Instance.GetService<ILanraTixCloudService>().Account.Current.Email);

            // The profile: the account's own sign-out button; the licence is refused by the cloud, so the details stay unfilled.
            navigation.OnClickShowProfile();
            var profile = Find<UIProfilePanel>();
            Until(() => profile.gameObject.activeSelf, "the profile is shown");
            // One more frame runs before the sign-out button's label is compared with the
            // display-name setting.
            EngineLoop.RunFrame();
            Assert.Equal(ServiceContainer.Instance.GetService<IDisplayStringSettings>().DisplayNames.SignOut, profile.BtnSignOut.GetActive().GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
            profile.BtnSignOut.GetActive().onClick.Invoke();
            Until(() => Shown("SignIn"), "signed out back to sign-in");
            Until(() => !profile.gameObject.activeSelf, "profile closed");
            // Signing out leaves the cloud service with no current account.
            Assert.Null(ServiceContainer.Instance.GetService<ILanraTixCloudService>().Account.Current);
        }
    }
}
