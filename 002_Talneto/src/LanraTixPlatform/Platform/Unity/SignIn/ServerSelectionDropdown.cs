/*
 * Fills a TextMeshPro dropdown with sign-in servers and reports the chosen one. OnEnable and Start
 * both call Initialize, which runs ConstructServerList with a fresh cancellation token. That
 * method gathers servers from three sources: the forced servers in BuildConfig, the user-defined
 * servers, and cloud discovery, with a fallback to the configured list. UpdateDropdown rebuilds
 * the options, restores the server whose URL is stored in PlayerPrefs, and routes it through
 * OnDropdownValueChanged into the SelectedServer setter. The setter updates the certificate policy
 * and raises OnServerSelected.
 */
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Platform.Core.Cloud.Infrastructure;
using Talneto.LanraTixPlatform.Systems.ServerSelection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using Talneto.LanraTix.Geology.Unity.Application;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTixPlatform.Platform.Build;
using Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.Rest;
using UnityEngine.Events;
using Zenject;

namespace Talneto.LanraTixPlatform.Platform.Unity.SignIn
{
    public class ServerSelectionDropdown : MonoBehaviour
    {
        [SerializeField]
        private TMP_Dropdown m_dropdown;
        /// <summary>
        /// When set, the list is always replaced by ApplicationConfiguration.ServerURLs at the end
        /// of a rebuild, whatever the other sources returned.
        /// </summary>
        [SerializeField]
        private bool m_useLocallyDefinedServers;
        [SerializeField]
        private Transform m_content;
        [SerializeField]
        private GameObject m_loadingIcon;

        /// <summary>
        /// Occurs when [on server selected].
        /// </summary>
        public event Action<LanraTixServer> OnServerSelected;
        private ILanraTixCloudService m_cloud;
        private ISignInService m_signInService;
        /// <summary>
        /// Rebuilt on every run. Options are built from the entry names and matched back by name,
        /// so when two entries share a name, the first one is used.
        /// </summary>
        private List<LanraTixServer> m_availableServers = new List<LanraTixServer>();
        private IUserDefinedLoginServerCollection m_userServers;
        private ApplicationConfiguration m_applicationConfiguration;

        private const string m_prefsID = "ServerURL";

        /// <summary>
        /// Cached after the first successful discovery, so later rebuilds do not query the cloud
        /// again.
        /// </summary>
        private IReadOnlyList<LanraTixServer> m_cloudServers;
        private LanraTixServer m_selectedServer;
        private CancellationTokenSource m_cancellationTokenSource;

        public string SelectedURL => SelectedServer?.Url;

        public LanraTixServer SelectedServer
        {
            get
            {
                // The URL is written to PlayerPrefs each time the property is read, not when it is
                // set. Reading SelectedServer or SelectedURL therefore updates the remembered
                // server.
                if (m_selectedServer != null)
                    PlayerPrefs.SetString(m_prefsID, m_selectedServer.Url);
                return m_selectedServer;
            }
            set
            {
                this.m_selectedServer = value;
                // Every certificate is accepted only for a user-defined server whose entry has
                // AcceptAllCertificates set. Cloud servers, forced servers and null all set this
                // to false.
                HttpClientFactory.AcceptAllCerts = this.IsUserDefinedServer(m_selectedServer?.Name) && this.m_userServers.GetServer(m_selectedServer.Name).AcceptAllCertificates;
                this.OnServerSelected?.Invoke(this.m_selectedServer);
            }
        }

        /// <summary>
        /// Each read cancels and disposes the previous source and returns a token from a new one.
        /// Starting a rebuild therefore makes any rebuild still running stop at its next
        /// cancellation check.
        /// </summary>
        private CancellationToken CancellationToken
        {
            get
            {
                if (m_cancellationTokenSource != null)
                {
                    m_cancellationTokenSource.Cancel();
                    m_cancellationTokenSource.Dispose();
                }

                m_cancellationTokenSource = new CancellationTokenSource();
                return m_cancellationTokenSource.Token;
            }
        }

        [Inject]
        private void Construct(ApplicationConfiguration applicationConfiguration, ILanraTixCloudService cloud, ISignInService signInService, IUserDefinedLoginServerCollection userdefinedServers)
        {
            m_applicationConfiguration = applicationConfiguration;
            m_cloud = cloud;
            m_signInService = signInService;
            m_userServers = userdefinedServers;
        }

        private void Awake()
        {
            m_dropdown.onValueChanged.AddListener(OnDropdownValueChanged);
        }

        private void OnDestroy()
        {
            m_dropdown.onValueChanged.RemoveListener(OnDropdownValueChanged);
        }

        private async void OnEnable()
        {
            // On first activation, both OnEnable and Start run a rebuild, and the second one
            // cancels the first.
            await Initialize();
        }

        private async void Start()
        {
            await Initialize();
        }

