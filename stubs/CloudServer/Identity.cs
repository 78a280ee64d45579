// Stand-in for the cloud's sign-in (OpenID discovery, browser code flow with PKCE, device code flow, refresh and password
// grants): a plain stand-in that issues opaque tokens for the one user the server was started with. No real
// authentication: the browser flow consents at once, a device code is approved by opening its verification address
// (or at once with auto-approve), a password grant only checks the user name. Issued tokens are kept in the store.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;

namespace CloudServer
{
    public sealed class Identity
    {
        private const string Tokens = "tokens";
        private readonly CloudHost m_server;
        private readonly ConcurrentDictionary<string, (string challenge, string redirect)> m_codes = new();
        private readonly ConcurrentDictionary<string, Device> m_devices = new();

        private sealed class Device
        {
            public string UserCode;
            public DateTime Expires;
            public bool? Approved;
        }

        public Identity(CloudHost server) => m_server = server;

        /// <summary>Seconds an access token lives.</summary>
        public int TokenLifetime { get; set; } = 3600;

        /// <summary>Device codes are approved as soon as they are issued.</summary>
        public bool AutoApprove { get; set; }

        public bool IsValid(string accessToken)
        {
            var t = m_server.Store.Get(Tokens, accessToken);
            return t != null && (string)t["Kind"] == "access" && DateTime.Parse((string)t["Expires"]).ToUniversalTime() > DateTime.UtcNow;
        }

        public void RevokeAll() => m_server.Store.DeleteWhere(Tokens, _ => true);

