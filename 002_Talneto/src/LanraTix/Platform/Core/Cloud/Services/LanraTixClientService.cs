/*
 * Wraps one server connection and starts a real-time hub once a sign-in succeeds. IsConnected and
 * Client are both derived from Connection, so assigning or clearing it changes the connected state
 * at once. Every login method goes through Login, which refuses to run while disconnected and, on
 * Success, builds a new HubConnection on the posts hub under the client's base URL. When the hub
 * reports an error, a new hub is built after a short delay, and a retry counter is passed to the
 * next attempt.
 */
using System;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud.Api;
using Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.Hubs;
using Talneto.LanraTix.Platform.Unity.Utils;
using Best.SignalR;

namespace Talneto.LanraTix.Platform.Core.Cloud.Services
{
	internal sealed class LanraTixClientService
	{
		public bool IsConnected => Client != null;
		public OpenApiRestClient Client => Connection?.Api;
		public LanraTixConnection Connection { get; set; }
		
		public HubConnection Hub { get; private set; }

		/// <summary>
		/// Only absolute http or https URLs are accepted; any other URL returns InvalidServerUrl
		/// and leaves the current Connection untouched. Trailing backslashes are removed before the
		/// connection is built.
		/// </summary>
		public async Task<ConnectResult> Connect(string url)
		{
			if(!Uri.IsWellFormedUriString(url, UriKind.Absolute))
				return ConnectResult.InvalidServerUrl;
			Uri uri = new(url, UriKind.Absolute);
			if( (uri.Scheme != Uri.UriSchemeHttps) && (uri.Scheme != Uri.UriSchemeHttp))
				return ConnectResult.InvalidServerUrl;
			Connection = new LanraTixConnection(url.TrimEnd('\\'));
			return await Connection.TryConnect();
		}

		/// <summary>
		/// Connection is cleared before the hub close starts, so IsConnected is already false by
		/// then; Hub itself stays assigned.
		/// </summary>
		public void Disconnect()
		{
			Connection = null;
			Hub?.StartClose();
		}

		public Task<SignInResult> UserAuthorizeLogin(Func<Uri, Task<string>> getCode, System.Threading.CancellationToken ct)
			=> Login(() => Connection.UserAuthorizeLogin(getCode, ct));

		public Task<SignInResult> PincodeLogin(string userName, string pincode)
			=> Login(() => Connection.PincodeLogin(userName, pincode, ct: default));

		public Task<SignInResult> PasswordLogin(string email, string password) => Login(() => Connection.PasswordLogin(email, password));

		public void SetPincode(string userName, string pincode) => Connection.SetPincode(userName, pincode);
		
		public bool UseDeviceCodeFlow()
		{
			if (IsConnected == false)
				return false;
			return Connection.UseDeviceCodeFlow();
		}

		public bool TryGetDeviceCodeFlowMessage(out string message)
		{
			message = Connection?.DeviceCodeFlowMessage;
			if (IsConnected == false)
				return false;
			return string.IsNullOrEmpty(message) == false;
		}

		private async Task<SignInResult> Login(Func<Task<SignInResult>> login)
		{
			if (IsConnected == false)
			{
				return SignInResult.NoConnection;
			}

			var loginResult = await login.Invoke();
			if (loginResult is SignInResult.Success)
			{
				StartSignalR();
			}
			return loginResult;
		}

		/// <summary>
		/// Each call replaces Hub with a fresh connection. Retry trace: the first call has
		/// tryAmount 1, and an error logs try 1 and passes 2 on; the call with 5 logs try 5, raises
		/// the count to 6 and stops, so one chain makes at most five attempts.
		/// </summary>
		void StartSignalR(int tryAmount = 1)
		{
			// Setup hub
			var options = new HubOptions()
			{
				SkipNegotiation = false
			};
			var protocol = new JsonProtocol(new JsonEncoder());
			Hub = new HubConnection(new Uri(Client.BaseUrl + "/hubs/posts"), protocol, options);
			Hub.AuthenticationProvider = new HeaderAuthenticator(Hub, Client.RestClient);
			Hub.OnConnected += _ =>
			{
				DebugTools.Log("Hub Connected");
			};
			Hub.OnError += async(_, error) =>
			{
				DebugTools.LogError($"Retry (try {tryAmount++}) because of error: {error}");
				if (tryAmount > 5) return;
	            await Task.Delay(100);
				StartSignalR(tryAmount);
			};
			Hub.OnClosed += _ =>
			{
				DebugTools.Log("Hub Closed");
			};
			Hub.StartConnect();
		}
	}
}
