using System;
using System.Linq;
using System.Threading.Tasks;
using Tests.Shared;
using Player;
using UnityEngine;
using Talneto.LanraTix.Apps.GeologyApp.AR.Scripts;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.MRTK.UIControl.SignIn;
using Talneto.LanraTixPlatform.Platform.Core.Cloud.Infrastructure;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine.SceneManagement;
using Talneto.LanraTix.Platform.AR.PlacementIndicator;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;
using Xunit;

namespace Tests.AR
{
    // The AR front end as `--front ar` starts it, against the cloud stand-in on a free loopback port.
    public sealed class ARApp : AppHarness
    {
        public const string User = "ada@example.com";

        public ARApp(bool firstRun = false) : base(User, cloud => cloud.Identity.AutoApprove = true)
        {
            StartApp(Url, DataFolder("ar"), "--front", "ar");
            if (!firstRun)
            {
                PlayerPrefs.SetInt("BzPreferences", 1);
                PlayerPrefs.SetInt("TermsAccepted", 1);
                PlayerPrefs.SetInt("WelcomeShown", 1);
            }
        }

        public static new void Run(Func<Task> action) => AppHarness.Run(action);

        public static bool Shown(string screen) => UnityEngine.Object.FindObjectsOfType<ScreenLog>(true).Any(s => s.name == screen && s.gameObject.activeInHierarchy);

        public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>(true).FirstOrDefault();

        // Runs frames (with a little real time for the app's Task.Delay waits) until the condition holds.
        public static void Until(Func<bool> condition, string what, double seconds = Seconds) => Assert.True(AppHarness.Until(condition, seconds), what);

        // Signs in through WebViewSignInAR, then shows the project type choice, as the sign-in screen does on success.
        public void SignedInAtProjectTypeSelection()
        {
            Until(() => Shown("SignIn"), "the sign-in screen");
            var signedIn = false;
            Find<WebViewSignInAR>().OnSuccesfullWebSignIn += (_, _) => signedIn = true;
            Find<WebViewSignInAR>().TryStartLogin(new LanraTixServer { Name = "Local", Url = Url });
            Until(() => signedIn, "signed in");
            Navigate(MenuNavigationStateEnum.ProjectTypeSelection);
            Until(() => Shown("ProjectTypeSelection"), "the project type choice");
        }

        // Sets the menu state as a screen's button does, once the running change is done.
        public static void Navigate(MenuNavigationStateEnum state)
        {
            var navigation = ServiceContainer.Instance.GetService<IGeologyMenuNavigation>();
            Until(() => !navigation.IsMenuSceneChanging, "the menu is idle");
            var shown = navigation.SetNavigationState(state);
            Until(() => shown.IsCompleted, "the menu state " + state);
            Assert.True(shown.Result);
        }

        public ProjectModel CreateProject(string name)
        {
            var cloud = ServiceContainer.Instance.GetService<ILanraTixCloudService>();
            return Task.Run(() => cloud.Api.Projects.PutProjects(new CreateProjectModel { Name = name })).GetAwaiter().GetResult();
        }

        // Opens the project in the viewer scene as the project type choice does for a resumed or linked project.
        public ProjectModel OpenInViewer(string name)
        {
            SignedInAtProjectTypeSelection();
            var project = CreateProject(name);
            ServiceContainer.Instance.GetService<INavigationService>().InitializeProject(project);
            Navigate(MenuNavigationStateEnum.ProjectView);
            Until(() => SceneManager.GetSceneByName(global::Player.Scenes.ARViewer).isLoaded, "the project viewer");
            return project;
        }

        // Reports a floor below the tilted camera and taps place once the indicator stands on it.
        public static ARPlacementHandler PlaceOnFloor(Vector3 floor)
        {
            var handler = Find<ARPlacementHandler>();
            handler.sessionOrigin.Camera.transform.rotation = Quaternion.Euler(45, 0, 0);
            handler.GetComponent<ARPlaneManager>().AddPlane(floor, Quaternion.identity, PlaneAlignment.HorizontalUp, new Vector2(4, 4));
            Until(() => (handler.indicatorHandler.transform.position - floor).magnitude < 1e-3f, "the indicator moves onto the floor");
            Assert.True(handler.placementCanvas.placementButton.gameObject.activeSelf && handler.indicatorHandler.horizontalIndicator.canvas.gameObject.activeSelf);
            handler.placementCanvas.placementButton.onClick.Invoke();
            return handler;
        }
    }
}
