// The sign-in scene's start menu pages (welcome, account picker with server choice, web and device-code sign-in, PIN with
// its keypad, add server), the profile panel and the pause sign-out, with their references set as the scene holds them;
// and the login and licence settings' entries (a message per result, one licence configuration per licence type).
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Generating;
using Assets.Talneto.LanraTixHead.Systems.SignIn.Scripts;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Accounts;
using Talneto.LanraTix.Platform.MRTK.UIControl.SignIn;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixHead.Scripts.Support;
using Talneto.LanraTixHead.Systems.SignIn.Scripts;
using Talneto.LanraTixPlatform.Platform.Unity.Settings;
using Talneto.LanraTixPlatform.Platform.Unity.SignIn;
using Talneto.LanraTixPlatform.Platform.Unity.UIControl.Menus;
using Talneto.LanraTixPlatform.Platform.Unity.UIControl.UIText;
using Talneto.LanraTixPlatform.Systems.Login.Pincode;
using Talneto.LanraTixPlatform.Systems.MenuPanels.ProfilePanel;
using Talneto.LanraTixPlatform.Systems.ServerSelection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vuplex.WebView;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Every settings asset is looked up in the base installer's scriptable list with OfType
        /// and First. Each of LoginSettings, AvatarSettings and LicenseSettings must therefore be
        /// in that list, or First throws.
        /// </summary>
        private static void SignInScreens(GameObject canvas, MenuStackControllerWithFade menu, BaseInstaller baseInstaller)
        {
            var assets = baseInstaller.Scriptables.scriptableObjects;
            var login = assets.OfType<LoginSettings>().First();
            // Builds one case per enum value, with the value's name as its message. A result named
            // Timeout, for example, gets the message "Timeout". The old list is replaced as a
            // whole.
            Set(login, "m_connectionCases", Enum.GetValues<ConnectResult>().Select(r => new ServerConnectionCase<ConnectResult> { Result = r, Message = r.ToString() }).ToList());
            Set(login, "m_signInResultCases", Enum.GetValues<SignInResult>().Select(r => new ServerConnectionCase<SignInResult> { Result = r, Message = r.ToString() }).ToList());
            // The avatar generator prefab the player service instantiates for the account tiles' avatars.
            var generator = new GameObject("AvatarGenerator");
            Resources.MakeAsset(generator);
            // AvatarSettings takes the AvatarGeneratorService component on the generator, not the
            // GameObject.
            Set(assets.OfType<AvatarSettings>().First(), "m_avatarGeneratorPrefab", generator.AddComponent<AvatarGeneratorService>());
            // Builds one configuration per LicenseType. Only its LicenseType is set, and every
            // other field keeps its default.
            Set(assets.OfType<LicenseSettings>().First(), "LicenseConfigurations", Enum.GetValues<LicenseType>().Select(t => new LicenseSettings.LicenseConfiguration { LicenseType = t }).ToList());

            // The background Image sits on the menu's own object, which is also the container for
            // every page.
            Set(menu, "m_backgroundImage", menu.gameObject.AddComponent<Image>());
            var container = menu.gameObject;
            var welcomePage = Panel(container, "WelcomeScreen").gameObject;
            // Only the welcome page is switched on here.
            welcomePage.SetActive(true);
            var avatarPage = Panel(container, "AvatarSelection").gameObject;
            var webPage = Panel(container, "WebViewSignIn").gameObject;
            var devicePage = Panel(container, "DeviceCodeSignIn").gameObject;
            var pinPage = Panel(container, "Pincode").gameObject;
            var serverPage = Panel(container, "AddServer").gameObject;

            // The PIN controller is built first, because the keypad, both sign-in flows, the
            // avatar page and the welcome page all point at it.
            var pincode = pinPage.AddComponent<PincodeController>();
            Set(pincode, "m_informationText", AnimatedText(pinPage, "Information"));
            Set(pincode, "m_loginInfoText", Child(pinPage, "LoginInfo").AddComponent<TextMeshProUGUI>());
            Set(pincode, "m_menuStackController", menu);
            Set(pincode, "m_changeAccountButton", Child(pinPage, "ChangeAccount").AddComponent<Button>());
            Set(pincode, "m_avatarSelectionScreen", avatarPage.GetComponent<RectTransform>());
            // The keypad: a key per digit, its label the digit it types, and the backspace key.
            var keypad = Child(pinPage, "Keypad");
            // The digit string gives the labels "1" to "9" and then "0", and "Backspace" is
            // appended for eleven keys in all.
            foreach (var label in "1234567890".Select(digit => digit.ToString()).Append("Backspace"))
            {
                // A digit key is named Key plus its digit, such as Key7. The backspace key keeps
                // the name Backspace.
                var keyGo = Child(keypad, label == "Backspace" ? label : "Key" + label);
                var pincodeButton = keyGo.AddComponent<PincodeButton>();
                Set(pincodeButton, "m_pincodeController", pincode);
                Set(pincodeButton, "m_button", keyGo.AddComponent<Button>());
                var labelText = Child(keyGo, "Label").AddComponent<TextMeshProUGUI>();
                labelText.text = label;
                Set(pincodeButton, "m_numberText", labelText);
                // m_isBackspace is true for the last key only.
                Set(pincodeButton, "m_isBackspace", label == "Backspace");
            }

            var webSignIn = webPage.AddComponent<WebViewSignIn>();
            var webView = Child(webPage, "WebView");
            // The CanvasWebViewPrefab and m_webViewChild refer to the same WebView child.
            Set(webSignIn, "m_canvasWebViewPrefab", webView.AddComponent<CanvasWebViewPrefab>());
            Set(webSignIn, "m_webViewChild", webView);
            var deviceCode = devicePage.AddComponent<DeviceCodeFlowScreenController>();
            Set(deviceCode, "m_rectTransform", devicePage.GetComponent<RectTransform>());
            Set(deviceCode, "m_codeText", Child(devicePage, "Code").AddComponent<TextMeshProUGUI>());
            Set(deviceCode, "m_loadingIndicator", Child(devicePage, "Loading"));
            // Both flows share the SignInWithPincode base, so these three fields are set once for
            // both. Both then lead to the same PIN page and menu.
            foreach (SignInWithPincode signIn in new SignInWithPincode[] { webSignIn, deviceCode })
            {
                Set(signIn, "m_pincodeController", pincode);
                Set(signIn, "m_pincodePage", pinPage.GetComponent<RectTransform>());
                Set(signIn, "m_menuStackController", menu);
            }

            var addServer = serverPage.AddComponent<UserAddServerPanel>();
            Set(addServer, "m_serverAlias", Child(serverPage, "Alias").AddComponent<TMP_InputField>());
            Set(addServer, "m_serverURL", Child(serverPage, "Url").AddComponent<TMP_InputField>());
            Set(addServer, "m_menuStackController", menu);
            Set(addServer, "m_serverConnectionText", Child(serverPage, "ConnectionText").AddComponent<TextMeshProUGUI>());
            Set(addServer, "m_confirmButton", Child(serverPage, "Confirm").AddComponent<Button>());
            var certificates = Child(serverPage, "AllowAllCertificates");
            certificates.AddComponent<Button>();
            // The allow-all child carries both a Button and a ToggleButtonHelper, and only the
            // helper is referenced.
            Set(addServer, "m_allowAllCertsButton", certificates.AddComponent<ToggleButtonHelper>());

            var accountsGo = Child(avatarPage, "Accounts");
            var servers = Child(avatarPage, "ServerSelection");
            var dropdown = servers.AddComponent<ServerSelectionDropdown>();
            // ServerSelectionDropdown and the TMP_Dropdown it drives share the ServerSelection
            // object.
            var serverList = servers.AddComponent<TMP_Dropdown>();
            Set(dropdown, "m_dropdown", serverList);
            // The list's template: its item (a toggle and its label) with the server item and its remove button.
            var template = Child(servers, "Template");
            var item = Child(Child(template, "Content"), "Item");
            item.AddComponent<Toggle>();
            var serverItem = item.AddComponent<ServerDropdownItem>();
            // A single assignment makes one label both the dropdown's itemText and the server
            // item's Text.
            Set(serverItem, "Text", serverList.itemText = Child(item, "ItemLabel").AddComponent<TextMeshProUGUI>());
            Set(serverItem, "btnRemoveServer", Child(item, "RemoveServer").AddComponent<Button>());
            // The template is switched off before the dropdown takes it, so only the copies the
            // dropdown makes are shown.
            template.SetActive(false);
            serverList.template = template.GetComponent<RectTransform>();
            // m_content is the ServerSelection object itself.
            Set(dropdown, "m_content", servers.transform);
            Set(dropdown, "m_loadingIcon", Child(servers, "Loading"));
            // The avatar page controller gets every page it can lead to: web sign-in, device code,
            // PIN and add server.
            var avatars = avatarPage.AddComponent<AvatarSelectionScreenController>();
            Set(avatars, "m_serverSelectionDropdown", dropdown);
            Set(avatars, "m_serverInfoText", AnimatedText(avatarPage, "ServerInfo"));
            Set(avatars, "m_webViewSignIn", webSignIn);
            Set(avatars, "m_webViewPage", webPage.GetComponent<RectTransform>());
            // The device code page is given as its controller component, while the web page is
            // given as its RectTransform.
            Set(avatars, "m_deviceCodeFlowPage", deviceCode);
            Set(avatars, "m_pincodeController", pincode);
            Set(avatars, "m_pincodeControllerRectTransfom", pinPage.GetComponent<RectTransform>());
            Set(avatars, "m_menuController", menu);
            Set(avatars, "m_addServerPanel", addServer);
            Set(avatars, "m_addServerButton", Child(avatarPage, "AddServer").AddComponent<Button>());

            var accounts = accountsGo.AddComponent<AccountsCollectionController>();
            Set(accounts, "m_accountButtonPrefab", AccountButtonPrefab());
            // The add account button is nested one level deeper, under AddAccountHolder.
            Set(accounts, "m_addAccountButton", Child(Child(accountsGo, "AddAccountHolder"), "AddAccount").AddComponent<Button>());
            Set(accounts, "m_avatarSelectionScreenController", avatars);

            var welcome = welcomePage.AddComponent<WelcomeScreenController>();
            Set(welcome, "m_menuController", menu);
            Set(welcome, "m_demoToLoad", WelcomeTour);
            // Each pair maps a field to the welcome page child whose Button fills it, so
            // m_loginButton takes Login's Button.
            foreach (var (field, name) in new[] { ("m_welcomeTourButton", "WelcomeTour"), ("m_loginButton", "Login"), ("m_exploreButton", "Explore"), ("m_exitButton", "Exit"), ("m_resumeButton", "Resume") })
                Set(welcome, field, Child(welcomePage, name).AddComponent<Button>());
            Set(welcome, "m_avatarSelectionPage", avatarPage.GetComponent<RectTransform>());
            Set(welcome, "m_avatarSelectionScreenController", avatars);
            Set(welcome, "m_pinCodePage", pinPage.GetComponent<RectTransform>());
            Set(welcome, "m_pincodeController", pincode);

            // The profile page in its menu (the screen main menu's profile button opens it, see BuildHeadset).
            var profileGo = Panel(MenuStack(Child(canvas, "ProfileMenu")).gameObject, "ProfilePanel").gameObject;
            var profile = profileGo.AddComponent<ProfilePanel>();
            Set(profile, "m_profileImage", Child(Child(profileGo, "PictureRow"), "Picture").AddComponent<Image>());
            // Substring(2) drops the m_ prefix, which gives both the row and its child. For
            // example, m_nameText reads from nameTextRow/nameText.
            foreach (var field in new[] { "m_nameText", "m_emailText", "m_licenseText", "m_companyText", "m_jobFunctionText", "m_serverText" })
                Set(profile, field, Child(Child(profileGo, field.Substring(2) + "Row"), field.Substring(2)).AddComponent<TextMeshProUGUI>());
            Set(profile, "m_signOutButton", Child(profileGo, "SignOut").AddComponent<Button>());

            // A standalone object with no references set.
            new GameObject("SignOutAfterApplicationPause").AddComponent<SignOutAfterApplicationPause>();
        }

        /// <summary>
        /// Puts the TMP text and the AnimatedTextObject on the same child and links them. It
        /// returns the animated text, so a caller can set it straight into a field.
        /// </summary>
        private static AnimatedTextObject AnimatedText(GameObject parent, string name)
        {
            var go = Child(parent, name);
            var tmp = go.AddComponent<TextMeshProUGUI>();
            var text = go.AddComponent<AnimatedTextObject>();
            Set(text, "m_text", tmp);
            return text;
        }

        // The account tile prefab: label, select and delete buttons, a place for the avatar and blank avatar placeholders.
        private static AccountButton AccountButtonPrefab()
        {
            var prefab = new GameObject("AccountButton", typeof(RectTransform));
            Resources.MakeAsset(prefab);
            var button = prefab.AddComponent<AccountButton>();
            Set(button, "m_label", Child(prefab, "Label").AddComponent<TextMeshProUGUI>());
            Set(button, "m_button", prefab.AddComponent<Button>());
            Set(button, "m_deleteButton", Child(prefab, "Delete").AddComponent<Button>());
            Set(button, "m_avatarParent", Child(prefab, "Avatar").transform);
            // The root's RectTransform is the one created with the object through
            // typeof(RectTransform).
            Set(button, "m_buttonRectTransform", prefab.GetComponent<RectTransform>());
            // One placeholder object fills both the male and the female placeholder fields.
            var placeholder = new GameObject("AvatarPlaceholder");
            Resources.MakeAsset(placeholder);
            Set(button, "m_malePlaceholderPrefab", placeholder);
            Set(button, "m_femalePlaceholderPrefab", placeholder);
            return button;
        }
    }
}
