/*
 * Coordinates connecting to a server, signing in, and a list of recent sign-ins kept in
 * PlayerPrefs. A LanraTixClientService owns the connection, and the CloudAccountService is built
 * on it. Initialize must then create the project layer before a successful sign-in, SignOut,
 * SetActiveProject or Reset, because all of these use it. Every sign-in path goes through
 * DoSignIn, which checks reachability, runs the login, loads the current account, puts it at the
 * front of the recent list and opens the project hub connection. The list of discovered servers is
 * cached after the first successful fetch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Assets.Talneto.LanraTix.Platform.Unity.Services.Models;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts.Services;
using Talneto.LanraTix.Platform.Core.Cloud.Accounts;
using Talneto.LanraTix.Platform.Core.Cloud.Projects;
using Talneto.LanraTix.Platform.Core.Cloud.Repository;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Cloud.Infrastructure;
using Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.Rest;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTixPlatform.Platform.Core.Cloud.Infrastructure;
using Talneto.LanraTixPlatform.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Platform.Unity.Settings;
using Talneto.LanraTixPlatform.Systems.ServerSelection;
using Newtonsoft.Json;
using UnityEngine;
using Talneto.LanraTix.Platform.Core.Cloud.Api;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Zenject;
using Application = UnityEngine.Application;
using JsonSerializer = Talneto.LanraTix.Platform.Core.Cloud.Repository.JsonSerializer;

namespace Talneto.LanraTix.Platform.Core.Cloud.Services
{
    public sealed class LanraTixCloudService : ILanraTixCloudService, Core.Services.Interfaces.IService
    {
        private IUserDefinedLoginServerCollection m_userDefinedLoginServerCollection;
        public LanraTixCloudService(VersionSettings versionSettings,
            IUserDefinedLoginServerCollection userDefinedLoginServerCollection,
            ISettingsService settings, IGenericPopupService genericPopupService)
        {
            m_userDefinedLoginServerCollection = userDefinedLoginServerCollection;
            m_versionSettings = versionSettings;
            m_genericPopupService = genericPopupService;
            // Prefixing with the app name keeps the recent sign-in list apart from that of other
            // apps that share player prefs. The product name is read from Application, since this service is
            // made before AppManager copies it into ApplicationConstants.AppName.
            LastLoginsKey = Application.productName + "BzLastLogins";
            // Sets the process-wide HTTP user agent: for example, product Demo, label Desktop and
            // version 1.0 give "Demo Desktop/1.0".
            Best.HTTP.Shared.HTTPManager.UserAgent = Application.productName + " " + settings.GetClientLabel() + "/" +
                                                     Application.version;
            m_client = new LanraTixClientService();
            m_account = new CloudAccountService(m_client);
            // Replaces Newtonsoft's global default settings, so any JsonConvert call in the
            // process that passes no settings uses these.
            JsonConvert.DefaultSettings = LanraTixJsonSettings.CreateDefaultSettings;
            // This must come after LastLoginsKey is assigned, because loading reads that key.
            LoadLastLogins();
        }


        /// <summary>
        /// Cache for DiscoverServers; it stays null until a fetch returns a non-null list.
        /// </summary>
        IReadOnlyList<LanraTixServer> m_servers;

        private readonly VersionSettings m_versionSettings;
        private readonly IGenericPopupService m_genericPopupService;
        private readonly string LastLoginsKey;

        private readonly LanraTixClientService m_client;
        private CloudProjects m_projects;
        private readonly CloudAccountService m_account;

        /// <summary>
        /// m_projects stays null until this runs.
        /// </summary>
        public void Initialize(IProjectService projectService)
        {
            var repoService = new RepositoryService(this, m_client, m_genericPopupService);
            m_projects = new CloudProjects(m_client, m_account, repoService, projectService);
        }

        public ICloudAccountService Account => m_account;
        public ICloudProjects Projects => m_projects;
        public OpenApiRestClient Api => m_client.Client;

        public List<SignInRecord> LastLogins { get; private set; }

        public List<SignInRecord> GetLastLogins()
        {
            return LastLogins;
        }

        public bool Connected => m_client.IsConnected;
        public LanraTixServer ConnectedServer { get; private set; }
        public bool UseDeviceCodeFlow => m_client.UseDeviceCodeFlow();

        public bool TryGetDeviceCodeFlowMessage(out string message)
        {
            return m_client.TryGetDeviceCodeFlowMessage(out message);
        }

        /// <summary>
        /// Finds the connected server by its Name among the servers the user added. It returns
        /// false with a null result when no server is connected or none matches.
        /// </summary>
        public bool IsUserAddedServer(out UserDefinedServer userDefinedServer)
        {
            userDefinedServer = null;
            if(ConnectedServer != null)
            {
                userDefinedServer = m_userDefinedLoginServerCollection.GetServer(ConnectedServer.Name); 
            }
            return userDefinedServer != null;
        }

        /// <summary>
        /// Writes an empty string instead of deleting the key; LoadLastLogins reads blank text as
        /// an empty list. Nothing happens when the key was never written.
        /// </summary>
        public void RemoveLastLogins()
        {
            if (PlayerPrefs.HasKey(LastLoginsKey))
            {
                PlayerPrefs.SetString(LastLoginsKey, string.Empty);
                PlayerPrefs.Save();
                LastLogins = new List<SignInRecord>();
            }
        }

        /// <summary>
        /// A record matches on account identifier plus server name. The record is removed and the
        /// list saved only when the key already exists; otherwise the in-memory list is left as it
        /// is.
        /// </summary>
        public void RemoveSpecificLogin(SignInRecord signInInfo)
        {
            var alreadyAddedInstance = LastLogins.FirstOrDefault(x =>
                x.AccountIdentifier == signInInfo.AccountIdentifier && x.ServerName == signInInfo.ServerName);
            if (PlayerPrefs.HasKey(LastLoginsKey) && alreadyAddedInstance != null)
            {
                LastLogins.Remove(alreadyAddedInstance);
                var json = JsonSerializer.Serialize(LastLogins);
                PlayerPrefs.SetString(LastLoginsKey, json);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// A missing key, blank text, unreadable JSON or a null result all give an empty list, so
        /// LastLogins is never null after construction.
        /// </summary>
        private void LoadLastLogins()
        {
            List<SignInRecord> lastLogins = null;
            if (PlayerPrefs.HasKey(LastLoginsKey))
            {
                try
                {
                    var lastLoginsStr = PlayerPrefs.GetString(LastLoginsKey);
                    if (string.IsNullOrWhiteSpace(lastLoginsStr) == false)
                    {
                        lastLogins = JsonSerializer.Deserialize<List<SignInRecord>>(lastLoginsStr);
                    }
                }
                catch (Exception ex)
                {
                    DebugTools.LogError($"Failed loading last logins: {ex}");
                }
            }

            LastLogins = lastLogins ?? new List<SignInRecord>();
        }

        /// <summary>
        /// Keeps one record per account and server, with the most recent first: if [A, B] is stored
        /// and B signs in again, the list becomes [B (new), A]. The whole list is written to
        /// PlayerPrefs again each time.
        /// </summary>
        private void SaveLastLogins(SignInRecord newSignin)
        {
            var alreadyAddedInstance = LastLogins.FirstOrDefault(x =>
                x.AccountIdentifier == newSignin.AccountIdentifier && x.ServerName == newSignin.ServerName);
            if (alreadyAddedInstance != null)
            {
                LastLogins.Remove(alreadyAddedInstance);
            }

            LastLogins.Insert(0, newSignin);
            var json = JsonSerializer.Serialize(LastLogins);
            PlayerPrefs.SetString(LastLoginsKey, json);
            PlayerPrefs.Save();
        }

        public Task<SignInResult> PasswordSignIn(string email, string password)
            => DoSignIn(x => x.PasswordLogin(email, password));

        public Task<SignInResult> PincodeSignIn(string email, string pincode)
            => DoSignIn(x => x.PincodeLogin(email, pincode));

        /// <summary>
        /// When no account is loaded, it signs in with the fixed pincode pair that
        /// AuthorizationCodeLogin stores when rememberMe is set. Otherwise a failed alive check, or
        /// one with no name, gives NoConnection, and a failed GetMe or a blank Id gives
        /// TokenExpired. That second path skips DoSignIn, so it raises no LoginAttempted, does not
        /// update the recent list and does not reconnect the project hub.
        /// </summary>
        public async Task<SignInResult> Reconnect()
        {
            if (m_client.IsConnected == false || Application.internetReachability == NetworkReachability.NotReachable)
            {
                return SignInResult.NoConnection;
            }

            if(m_account.Current == null)
            {
                return await DoSignIn(x => x.PincodeLogin("local", "0000"));
            }

            IsAliveModel isAliveResult;
            try
            {
                isAliveResult = await m_client.Client.LanraTix.GetIsAlive();
            }
            catch
            {
                isAliveResult = null;
            }
            if(string.IsNullOrWhiteSpace(isAliveResult?.Name))
            {
                return SignInResult.NoConnection;
            }
            try
            {
                m_account.Current = await m_client.Client.Accounts.GetMe();
            }
            catch
            {
                m_account.Current = null;
            }
            
            if(string.IsNullOrWhiteSpace(m_account.Current?.Id))
            {
                return SignInResult.TokenExpired;
            }
            return SignInResult.Success;
        }

        public bool IsRegisteredUser() => !string.IsNullOrEmpty(Account.Current?.Id);

        /// <summary>
        /// Returns only the host of the base URL, without scheme, port or path; it returns null
        /// when not connected.
        /// </summary>
        public string GetWorkSpace() => Api == null ? null : new Uri(Api.BaseUrl).Host;

        /// <summary>
        /// Clears the server and the current account before dropping the connection; Initialize
        /// must have run first.
        /// </summary>
        public void SignOut()
        {
            m_projects.DisconnectSignalR();
            ConnectedServer = null;
            Account.Current = null;
            m_client.Disconnect();
        }

        /// <summary>
        /// When rememberMe is set, a successful login stores the fixed pincode pair that Reconnect
        /// uses later when no account is loaded.
        /// </summary>
        public async Task<SignInResult> AuthorizationCodeLogin(Func<Uri, Task<string>> getCode, bool rememberMe,
            System.Threading.CancellationToken ct)
        {
            var result = await DoSignIn(x => x.UserAuthorizeLogin(getCode, ct));
            if (rememberMe && result == SignInResult.Success)
            {
                m_client.SetPincode("local", "0000");
            }

            return result;
        }

        /// <summary>
        /// Any existing connection is dropped first, so a failed attempt leaves the service
        /// disconnected. On success, the Url of the server passed in is overwritten with the
        /// client's base URL and that server becomes ConnectedServer. Exceptions are logged and
        /// reported as UnknownError.
        /// </summary>
        public async Task<ConnectResult> ConnectToLanraTix(LanraTixServer server)
        {
            if (m_client.IsConnected)
            {
                m_client.Disconnect();
            }

            try
            {
                var result = await m_client.Connect(server.Url);
                if (result == ConnectResult.Success)
                {
                    server.Url = m_client.Client.BaseUrl;
                    ConnectedServer = server;
                }

                return result;
            }
            catch (Exception ex)
            {
                DebugTools.LogException(ex);
                return ConnectResult.UnknownError;
            }
        }

        /// <summary>
        /// Only a successful fetch is cached. A null response or an exception returns an empty
        /// array, and the next call fetches again. Entries without a well-formed absolute URL are
        /// dropped, and the rest are sorted by Order.
        /// </summary>
        public async Task<IReadOnlyList<LanraTixServer>> DiscoverServers()
        {
            if (m_servers != null)
            {
                return m_servers;
            }

            try
            {
                using (var discover = new HttpRequestMessage(HttpMethod.Get,
                           $"https://discovery.example/api/getservers"))
                {
                    var serversContainer = await RestClient.SendJsonRequest<LanraTixServer[]>(discover, default);
                    if (serversContainer == null)
                    {
                        return Array.Empty<LanraTixServer>();
                    }

                    m_servers = serversContainer
                        .Where(x => Uri.IsWellFormedUriString(x.Url, UriKind.Absolute))
                        .OrderBy(x => x.Order)
                        .ToArray();
                    return m_servers;
                }
            }
            catch (Exception ex)
            {
                DebugTools.LogException(ex);
                return Array.Empty<LanraTixServer>();
            }
        }

        /// <summary>
        /// Raised with the raw login result for each attempt that reaches the login call; the early
        /// NoConnection returns do not raise it.
        /// </summary>
        public event Action<SignInResult> LoginAttempted;

        /// <summary>
        /// The login can report Success while the following GetMe fails; in that case listeners
        /// have already seen Success, but the caller gets SignInFailed. Only an account with an Id
        /// is saved to the recent list, with the client's base URL stored as ServerName, and the
        /// project hub connects after that. Any exception in these steps becomes Unknown.
        /// </summary>
        private async Task<SignInResult> DoSignIn(Func<LanraTixClientService, Task<SignInResult>> doLogin)
        {
            if (m_client.IsConnected == false)
            {
                return SignInResult.NoConnection;
            }

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return SignInResult.NoConnection;
            }

            try
            {
                var loginResult = await doLogin(m_client);
                LoginAttempted?.Invoke(loginResult);

                if (loginResult != SignInResult.Success)
                {
                    return loginResult;
                }

                try
                {
                    m_account.Current = await m_client.Client.Accounts.GetMe();
                }
                catch
                {
                    m_account.Current = null;
                }

                if (string.IsNullOrEmpty(Account.Current?.Id))
                {
                    return SignInResult.SignInFailed;
                }

                SaveLastLogins(new SignInRecord
                {
                    ServerName = m_client.Client.BaseUrl,
                    AccountIdentifier = Account.Current.Id,
                    AccountName = Account.Current.Name,
                    SignInDate = DateTime.Now,
                    SignInRecordVersion = m_versionSettings.LoginSystemVersion
                });
                m_projects.ConnentSignalR();
                return SignInResult.Success;
            }
            catch (Exception ex)
            {
                DebugTools.LogException(ex);
                return SignInResult.Unknown;
            }
        }
        
        public bool SetActiveProject(IProject project)
        {
            return m_projects.OpenProjectAsync(project);
        }

        /// <summary>
        /// A canceled task while closing is expected and ignored; any other exception is logged and
        /// not rethrown.
        /// </summary>
        public void Reset()
        {
            try
            {
                m_projects.CloseProject();
            } catch (TaskCanceledException) {
                    // Just discard the exception.
            } catch (Exception e) {
                DebugTools.LogException(e);
            }
        }

        /// <summary>
        /// The pincode is stored under the current account's Id. Throws InvalidOperationException
        /// when there is no connection or no account is loaded.
        /// </summary>
        public void SetPincode(string pinCode)
        {
            if (m_client.IsConnected == false || Account.Current == null)
            {
                throw new InvalidOperationException("Not connected");
            }
            m_client.SetPincode(Account.Current.Id, pinCode);
        }
    }
}
