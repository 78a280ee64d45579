/*
 * Lets the user enter an alias and URL, tests the connection, and on success stores the server and
 * closes the page. The confirm handler adds a scheme if needed and sets the global
 * HttpClientFactory.AcceptAllCerts from the certificate toggle for the length of the check, then
 * restores it. ValidateServer connects, shows the connection message and builds the record through
 * the virtual CreatUserDefinedServer, whose null result blocks saving. Turning certificate
 * acceptance on requires confirming a popup; turning it off takes effect at once.
 */
using Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.Rest;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixPlatform.Platform.Unity.UIControl.Menus;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts.Services;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.Settings;
using System;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using LanraTixServer = Talneto.LanraTixPlatform.Platform.Core.Cloud.Infrastructure.LanraTixServer;
using ILanraTixCloudService = Talneto.LanraTix.Platform.Core.Cloud.ILanraTixCloudService;
using ConnectResult = Talneto.LanraTix.Platform.Core.Cloud.ConnectResult;

namespace Talneto.LanraTixPlatform.Systems.ServerSelection
{
    /// <summary>
    /// FolderPath defaults to an empty string rather than null for servers without a local folder.
    /// </summary>
    [Serializable]
    public class UserDefinedServer
    {
        public string Alias;
        public string Url;
        public bool AcceptAllCertificates;
        public string FolderPath = string.Empty;
    }

    public class UserAddServerPanel : MonoBehaviour
    {
        [SerializeField]
        private TMP_InputField m_serverAlias;
        [SerializeField]
        private TMP_InputField m_serverURL;
        [SerializeField]
        private MenuStackController m_menuStackController;
        [SerializeField]
        protected TMP_Text m_serverConnectionText;

        [SerializeField]
        private Button m_confirmButton;

        [SerializeField]
        private ToggleButtonHelper m_allowAllCertsButton;

        private IUserDefinedLoginServerCollection m_userServers;
        private ILanraTixCloudService m_lanraTixCloudService;
        private IGenericPopupService m_genericPopupService;
        private LoginSettings m_loginSettings;
        private ColorSettings m_colorSettings;

        [Inject]
        private void Construct(IUserDefinedLoginServerCollection userServers, ILanraTixCloudService lanraTixCloudService, IGenericPopupService genericPopupService,
            LoginSettings loginSettings, ColorSettings colorSettings)
        {
            m_userServers = userServers;
            m_lanraTixCloudService = lanraTixCloudService;
            m_genericPopupService = genericPopupService;
            m_loginSettings = loginSettings;
            m_colorSettings = colorSettings;
        }

        protected virtual void Awake()
        {
            m_confirmButton.onClick.AddListener(OnConfirmClicked);
            m_allowAllCertsButton.OnClick += OnCertButtonClicked;
        }

        protected virtual void OnDestroy()
        {
            m_confirmButton.onClick.RemoveListener(OnConfirmClicked);
            m_allowAllCertsButton.OnClick -= OnCertButtonClicked;
        }

        private void OnEnable()
        {
            // Clears the last connection message each time the panel is shown.
            this.m_serverConnectionText.text = string.Empty;
        }

        private async void OnConfirmClicked()
        {
            // "https" contains "http", so the second test alone decides. Text with "http" anywhere
            // is left unchanged; otherwise the https scheme and "://" are prepended.
            if (!m_serverURL.text.Contains(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase) &&
                !m_serverURL.text.Contains(Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase))
            {
                m_serverURL.text = $"{Uri.UriSchemeHttps}://{m_serverURL.text}";
            }

            // The global value is saved so the finally block restores it even if validation
            // throws; other requests made during the await see the temporary value.
            bool oldAcceptAllCerts = HttpClientFactory.AcceptAllCerts;
            HttpClientFactory.AcceptAllCerts = m_allowAllCertsButton.IsToggledOn;
            try
            {
                bool result = await ValidateServer();
                if (result)
                {
                    // Only a successful validation closes the page; on failure the page stays open
                    // with the message shown.
                    m_menuStackController.PopMenuPage();
                }
            }
            finally
            {
                HttpClientFactory.AcceptAllCerts = oldAcceptAllCerts;
            }
        }

        private async Task<bool> ValidateServer()
        {
            ConnectResult connectResult = await m_lanraTixCloudService.ConnectToLanraTix(new LanraTixServer
            {
                Name = this.m_serverAlias.text,
                Url = this.m_serverURL.text
            });

            // The message is shown for every result, including failures.
            m_serverConnectionText.text = m_loginSettings.GetServerConnectionMessage(connectResult).Message;

            // The record is built after connecting because its URL comes from ConnectedServer, not
            // from the typed text.
            UserDefinedServer newServerInfo = CreatUserDefinedServer();

            // Storing needs both a successful connection and a non-null record.
            var result = connectResult == ConnectResult.Success && newServerInfo != null;
            if (result)
            {
                m_userServers.StoreServer(newServerInfo);
            }

            return result;
        }

        /// <summary>
        /// Override point for subclasses; returning null prevents the server from being stored.
        /// </summary>
        protected virtual UserDefinedServer CreatUserDefinedServer()
        {
            return new UserDefinedServer
            {
                Alias = m_serverAlias.text,
                Url = m_lanraTixCloudService.ConnectedServer.Url,
                AcceptAllCertificates = m_allowAllCertsButton.IsToggledOn,
            };
        }

        private void OnCertButtonClicked()
        {
            // When the toggle is off, it turns on only after the popup is confirmed; Cancel keeps
            // it off. When it is on, it switches off without asking.
            if (!m_allowAllCertsButton.IsToggledOn)
            {
                GenericPopupBuilder builder = ScriptableObject.CreateInstance<GenericPopupBuilder>();
                builder.SetTitle("Are you sure you want bypass SSL verification?");
                builder.SetContent("This will disable SSL certificate validation! Only use this for LanraTix servers that you know that are safe.");
                builder.AddButton("Confirm", () =>
                {
                    m_allowAllCertsButton.SetToggle(true);
                    m_genericPopupService.HidePopup();
                },
                m_colorSettings.LanraTixBlue);
                builder.AddButton("Cancel", () =>
                {
                    m_allowAllCertsButton.SetToggle(false);
                    m_genericPopupService.HidePopup();
                }, m_colorSettings.LanraTixBlue);
                m_genericPopupService.ShowPopup(builder);
            }
            else
            {
                m_allowAllCertsButton.SetToggle(false);
            }
        }
    }
}
