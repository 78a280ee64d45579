using Talneto.LanraTix.Apps.GeologyApp.AR.UI;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTixPlatform.Platform.Unity.SignIn;
using Xunit;
using static Tests.AR.ARApp;

namespace Tests.AR
{
    public class SignInTests
    {
        // Job 1: the sign-in screen's button signs in to the server chosen in its list (the web view follows the cloud's
        // sign-in to its bzapp:// redirect), then the project type choice is shown.
        [Fact]
        public void TheSignInButtonSignsInToTheChosenServerThenShowsTheProjectTypeChoice()
        {
            using var app = new ARApp();
            Until(() => Shown("SignIn") && Find<ServerSelectionDropdown>().SelectedServer != null, "the sign-in screen with its servers");
            Assert.Equal(app.Url.TrimEnd('/'), Find<ServerSelectionDropdown>().SelectedServer.Url.TrimEnd('/'));
            Find<UISignIn>().btnSignIn.GetActive().onClick.Invoke();
            Until(() => Shown("ProjectTypeSelection"), "the project type choice");
            Assert.Equal(User, ServiceContainer.Instance.GetService<ILanraTixCloudService>().Account.Current.Email);
        }
    }
}