        private async Task ConstructServerList(CancellationToken cancellationToken)
        {
            m_loadingIcon.SetActive(true);
            m_availableServers.Clear();
            var buildConfig = Resources.Load<BuildConfig>("BuildConfig");
            //Server/Servers to force gets applied here, override any other server retrieval logic
            if (buildConfig.LanraTixServersToForce.Count > 0)
            {
                // Forced servers are marked Enabled. User servers are added after them, and cloud
                // discovery is skipped in this branch.
                foreach (var server in buildConfig.LanraTixServersToForce)
                    m_availableServers.Add(new LanraTixServer()
                                               {
                                                   Name = server.Name,
                                                   Url = server.Url,
                                                   Enabled = true
                                               });
                if (m_userServers.GetUserServers(out var userServers))
                {
                    // User servers take their Alias as the name, which is the value
                    // IsUserDefinedServer and GetServer match on.
                    m_availableServers.AddRange(userServers.Select(server => new LanraTixServer()
                    {
                        Name = server.Alias,
                        Url = server.Url
                    }));
                }
            }
            else
            {
                if (m_userServers.GetUserServers(out var userServers))
                {
                    m_availableServers.AddRange(userServers.Select(server => new LanraTixServer()
                    {
                        Name = server.Alias,
                        Url = server.Url
                    }));
                    // Before the first discovery, the user servers are shown at once, without
                    // waiting for the cloud call.
                    if (m_cloudServers == null)
                        await UpdateDropdown();
                }

                if (cancellationToken.IsCancellationRequested)
                    return;
                try
                {
                    // If discovery throws, the cache stays null, so the next rebuild tries again.
                    if(m_cloudServers == null)
                        m_cloudServers = await m_cloud.DiscoverServers();

                    if (cancellationToken.IsCancellationRequested)
                        return;
                    // Only cloud servers that are enabled and not test servers are listed.
                    m_availableServers.AddRange(m_cloudServers.Where(server => server.Enabled && !server.IsTest));
                }
                catch (Exception e)
                {
                    DebugTools.LogError($"Something went wrong retrieving servers, using predefined servers instead. {e}");
                }
            }

            await UpdateDropdown();

            if (cancellationToken.IsCancellationRequested)
                return;


            // For example, with no user servers and a failed discovery, the list is empty and the
            // configured ServerURLs are shown instead.
            if (this.m_availableServers == null || this.m_availableServers.Count == 0 || this.m_useLocallyDefinedServers)
            {
                this.m_availableServers = this.m_applicationConfiguration.ServerURLs.ToList();
                await UpdateDropdown();
            }
            m_loadingIcon.SetActive(false);
        }

        public async Task Initialize()
        {
            await ConstructServerList(CancellationToken);
        }

        public bool IsUserDefinedServer(string text)
        {
            // Matches the text against the aliases in the current user server list.
            return this.m_userServers.GetUserServers(out var userDefinedServers) && userDefinedServers.Any(server => server.Alias == text);
        }

        public async void RemoveUserServer(string text)
        {
            var server = this.m_userServers.GetServer(text);
            // Accounts on the server's URL are removed before the server entry itself. The list is
            // then rebuilt with a new token.
            m_signInService.RemoveAccountsOnServer(server.Url);
            this.m_userServers.RemoveServer(text);
            await this.ConstructServerList(CancellationToken);
        }

        private void OnDropdownValueChanged(int index)
        {
            // UpdateDropdown calls this with index 0 even when the list is empty, and this guard
            // returns in that case.
            if (index < 0 || index >= m_dropdown.options.Count)
                return;
            // The option text is matched back to a server by name.
            var server = m_availableServers.FirstOrDefault(x => x.Name == m_dropdown.options[index].text);
            if (server != null)
            {
                this.SelectedServer = server;
            }
        }

        private async Task UpdateDropdown()
        {
            m_dropdown.ClearOptions();
            m_dropdown.AddOptions(m_availableServers.Select(server => new TMP_Dropdown.OptionData() {text = server.Name}).ToList());

            string serverURL = PlayerPrefs.HasKey(m_prefsID) ? PlayerPrefs.GetString(m_prefsID) : string.Empty;
            int currentServer = 0;

            if (!string.IsNullOrEmpty(serverURL)) {
                // For example, if the stored URL belongs to the third listed server, its option
                // index 2 is chosen. With no stored URL or no match, index 0 is used.
                var previousServer = m_availableServers.FirstOrDefault(server => server?.Url == serverURL);
                var dropdownOption = m_dropdown.options.FirstOrDefault(x => x.text == previousServer?.Name);
                if (dropdownOption != null) {
                    currentServer = m_dropdown.options.IndexOf(dropdownOption);
                }
            }

            m_dropdown.value = currentServer;
            // Setting value raises onValueChanged only when the index changes. This direct call
            // applies the selection even when the index stays the same. When the index does
            // change, the handler runs twice.
            OnDropdownValueChanged(currentServer);

            // An open list is built when it is shown, so it is closed and reopened after 100 ms to
            // display the new options.
            if (m_dropdown.IsExpanded) {
                m_dropdown.Hide();
                await Task.Delay(100);
                m_dropdown.Show();
            }
        }
    }
}
