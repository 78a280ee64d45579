/*
 * Walks the sign-in scene through its user journeys, each on a fresh Drive. These cover explore,
 * the welcome tour, server management, browser and device-code sign-in, PIN quick sign-in, resume,
 * deep links, pauses, sign-out and the profile. The statically imported Drive members click named
 * buttons, wait on conditions and resolve services. Named and Active look objects up by name,
 * including inactive ones. Tests that need a remembered account call SignedInBefore and then
 * AtWelcome again, so that second start sees the account.
 */
using System.Linq;
using System.Threading;
using Assets.Talneto.LanraTix.Platform.Unity.Services.Models;
using Assets.Talneto.LanraTixHead.Systems.SignIn.Scripts;
using Newtonsoft.Json;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Accounts;
using Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.Rest;
using Talneto.LanraTix.HEAD.Systems.FirstTimeUser;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixHead.Scripts.Support;
using Talneto.LanraTixPlatform.Platform.Unity.SignIn;
using Talneto.LanraTixPlatform.Platform.Unity.UIControl.Menus;
using Talneto.LanraTixPlatform.Systems.Login.Pincode;
using Talneto.LanraTixPlatform.Systems.MenuPanels.ProfilePanel;
using Talneto.LanraTixPlatform.Systems.ServerSelection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vuplex.WebView;
using Xunit;
using static Tests.SignIn.Drive;
using Object = UnityEngine.Object;

namespace Tests.SignIn
{
    // The sign-in jobs from the start, as the user goes through the screens of the sign-in scene.
    public class SignInJobTests
    {
        /// <summary>
        /// Includes inactive objects. First throws when no component of type T carries the name.
        /// </summary>
        static T Named<T>(string name) where T : Component => Object.FindObjectsOfType<T>(true).First(c => c.name == name);
        static bool Active(string name) => Named<Transform>(name).gameObject.activeInHierarchy;

        /// <summary>
        /// Starts the app and waits until the welcome screen shows.
        /// </summary>
        static void AtWelcome(Drive app)
        {
            app.Start();
            Until(() => Shown("WelcomeScreen"));
        }

        [Fact]
        public void ExploreWithoutAnAccountLoadsTheRoomAsDemoUser()
        {
            using var app = new Drive();
            AtWelcome(app);
            Click("Explore");
            Until(() => InRoom);
            Assert.True(Resolve<ISignInService>().IsDemoUser);
            Assert.False(Resolve<ISignInService>().IsSignedIn);
            // The start menu is expected to close once the room has loaded.
            Until(() => !Shown("StartMenu"));
        }

        // The tour, from the start menu or from a first run's welcome panel (the terms accepted), loads the room and opens the
        // welcome tour demo.
        [Theory, InlineData(false), InlineData(true)]
        public void TheWelcomeTourOpensItsDemo(bool firstRun)
        {
            using var app = new Drive();
            // A first run goes through the terms panel before the welcome panel. A returning start
            // opens straight on the welcome screen.
            app.Start(returning: !firstRun);
            Until(() => Shown(firstRun ? "TermsPanel" : "WelcomeScreen"));
            // The terms are accepted by invoking Continue on the controller directly.
            if (firstRun) Find<TermsPanelController>().ContinueButton.onClick.Invoke();
            Until(() => Shown(firstRun ? "WelcomePanel" : "WelcomeScreen"));
            // The two entry points use differently named buttons.
            Click(firstRun ? "TakeTour" : "WelcomeTour");
            var projects = Resolve<IProjectService>();
            Until(() => InRoom && projects.Loaded);
            Assert.Equal("0. Welcome Tour", projects.SelectedProject.Name);
        }