        /// <summary>Approves (or denies) the device sign-in waiting with this user code; false when none waits.</summary>
        public bool Approve(string userCode, bool approve = true)
        {
            var device = m_devices.Values.FirstOrDefault(d => string.Equals(d.UserCode, userCode?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (device == null || device.Expires < DateTime.UtcNow) return false;
            device.Approved = approve;
            return true;
        }

        public void Map(WebApplication app)
        {
            app.MapGet("/.well-known/openid-configuration", (HttpRequest r) => Http.Json(new JsonObject
            {
                ["issuer"] = Http.Base(r), ["authorization_endpoint"] = Http.Base(r) + "/connect/authorize",
                ["token_endpoint"] = Http.Base(r) + "/connect/token", ["device_authorization_endpoint"] = Http.Base(r) + "/connect/deviceauthorization",
                ["response_types_supported"] = new JsonArray("code"), ["code_challenge_methods_supported"] = new JsonArray("S256"),
                ["grant_types_supported"] = new JsonArray("authorization_code", "refresh_token", "password", "urn:ietf:params:oauth:grant-type:device_code")
            }));
            app.MapGet("/connect/authorize", Authorize);
            app.MapPost("/connect/deviceauthorization", (HttpRequest r) => DeviceAuthorization(r));
            app.MapMethods("/device", new[] { "GET", "POST" }, Verify);
            app.MapPost("/connect/token", Token);
        }

        private IResult Authorize(HttpRequest r)
        {
            string redirect = r.Query["redirect_uri"], state = r.Query["state"];
            if (r.Query["response_type"] != "code" || string.IsNullOrEmpty(redirect))
                return Results.BadRequest("response_type=code and redirect_uri are required");
            var code = NewToken();
            m_codes[code] = (r.Query["code_challenge"], redirect);
            var target = QueryHelpers.AddQueryString(redirect, "code", code);
            return Results.Redirect(string.IsNullOrEmpty(state) ? target : QueryHelpers.AddQueryString(target, "state", state));
        }

        private IResult DeviceAuthorization(HttpRequest r)
        {
            var userCode = RandomNumberGenerator.GetString("BCDFGHJKLMNPQRSTVWXZ", 8);
            var deviceCode = NewToken();
            m_devices[deviceCode] = new Device { UserCode = userCode, Expires = DateTime.UtcNow.AddMinutes(10), Approved = AutoApprove ? true : null };
            var uri = Http.Base(r) + "/device";
            return Http.Json(new JsonObject
            {
                ["device_code"] = deviceCode, ["user_code"] = userCode, ["verification_uri"] = uri,
                ["verification_uri_complete"] = uri + "?user_code=" + userCode, ["expires_in"] = 600, ["interval"] = 1,
                ["message"] = $"Go to {uri} and enter the code {userCode}"
            });
        }

        /// <summary>The verification page: with a user_code it approves that sign-in (deny=true refuses it), else it asks for the code.</summary>
        private async Task<IResult> Verify(HttpRequest r)
        {
            string code = r.Query["user_code"];
            if (r.HasFormContentType) code ??= (await r.ReadFormAsync())["user_code"];
            if (string.IsNullOrEmpty(code))
                return Results.Content("<form method=\"post\"><input name=\"user_code\"><button>Sign in</button></form>", "text/html");
            var deny = string.Equals(r.Query["deny"], "true", StringComparison.OrdinalIgnoreCase);
            return Approve(code, !deny)
                ? Results.Text(deny ? "Sign-in refused." : $"Signed in as {m_server.UserEmail}. You can return to the app.")
                : Results.NotFound("Unknown or expired code.");
        }

        private async Task<IResult> Token(HttpRequest r)
        {
            if (!r.HasFormContentType) return Error("invalid_request");
            var f = await r.ReadFormAsync();
            if (m_server.Accounts.Deleted) return Error("invalid_grant");
            switch ((string)f["grant_type"])
            {
                case "authorization_code":
                    if (!m_codes.TryRemove(f["code"].ToString(), out var c) || c.redirect != f["redirect_uri"]) return Error("invalid_grant");
                    var verifier = f["code_verifier"].ToString();
                    // code_challenge_method is never read and a challenge is always checked as
                    // S256, whereas RFC 7636 treats a request with no method as plain.
                    if (!string.IsNullOrEmpty(c.challenge) && c.challenge != WebEncoders.Base64UrlEncode(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))))
                        return Error("invalid_grant");
                    return Issue(null);
                case "refresh_token":
                    var refresh = m_server.Store.Get(Tokens, f["refresh_token"]);
                    return refresh != null && (string)refresh["Kind"] == "refresh" ? Issue(f["refresh_token"]) : Error("invalid_grant");
                case "password":
                    return string.Equals(f["username"], m_server.UserEmail, StringComparison.OrdinalIgnoreCase) ? Issue(null) : Error("invalid_grant");
                case "urn:ietf:params:oauth:grant-type:device_code":
                    if (!m_devices.TryGetValue(f["device_code"].ToString(), out var d)) return Error("invalid_grant");
                    if (d.Expires < DateTime.UtcNow) return Error("expired_token");
                    if (d.Approved == null) return Error("authorization_pending");
                    m_devices.TryRemove(f["device_code"].ToString(), out _);
                    return d.Approved == true ? Issue(null) : Error("access_denied");
                default:
                    return Error("unsupported_grant_type");
            }
        }

        /// <summary>A new access token, with a new refresh token unless one is being used (it stays valid).</summary>
        private IResult Issue(string refresh)
        {
            var access = NewToken();
            m_server.Store.Put(Tokens, access, new JsonObject { ["Id"] = access, ["Kind"] = "access", ["Expires"] = DateTime.UtcNow.AddSeconds(TokenLifetime).ToString("o") });
            if (refresh == null)
            {
                refresh = NewToken();
                m_server.Store.Put(Tokens, refresh, new JsonObject { ["Id"] = refresh, ["Kind"] = "refresh" });
            }
            return Http.Json(new JsonObject
            {
                ["access_token"] = access, ["token_type"] = "Bearer", ["expires_in"] = TokenLifetime, ["refresh_token"] = refresh
            });
        }

        private static IResult Error(string error) => Http.Json(new JsonObject { ["error"] = error }, 400);

        private static string NewToken() => WebEncoders.Base64UrlEncode(RandomNumberGenerator.GetBytes(32));
    }
}
