using Talneto.LanraTix.Apps.GeologyApp.MRTK.Scripts;
using Talneto.LanraTix.Platform.Unity.FirstTimeUser;
using Tests.SignIn;
using UnityEngine;
using Xunit;
using static Tests.SignIn.Drive;

// The engine stand-in is static: tests that drive it (or reset it) must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Player
{
    public class StartTests
    {
        // First run: the start reaches the terms; accepted, the welcome panel; skipped, the start menu's welcome screen.
        [Fact]
        public void TheFirstRunGoesFromTermsToWelcomeToTheStartMenu()
        {
            using var app = new Drive();
            app.Start(returning: false);
            Until(() => Shown("TermsPanel"));
            Assert.NotNull(Object.FindObjectOfType<AppManager>());
            Assert.False(Shown("StartMenu"));
            Click("Continue");
            Until(() => Shown("WelcomePanel") && !Shown("TermsPanel"));
            Click("Skip");
            Until(() => Shown("WelcomeScreen") && !Shown("WelcomePanel"));
            Assert.True(PlayerPrefs.HasKey(FirstTimeUserService.TermsAccepted_PlayerPrefKey));
            Assert.False(Resolve<IFirstTimeUserService>().RunningFirstTimeUserFlow);
        }
    }
}