        [Fact]
        public void AddAServerAndPickIt()
        {
            using var app = new Drive();
            AtWelcome(app);
            Click("Login");
            Until(() => Shown("AvatarSelection"));
            Click("AddServer");
            Until(() => Shown("AddServer"));
            // All certificates accepted for this server (the warning's Confirm sets the toggle): a server that can't be
            // added leaves certificate checks on for every other connection.
            Click("AllowAllCertificates");
            Named<ToggleButtonHelper>("AllowAllCertificates").SetToggle(true);
            Click("Confirm");
            // No alias or URL has been entered yet, so Confirm fails with InvalidServerUrl and
            // nothing is stored.
            Until(() => Named<TMP_Text>("ConnectionText").text == nameof(ConnectResult.InvalidServerUrl));
            Assert.False(HttpClientFactory.AcceptAllCerts);
            Assert.False(Resolve<IUserDefinedLoginServerCollection>().GetUserServers(out _));
            Click("AllowAllCertificates");
            Named<TMP_InputField>("Alias").text = "Mine";
            Named<TMP_InputField>("Url").text = app.Cloud.Url;
            // This time the alias and the running cloud's URL are filled, so Confirm adds the
            // server and closes the page.
            Click("Confirm");
            Until(() => Shown("AvatarSelection") && !Shown("AddServer"));
            Assert.Equal(app.Cloud.Url, Resolve<IUserDefinedLoginServerCollection>().GetServer("Mine").Url);
            var dropdown = Find<ServerSelectionDropdown>().GetComponent<TMP_Dropdown>();
            Until(() => dropdown.options.Any(o => o.text == "Mine"));
            // The index is found from the option text because the list also holds built-in
            // servers.
            dropdown.value = dropdown.options.FindIndex(o => o.text == "Mine");
            Assert.Equal(app.Cloud.Url, Find<ServerSelectionDropdown>().SelectedURL);
            Assert.True(Find<ServerSelectionDropdown>().IsUserDefinedServer("Mine"));
        }

        // The open server list offers a remove button on a server the user added only; removing it drops it from the list.
        [Fact]
        public void RemoveAnAddedServerFromTheList()
        {
            using var app = new Drive();
            AtWelcome(app);
            // The server is stored through the collection before the login screen is opened, so
            // the dropdown lists it.
            Resolve<IUserDefinedLoginServerCollection>().StoreServer(new UserDefinedServer { Alias = "Mine", Url = app.Cloud.Url });
            Click("Login");
            Until(() => Shown("AvatarSelection"));
            var dropdown = Find<ServerSelectionDropdown>().GetComponent<TMP_Dropdown>();
            Until(() => dropdown.options.Any(o => o.text == "Mine"));
            // A null pointer event opens the dropdown's list, which creates its item objects.
            dropdown.OnPointerClick(null);
            GameObject Remove(string item) => Object.FindObjectsOfType<ServerDropdownItem>().FirstOrDefault(i => i.name == item)?.transform.Find("RemoveServer").gameObject;
            // Items are named by index and text. The built-in Local server at item 0 must end up
            // with its remove button hidden.
            Until(() => Remove("Item 0: Local")?.activeSelf == false);
            Assert.True(Remove("Item 1: Mine").activeSelf);
            Remove("Item 1: Mine").GetComponent<Button>().onClick.Invoke();
            Until(() => dropdown.options.All(o => o.text != "Mine"));
            // After the removal the collection reports no user servers at all.
            Assert.False(Resolve<IUserDefinedLoginServerCollection>().GetUserServers(out _));
        }

        [Fact]
        public void SignInWithTheBrowserThenChooseAPin()
        {
            using var app = new Drive();
            AtWelcome(app);
            Click("Login");
            Until(() => Shown("AvatarSelection"));
            Click("AddAccount");
            Until(() => Shown("Pincode"));
            // The browser step runs in a web view whose address starts with the app's own scheme.
            Assert.StartsWith("bzapp://", Find<CanvasWebViewPrefab>().WebView.Url);
            var cloud = Resolve<ILanraTixCloudService>();
            Assert.Equal(User, cloud.Account.Current.Email);
            TypePin(Pin);
            Until(() => InRoom);
            Assert.True(Resolve<ISignInService>().IsSignedIn);
            // The device's sign-in history keeps one distinct entry for this server, with the
            // signed-in account's id.
            Assert.Equal(cloud.Account.Current.Id, Resolve<ISignInService>().GetDistinctDeviceSignInHistory(app.Cloud.Url).Single().AccountIdentifier);
        }

        [Fact]
        public void SignInWithADeviceCode()
        {
            // The Drive argument selects the device-code flow.
            using var app = new Drive("DeviceCode");
            AtWelcome(app);
            Click("Login");
            Until(() => Shown("AvatarSelection"));
            Click("AddAccount");
            Until(() => Shown("Pincode"));
            Assert.Equal(User, Resolve<ILanraTixCloudService>().Account.Current.Email);
            // The code text fills in after the page opens, so the test waits for it.
            Until(() => Named<TMP_Text>("Code").text.Length > 0);
        }

