using System;
using System.Linq;
using System.Threading.Tasks;
using Tests.Shared;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts;
using Assets.Talneto.LanraTixHead.Systems.SignIn.Scripts;
using Player;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTixPlatform.Platform.Unity.Services.Interfaces;
using TMPro;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Unity.FirstTimeUser;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Platform.Core.Cloud.Infrastructure;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

namespace Tests.SignIn
{
    // The app as the player starts it, against the cloud stand-in in process: frames pumped on this thread (server calls
    // made off it, since RunFrame installs the engine's SynchronizationContext here), and the user's clicks.
    internal sealed class Drive : AppHarness
    {
        public const string User = "ada@example.com", Pin = "123456";
        private readonly string m_data = DataFolder("signin");

        public Drive(string loginFlow = "Code", bool autoApprove = true) : base(User, cloud =>
        {
            cloud.LoginFlow = loginFlow;
            cloud.Identity.AutoApprove = autoApprove;
        })
        {
        }

        public static new void Run(Func<Task> action) => AppHarness.Run(action);

        // Starts (or restarts) the app on the same data folder; a returning user's earlier run left the preferences' version
        // and the terms and welcome panels seen.
        public void Start(bool returning = true)
        {
            StartApp(Url, m_data);
            if (returning)
            {
                PlayerPrefs.SetInt("BzPreferences", 1);
                PlayerPrefs.SetInt(FirstTimeUserService.TermsAccepted_PlayerPrefKey, 1);
                PlayerPrefs.SetInt(FirstTimeUserService.WelcomeShown_PlayerPrefKey, 1);
            }
        }

        public static new void Until(Func<bool> done, double seconds = Seconds)
        {
            if (!AppHarness.Until(done, seconds)) throw new TimeoutException();
        }

        public static bool Shown(string screen) => Object.FindObjectsOfType<ScreenLog>(true).FirstOrDefault(s => s.name == screen)?.gameObject.activeInHierarchy == true;
        public static void Click(string button) => Object.FindObjectsOfType<Button>(true).First(b => b.name == button).onClick.Invoke();
        public static T Find<T>() where T : Object => Object.FindObjectOfType<T>(true);
        public static SceneContext SignInContext => Object.FindObjectsOfType<SceneContext>().FirstOrDefault(c => c.ContractNames.Contains("SignIn"));
        public static new T Resolve<T>() => SignInContext.Container.Resolve<T>();
        public static bool InRoom => SceneManager.GetActiveScene().name == Startup.RoomScene;

        // The PIN typed on the PIN page's keypad.
        public static void TypePin(string pin)
        {
            foreach (var digit in pin) Click("Key" + digit);
        }

        // From the welcome screen: the remembered account's tile, then its PIN page.
        public static void PickTheAccount()
        {
            Click("Login");
            Until(() => Object.FindObjectsOfType<AccountButton>().Any());
            Object.FindObjectsOfType<AccountButton>().First().GetComponent<Button>().onClick.Invoke();
            Until(() => Shown("Pincode"));
        }

        // A returning user signed in with the PIN, in the room with a new cloud project open; returns the sign-in scene's context.
        public SceneContext InAProject()
        {
            Start();
            SignedInBefore();
            Start();
            Until(() => Shown("WelcomeScreen"));
            PickTheAccount();
            TypePin(Pin);
            Until(() => InRoom);
            var cloud = Resolve<ILanraTixCloudService>();
            var model = AppHarness.Run(() => cloud.Api.Projects.PutProjects(new CreateProjectModel { Name = "Outcrop" }));
            Run(() => cloud.Projects.LoadAsync());
            Resolve<IProjectOpenAndCloseService>().OpenProject(cloud.Projects.Projects.First(p => p.Id == model.Id));
            Until(() => Resolve<IProjectService>().Loaded);
            return SignInContext;
        }

        // Frames until the condition holds, each prompt of the room (save, close) answered once with its first button.
        public static void AcceptPromptsUntil(Func<bool> done)
        {
            var popup = Find<GenericPopupController>();
            string answered = null;
            Until(() =>
            {
                var title = popup != null && popup.gameObject.activeSelf ? popup.GetComponentInChildren<TMP_Text>().text : null;
                var accept = title == null ? null : popup.GetComponentInChildren<GenericPopupButton>()?.GetComponent<Button>();
                if (title != answered && accept?.interactable == true) { answered = title; accept.onClick.Invoke(); }
                return done();
            });
        }

        // An earlier session at the welcome screen: signed in on the server and a PIN chosen; returns the account id.
        public string SignedInBefore(string url = null)
        {
            Until(() => Shown("WelcomeScreen"));
            var cloud = Resolve<ILanraTixCloudService>();
            Run(async () =>
            {
                await cloud.ConnectToLanraTix(new LanraTixServer { Name = "Local", Url = url ?? Cloud.Url });
                await cloud.PasswordSignIn(User, "x");
            });
            Resolve<ISignInService>().StoreSignInWithPincode(Pin);
            return cloud.Account.Current.Id;
        }

        // A project of the signed-in user on the cloud; returns its id.
        public string Project(string name)
        {
            var cloud = Resolve<ILanraTixCloudService>();
            return AppHarness.Run(() => cloud.Api.Projects.PutProjects(new CreateProjectModel { Name = name })).Id;
        }
    }
}
