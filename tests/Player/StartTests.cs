using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CloudServer;
using Player;
using Talneto.LanraTix.Apps.GeologyApp.MRTK.Scripts;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.FirstTimeUser;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using Xunit;
using Zenject;

// The engine stand-in is static: tests that drive it (or reset it) must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Player
{
    public class StartTests
    {
        // The engine loop installs its own SynchronizationContext on this thread; server calls run off it.
        static void Run(Func<Task> action) => Task.Run(action).GetAwaiter().GetResult();

        [Fact]
        public void TheAppStartsFromAppManagerToTheFirstSignInScreen()
        {
            var url = Tests.WindowInput.StreamTests.FreeUrl();
            var cloud = new CloudHost("demo@example.com");
            Run(() => cloud.StartAsync(url));
            try
            {
                var data = Path.Combine(Path.GetTempPath(), "talneto-start-" + Guid.NewGuid().ToString("N"));
                Startup.Start(Options.Parse(new[] { "--server", url, "--data", data }));
                EngineLoop.RunFrame();
                GameObject Screen(string name) => UnityEngine.Object.FindObjectsOfType<ScreenLog>(true).First(s => s.name == name).gameObject;
                for (var frame = 0; frame < 600 && !Screen("TermsPanel").activeSelf && !Screen("WelcomePanel").activeSelf; frame++)
                    EngineLoop.RunFrame();

                Assert.NotNull(UnityEngine.Object.FindObjectOfType<AppManager>());
                Assert.Equal("LanraTix-1-SignIn", ApplicationConstants.SignInScene);
                var context = UnityEngine.Object.FindObjectOfType<SceneContext>();
                Assert.True(context.HasInstalled);
                Assert.NotNull(context.Container.Resolve<IFirstTimeUserService>());
                Assert.NotNull(context.Container.Resolve<ISettingsService>());
                Assert.True(Screen("TermsPanel").activeSelf || Screen("WelcomePanel").activeSelf);
            }
            finally
            {
                EngineLoop.Reset();
                Run(() => cloud.StopAsync());
            }
        }
    }
}