        // The user refuses the device sign-in on the cloud's page: the screen says so and no one is signed in.
        [Fact]
        public void ARefusedDeviceSignInIsShownAndSignsNoOneIn()
        {
            // With autoApprove false the code stays pending, so the test can refuse it itself.
            using var app = new Drive("DeviceCode", autoApprove: false);
            AtWelcome(app);
            Click("Login");
            Until(() => Shown("AvatarSelection"));
            Click("AddAccount");
            var code = Named<TMP_Text>("Code");
            Until(() => code.text.Contains(app.Cloud.Url));
            // The last space-separated word of the text is the code; false refuses it.
            Assert.True(app.Cloud.Identity.Approve(code.text.Split(' ').Last(), false));
            Until(() => code.text == nameof(SignInResult.Cancelled));
            Assert.False(Resolve<ISignInService>().IsSignedIn);
            Assert.False(Shown("Pincode"));
        }

        // A remembered account on a fresh start: its tile, a wrong PIN refused, then the right one typed on the keypad, a
        // mistyped digit taken back with its backspace key.
        [Fact]
        public void QuickSignInWithARememberedAccountAndItsPin()
        {
            using var app = new Drive();
            AtWelcome(app);
            // SignedInBefore leaves the account remembered and returns its id. The AtWelcome that
            // follows is the fresh start.
            var id = app.SignedInBefore();
            AtWelcome(app);
            PickTheAccount();
            // Six zeros are refused with InvalidPincode, and no one is signed in.
            TypePin("000000");
            Until(() => Named<TMP_Text>("Information").text == nameof(SignInResult.InvalidPincode));
            Assert.False(Resolve<ISignInService>().IsSignedIn);
            // Three correct digits and a wrong 9 are typed. Backspace removes the 9 before the
            // remaining digits, so the full PIN arrives.
            TypePin(Pin.Substring(0, 3) + "9");
            Click("Backspace");
            TypePin(Pin.Substring(3));
            Until(() => InRoom);
            Assert.Equal(id, Resolve<ILanraTixCloudService>().Account.Current.Id);
        }

        [Fact]
        public void ResumeTheLastSession()
        {
            using var app = new Drive();
            AtWelcome(app);
            var id = app.SignedInBefore();
            var project = app.Project("Outcrop");
            Resolve<IUserDefinedLoginServerCollection>().StoreServer(new UserDefinedServer { Alias = "Mine", Url = app.Cloud.Url });
            // The saved session names the server, the user and the project. It is stored before
            // the restart so the welcome screen can offer Resume.
            PlayerPrefs.SetString("BzUserSession", JsonConvert.SerializeObject(new UserSessionDetails { Server = app.Cloud.Url, User = id, Project = project }));
            AtWelcome(app);
            Until(() => Active("Resume"));
            Click("Resume");
            Until(() => Shown("Pincode"));
            // The start-up details carry the project id before the PIN is typed. That project is
            // then selected once the room loads.
            Assert.Equal(project, Resolve<IStartUpService>().LastStartUpDetails.ProjectId);
            TypePin(Pin);
            Until(() => InRoom);
            Assert.Equal(id, Resolve<ILanraTixCloudService>().Account.Current.Id);
            Until(() => Resolve<IProjectService>().SelectedProject?.Id == project);
        }

        // The user opens a bz:// link in the browser: the app loses focus, the link arrives, the app asks for the PIN, then opens
        // the linked project.
        [Fact]
        public void ADeepLinkAsksThePinOfItsServersAccount()
        {
            using var app = new Drive();
            AtWelcome(app);
            app.SignedInBefore();
            var project = app.Project("Outcrop");
            Resolve<IUserDefinedLoginServerCollection>().StoreServer(new UserDefinedServer { Alias = "Mine", Url = app.Cloud.Url });
            var menu = Find<MenuStackControllerWithFade>();
            var pinPage = Find<PincodeController>().GetComponent<RectTransform>();
            // Focus is lost before the link arrives. The PIN page must be active before focus
            // comes back and the page is shown.
            Application.SetFocus(false);
            Application.OpenDeepLink("bz://127.0.0.1/projects/" + project);
            Until(() => menu.IsPageActive(pinPage));
            Application.SetFocus(true);
            Until(() => Shown("Pincode"));
            var details = Resolve<IStartUpService>().LastStartUpDetails;
            Assert.True(details.IsDeeplink);
            Assert.Equal(project, details.ProjectId);
            TypePin(Pin);
            Until(() => InRoom);
            Until(() => Resolve<IProjectService>().SelectedProject?.Id == project);
        }

