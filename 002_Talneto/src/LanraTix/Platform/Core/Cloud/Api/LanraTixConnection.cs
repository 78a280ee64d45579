/*
 * Connects to one server and signs the user in with the identity provider that server names.
 * TryConnect must run first: it checks isAlive, reads the config (which can point Api at another
 * API server and sets the client id and scopes), and loads the OpenID discovery endpoints into
 * m_wellknown, which every sign-in path needs. All sign-ins run inside SignIn, which turns
 * exceptions into SignInResult values, and finish in TryRequestToken, which stores m_token and
 * m_tokenExpiry. SetAuthorization is handed to each RestClient; it refreshes the token when due
 * and sets the header from m_token. PincodeLogin and SetPincode keep and restore a sign-in in
 * PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Assets.Talneto.LanraTixPlatform.Platform.Core.Cloud.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.OAuth2;
using Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.Rest;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api
{
    /// <summary>
    /// The client's connection to one server: checks it (isAlive, config), finds its sign-in through the
    /// OpenID configuration of the configured authority, signs in (browser code flow with PKCE, device
    /// code flow, password, or a pincode that unlocks a sign-in kept on this device) and puts the access
    /// token, refreshed when due, on every REST call of Api.
    /// </summary>
    public sealed class LanraTixConnection
    {
        /// <summary>
        /// Sent both in the authorization request and in the code exchange; the two values have to
        /// match.
        /// </summary>
        private const string RedirectUri = "bzapp://signin";
        private const string DeviceCodeFlow = "DeviceCode";
        /// <summary>
        /// The full key also holds the server URL and the user name, so one user signed in to two
        /// servers keeps two separate records.
        /// </summary>
        private const string PincodeKeyPrefix = "LanraTixPincode|";
        /// <summary>
        /// After this many wrong pincodes in a row, the kept sign-in is deleted.
        /// </summary>
        private const int MaxPincodeTries = 3;

        private readonly string m_url;
        private BzConfigModel m_config;
        private Wellknown m_wellknown;
        private TokenResponse m_token;
        /// <summary>
        /// Set 60 seconds before the token really expires, so the refresh happens early.
        /// </summary>
        private DateTime m_tokenExpiry;

        public LanraTixConnection(string url)
        {
            // The trailing slash is removed because paths are appended with their own slash.
            m_url = url.TrimEnd('/');
        }

        public OpenApiRestClient Api { get; private set; }

        /// <summary>
        /// What the user is told to do while a device code sign-in waits; null otherwise.
        /// </summary>
        public string DeviceCodeFlowMessage { get; private set; }

        /// <summary>
        /// Falls back to a fixed client id, and to the openid and offline_access scopes, when the
        /// config gives none.
        /// </summary>
        private string ClientId => m_config?.AzureAdB2C?.ClientId ?? "lanratix";

        private string Scope => string.Join(" ", m_config?.AzureAdB2C?.Scopes ?? new[] { "openid", "offline_access" });

        public async Task<ConnectResult> TryConnect()
        {
            // Reports no internet before any request is made.
            if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
            {
                return ConnectResult.NoInternetConnection;
            }

            try
            {
                // Api is created before the checks below run; every failure path sets it back to
                // null.
                Api = CreateApi(m_url);
                var alive = await Api.LanraTix.GetIsAlive();
                // A server that answers without a name is not treated as one of ours.
                if (string.IsNullOrWhiteSpace(alive?.Name))
                {
                    return ConnectResult.InvalidServer;
                }

                m_config = await Api.LanraTix.GetConfig();
                if (!string.IsNullOrWhiteSpace(m_config?.ApiServer))
                {
                    // From here on, Api, the fallback authority and PincodeKey all use the API
                    // server named in the config.
                    Api = CreateApi(m_config.ApiServer.TrimEnd('/'));
                }

                // Authority order: AuthorityV2, then Authority, then the current API base URL.
                var authority = m_config?.AzureAdB2C?.AuthorityV2 ?? m_config?.AzureAdB2C?.Authority ?? Api.BaseUrl;
                // A failure status makes SendJson throw RestException, which becomes InvalidServer
                // below.
                var discovery = await SendJson(new HttpRequestMessage(HttpMethod.Get, authority.TrimEnd('/') + "/.well-known/openid-configuration"), default);
                // Missing keys are left null; a missing device authorization endpoint turns the
                // device code flow off.
                m_wellknown = new Wellknown
                {
                    AuthorizationEndpoint = (string)discovery["authorization_endpoint"],
                    TokenEndpoint = (string)discovery["token_endpoint"],
                    DeviceAuthorizationEndpoint = (string)discovery["device_authorization_endpoint"]
                };
                return ConnectResult.Success;
            }
            catch (RestException e)
            {
                Api = null;
                // 426 Upgrade Required asks for a client update; every other status means the
                // server is not usable.
                return e.StatusCode == System.Net.HttpStatusCode.UpgradeRequired ? ConnectResult.UpdateRequired : ConnectResult.InvalidServer;
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException)
            {
                Api = null;
                return ConnectResult.ServerConnectFailed;
            }
            catch (JsonException)
            {
                Api = null;
                return ConnectResult.InvalidServer;
            }
        }

        public bool UseDeviceCodeFlow()
        {
            // Requires both a device endpoint from discovery and the config's login flow set to
            // DeviceCode, compared without regard to case.
            return !string.IsNullOrEmpty(m_wellknown?.DeviceAuthorizationEndpoint) &&
                   string.Equals(m_config?.XrLoginFlow, DeviceCodeFlow, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Device code flow when the server asks for it, else the code flow: getCode shows the
        /// authorization page and returns the code its redirect to RedirectUri carries.
        /// </summary>
        public Task<SignInResult> UserAuthorizeLogin(Func<Uri, Task<string>> getCode, CancellationToken ct)
        {
            return SignIn(async () => UseDeviceCodeFlow() ? await DeviceCodeLogin(ct) : await CodeLogin(getCode, ct), ct);
        }

        public Task<SignInResult> PasswordLogin(string email, string password)
        {
            // The password grant runs without a cancellation token.
            return SignIn(() => RequestToken(new Dictionary<string, string>
            {
                ["grant_type"] = "password", ["username"] = email, ["password"] = password
            }, default), default);
        }

        /// <summary>
        /// Signs in again with the sign-in SetPincode kept for this user; a wrong pincode counts as a try
        /// and the last failed try forgets the kept sign-in.
        /// </summary>
        public Task<SignInResult> PincodeLogin(string userName, string pincode, CancellationToken ct)
        {
            return SignIn(async () =>
            {
                var key = PincodeKey(userName);
                // A missing record, for this server and user, gives UserNotFound.
                var stored = PlayerPrefs.GetString(key, null);
                if (string.IsNullOrEmpty(stored))
                {
                    return SignInResult.UserNotFound;
                }

                var record = JObject.Parse(stored);
                // Decrypt returns null when the pincode does not reproduce the stored check value.
                var kept = Decrypt(record, pincode);
                if (kept == null)
                {
                    // Worked example, starting from tries 0: the first wrong pincode stores 1 and
                    // returns InvalidPincode; the second stores 2 and returns
                    // InvalidPincodeLastTry; the third reaches 3, deletes the record and returns
                    // InvalidPincodeReset.
                    var tries = (int)record["tries"] + 1;
                    if (tries >= MaxPincodeTries)
                    {
                        PlayerPrefs.DeleteKey(key);
                        return SignInResult.InvalidPincodeReset;
                    }

                    record["tries"] = tries;
                    PlayerPrefs.SetString(key, record.ToString(Formatting.None));
                    return tries == MaxPincodeTries - 1 ? SignInResult.InvalidPincodeLastTry : SignInResult.InvalidPincode;
                }

                var token = JObject.Parse(kept);
                // When a refresh token was kept, it is used and the stored expiry is not
                // consulted.
                var refreshToken = (string)token["refresh"];
                var expiry = (DateTime)token["expiry"];
                SignInResult result;
                if (refreshToken != null)
                {
                    result = await RequestToken(new Dictionary<string, string>
                    {
                        ["grant_type"] = "refresh_token", ["refresh_token"] = refreshToken
                    }, ct);
                }
                else if (DateTime.UtcNow < expiry)
                {
                    m_token = new TokenResponse { AccessToken = (string)token["access"] };
                    m_tokenExpiry = expiry;
                    result = SignInResult.Success;
                }
                else
                {
                    return SignInResult.TokenExpired;
                }

                if (result == SignInResult.Success)
                {
                    // Saves the record again with the new token, a fresh salt and IV, and tries
                    // reset to 0.
                    SetPincode(userName, pincode);
                }

                // A refused refresh is reported as TokenExpired, the same as an access token that
                // has run out.
                return result == SignInResult.SignInFailed ? SignInResult.TokenExpired : result;
            }, ct);
        }

        /// <summary>
        /// Keeps the current sign-in (its refresh token, else its access token until it expires) on this
        /// device, encrypted with the pincode.
        /// </summary>
        public void SetPincode(string userName, string pincode)
        {
            // Throws InvalidOperationException when there is no signed-in token to keep.
            if (m_token?.AccessToken == null)
            {
                throw new InvalidOperationException("Not signed in");
            }

            // A new 16-byte salt on every save gives a different key even for the same pincode.
            var salt = RandomNumberGenerator.GetBytes(16);
            var (key, check) = DeriveKeys(pincode, salt);
            // Aes.Create makes a random IV, which is used for encryption and stored next to the
            // cipher text; the random key it also makes is replaced by the derived key.
            using var aes = Aes.Create();
            aes.Key = key;
            var token = new JObject { ["refresh"] = m_token.RefreshToken, ["access"] = m_token.AccessToken, ["expiry"] = m_tokenExpiry };
            // CBC with the default PKCS7 padding, the same mode Decrypt uses.
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(token.ToString(Formatting.None)), aes.IV);
            var record = new JObject
            {
                ["salt"] = Convert.ToBase64String(salt), ["check"] = Convert.ToBase64String(check),
                ["iv"] = Convert.ToBase64String(aes.IV), ["token"] = Convert.ToBase64String(cipher), ["tries"] = 0
            };
            PlayerPrefs.SetString(PincodeKey(userName), record.ToString(Formatting.None));
            // Save writes PlayerPrefs to storage right away.
            PlayerPrefs.Save();
        }

        private OpenApiRestClient CreateApi(string url)
        {
            // Every client made here, including the one for the config's API server, goes through
            // SetAuthorization.
            return new OpenApiRestClient(url, new RestClient(url, SetAuthorization));
        }

        private async Task SetAuthorization(SetRequestHeader setter)
        {
            // Refreshes only when a refresh token exists and the early expiry has passed. The
            // result is not checked; if the refresh is refused, m_token stays as it was and its
            // access token is sent.
            if (m_token?.RefreshToken != null && DateTime.UtcNow >= m_tokenExpiry)
            {
                await RequestToken(new Dictionary<string, string>
                {
                    ["grant_type"] = "refresh_token", ["refresh_token"] = m_token.RefreshToken
                }, default);
            }

            setter(Authorization.Header, Authorization.CreateHeader(m_token?.AccessToken));
        }

        private async Task<SignInResult> CodeLogin(Func<Uri, Task<string>> getCode, CancellationToken ct)
        {
            // 32 random bytes make a 43-character verifier; the challenge is its SHA-256 hash in
            // base64url form, which is what the S256 method expects.
            var verifier = Base64Url(RandomNumberGenerator.GetBytes(32));
            var challenge = Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)));
            // Uses "&" when the authorization endpoint already carries a query string.
            var uri = new Uri(m_wellknown.AuthorizationEndpoint + (m_wellknown.AuthorizationEndpoint.Contains('?') ? "&" : "?") +
                              $"response_type=code&client_id={Uri.EscapeDataString(ClientId)}&redirect_uri={Uri.EscapeDataString(RedirectUri)}" +
                              $"&scope={Uri.EscapeDataString(Scope)}&code_challenge={challenge}&code_challenge_method=S256");
            var code = await getCode(uri);
            // Cancellation, or an empty code from getCode, gives Cancelled without asking the
            // token endpoint.
            if (ct.IsCancellationRequested || string.IsNullOrEmpty(code))
            {
                return SignInResult.Cancelled;
            }

            return await RequestToken(new Dictionary<string, string>
            {
                ["grant_type"] = "authorization_code", ["code"] = code, ["redirect_uri"] = RedirectUri, ["code_verifier"] = verifier
            }, ct);
        }

        private async Task<SignInResult> DeviceCodeLogin(CancellationToken ct)
        {
            // A failure status throws RestException from SendJson.
            var json = await SendJson(new HttpRequestMessage(HttpMethod.Post, m_wellknown.DeviceAuthorizationEndpoint)
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string> { ["client_id"] = ClientId, ["scope"] = Scope })
            }, ct);
            var device = new DeviceCodeResponse
            {
                DeviceCode = (string)json["device_code"], UserCode = (string)json["user_code"],
                VerificationUri = (string)json["verification_uri"], Message = (string)json["message"],
                ExpiresIn = (int?)json["expires_in"] ?? 900, Interval = (int?)json["interval"] ?? 5
            };
            DeviceCodeFlowMessage = device.Message ?? $"Go to {device.VerificationUri} and enter the code {device.UserCode}";
            try
            {
                // The polling interval is at least one second.
                var interval = Math.Max(1, device.Interval);
                var deadline = DateTime.UtcNow.AddSeconds(device.ExpiresIn);
                while (DateTime.UtcNow < deadline)
                {
                    // Cancelling ct ends the wait with OperationCanceledException, which SignIn
                    // turns into Cancelled.
                    await Task.Delay(TimeSpan.FromSeconds(interval), ct);
                    var error = await TryRequestToken(new Dictionary<string, string>
                    {
                        ["grant_type"] = "urn:ietf:params:oauth:grant-type:device_code", ["device_code"] = device.DeviceCode
                    }, ct);
                    switch (error?.Error)
                    {
                        case null: return SignInResult.Success;
                        case "authorization_pending": break;
                        // Each slow_down adds 5 seconds for the rest of the polling: 5, then 10,
                        // then 15.
                        case "slow_down": interval += 5; break;
                        case "access_denied": return SignInResult.Cancelled;
                        case "expired_token": return SignInResult.Timeout;
                        default: return SignInResult.SignInFailed;
                    }
                }

                return SignInResult.Timeout;
            }
            finally
            {
                // Clears the message on every way out, whether by return, error or cancellation.
                DeviceCodeFlowMessage = null;
            }
        }

        private async Task<SignInResult> RequestToken(Dictionary<string, string> form, CancellationToken ct)
        {
            // Keeps only whether an error came back and discards its details.
            return await TryRequestToken(form, ct) == null ? SignInResult.Success : SignInResult.SignInFailed;
        }

        /// <summary>
        /// Asks the token endpoint for a token and keeps it; the server's error when it refuses.
        /// </summary>
        private async Task<ErrorResponse> TryRequestToken(Dictionary<string, string> form, CancellationToken ct)
        {
            // Adds client_id to the caller's dictionary itself.
            form["client_id"] = ClientId;
            using var request = new HttpRequestMessage(HttpMethod.Post, m_wellknown.TokenEndpoint) { Content = new FormUrlEncodedContent(form) };
            using var response = await RestClient.SendRequest(request, ct);
            var body = await response.Content.ReadAsStringAsync();
            // An empty body becomes an empty object, so the error falls back to the status code's
            // name, such as "BadRequest".
            var json = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
            if (!response.IsSuccessStatusCode || json["access_token"] == null)
            {
                return new ErrorResponse { Error = (string)json["error"] ?? response.StatusCode.ToString(), ErrorDescription = (string)json["error_description"] };
            }

            m_token = new TokenResponse
            {
                AccessToken = (string)json["access_token"], IdToken = (string)json["id_token"], TokenType = (string)json["token_type"],
                RefreshToken = (string)json["refresh_token"] ?? m_token?.RefreshToken, ExpiresIn = (int?)json["expires_in"] ?? 3600
            };
            // Example: expires_in 3600 gives an expiry 3540 seconds from now.
            m_tokenExpiry = DateTime.UtcNow.AddSeconds(m_token.ExpiresIn - 60);
            return null;
        }

        private static async Task<SignInResult> SignIn(Func<Task<SignInResult>> signIn, CancellationToken ct)
        {
            try
            {
                return await signIn();
            }
            catch (OperationCanceledException)
            {
                // Cancellation through ct gives Cancelled; any other cancellation, such as an
                // HttpClient timeout, gives Timeout.
                return ct.IsCancellationRequested ? SignInResult.Cancelled : SignInResult.Timeout;
            }
            catch (HttpRequestException)
            {
                return SignInResult.NoConnection;
            }
            catch (JsonException)
            {
                // Covers bad JSON from the token endpoint and from a stored pincode record.
                return SignInResult.TokenFailed;
            }
        }

        private static async Task<JObject> SendJson(HttpRequestMessage request, CancellationToken ct)
        {
            using (request)
            using (var response = await RestClient.SendRequest(request, ct))
            {
                if (!response.IsSuccessStatusCode)
                {
                    // Carries the status and URI, which TryConnect uses to choose its result.
                    throw new RestException(response.StatusCode, request.RequestUri);
                }

                return JObject.Parse(await response.Content.ReadAsStringAsync());
            }
        }

        private string PincodeKey(string userName)
        {
            // Uses the current API base URL when connected, and m_url otherwise.
            return PincodeKeyPrefix + (Api?.BaseUrl ?? m_url) + "|" + userName;
        }

        private static string Decrypt(JObject record, string pincode)
        {
            var (key, check) = DeriveKeys(pincode, Convert.FromBase64String((string)record["salt"]));
            // FixedTimeEquals takes the same time whatever the bytes are, and a mismatch means a
            // wrong pincode.
            if (!CryptographicOperations.FixedTimeEquals(check, Convert.FromBase64String((string)record["check"])))
            {
                return null;
            }

            using var aes = Aes.Create();
            aes.Key = key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String((string)record["token"]), Convert.FromBase64String((string)record["iv"])));
        }

        private static (byte[] key, byte[] check) DeriveKeys(string pincode, byte[] salt)
        {
            // PBKDF2 with SHA-256 and 100000 iterations produces 48 bytes; a null pincode is
            // treated as empty.
            var bytes = Rfc2898DeriveBytes.Pbkdf2(pincode ?? string.Empty, salt, 100000, HashAlgorithmName.SHA256, 48);
            // The first 32 bytes are the AES-256 key and the last 16 are the check value.
            return (bytes.Take(32).ToArray(), bytes.Skip(32).ToArray());
        }

        private static string Base64Url(byte[] bytes)
        {
            // Base64url without padding. Example: "ab+/==" becomes "ab-_".
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