        // A short pause keeps the session (and it reconnects); a pause longer than the limit signs out to a fresh sign-in scene.
        [Fact]
        public void StaySignedInThenSignOutAfterALongPause()
        {
            using var app = new Drive();
            AtWelcome(app);
            app.SignedInBefore();
            var signIn = Resolve<ISignInService>();
            var context = SignInContext;
            Application.SetFocus(false);
            Application.SetFocus(true);
            // The short pause keeps the session. The reconnect is started explicitly and must
            // succeed.
            var reconnect = signIn.Reconnect(Resolve<ILanraTixCloudService>().ConnectedServer);
            Until(() => reconnect.IsCompleted);
            Assert.Equal(SignInResult.Success, reconnect.Result);
            Assert.True(signIn.IsSignedIn);
            // A limit of 0 minutes makes any pause, here 10 ms, long enough to sign out.
            Find<SignOutAfterApplicationPause>().SignOutAfterMinutes = 0;
            Application.SetFocus(false);
            Thread.Sleep(10);
            Application.SetFocus(true);
            // A new SignInContext shows the sign-in scene was rebuilt, not reused.
            Until(() => SignInContext != null && SignInContext != context && Shown("WelcomeScreen"));
            Assert.False(signIn.IsSignedIn);
        }

        // With a cloud project open, the profile's sign-out and the sign-out after a long pause close it (the save and close
        // prompts answered) and reach a fresh sign-in scene's welcome screen.
        [Theory, InlineData(false), InlineData(true)]
        public void SignOutWithAProjectOpen(bool afterAPause)
        {
            using var app = new Drive();
            // InAProject returns the signed-in scene's context, which is used at the end to check
            // that its service signed out.
            var context = app.InAProject();
            if (afterAPause)
            {
                Find<SignOutAfterApplicationPause>().SignOutAfterMinutes = 0;
                Application.SetFocus(false);
                Thread.Sleep(10);
                Application.SetFocus(true);
            }
            else
            {
                Click("ScreenProfileButton");
                Until(() => Shown("ProfilePanel"));
                Click("SignOut");
            }
            // Sign-out with a project open raises the save and close prompts. They are accepted
            // until the new welcome screen shows.
            AcceptPromptsUntil(() => SignInContext != null && SignInContext != context && Shown("WelcomeScreen"));
            Assert.False(context.Container.Resolve<ISignInService>().IsSignedIn);
        }

        // The licence endpoint refuses: the profile, opened from the main menu, shows the account, its company, job title and
        // server without a licence row, and the rights stay at the Explorer fallback; then it signs out.
        [Fact]
        public void ViewTheProfileWithTheRefusedLicenceAndSignOut()
        {
            using var app = new Drive();
            // Company and JobTitle are written into the stored account before sign-in, so the
            // profile reads them.
            var account = app.Cloud.Accounts.Me;
            (account["Company"], account["JobTitle"]) = ("Talneto", "Geologist");
            app.Cloud.Store.Put("accounts", app.Cloud.Accounts.Id, account);
            AtWelcome(app);
            app.SignedInBefore();
            var rights = Resolve<ILicenseRightsService>();
            var context = SignInContext;
            Click("ScreenProfileButton");
            Until(() => Shown("ProfilePanel"));
            // The four fields are read by object name; the server field shows the alias Local.
            Assert.Equal(new[] { User, "Talneto", "Geologist", "Local" }, new[] { "emailText", "companyText", "jobFunctionText", "serverText" }.Select(t => Named<TMP_Text>(t).text));
            Assert.False(Active("licenseText"));
            // No licence is saved, so the rights stay at Explorer without presentation creation.
            Assert.Null(Resolve<ILanraTixCloudService>().Account.GetSavedLicense());
            Assert.Equal(LicenseType.Explorer, rights.LicenseConfiguration.LicenseType);
            Assert.False(rights.HasUserPresentationCreationRights());
            Click("SignOut");
            Until(() => SignInContext != context && Shown("WelcomeScreen"));
            Assert.False(context.Container.Resolve<ISignInService>().IsSignedIn);
            // The Explorer rights are unchanged after sign-out.
            Assert.Equal(LicenseType.Explorer, rights.LicenseConfiguration.LicenseType);
        }
    }
}
