// Stand-in cloud's server and account endpoints: isAlive and config (what the client reads to accept a server and find
// its sign-in), the started user's account, picture and avatar, and the licence endpoints, which always refuse (403).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CloudServer
{
    public sealed class Accounts
    {
        private const string Collection = "accounts";
        private readonly CloudHost m_server;

        public Accounts(CloudHost server)
        {
            m_server = server;
            // The id follows from the e-mail, so a restarted server (and the client's kept sign-ins) know the same user.
            Id = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(server.UserEmail.ToLowerInvariant()))).ToString();
            if (server.Store.Get(Collection, Id) == null)
                server.Store.Put(Collection, Id, new JsonObject
                {
                    ["Id"] = Id, ["Deactivated"] = false, ["Name"] = server.UserName, ["Email"] = server.UserEmail, ["Company"] = "",
                    ["JobTitle"] = "", ["Roles"] = new JsonArray(), ["RolesDescription"] = "", ["Country"] = "", ["RegistrationDate"] = Http.Now()
                });
        }

        public string Id { get; }

        public JsonObject Me => m_server.Store.Get(Collection, Id);

        public bool Deleted => (bool?)Me["Deactivated"] == true;

        /// <summary>The account holds the role from now on (Admin: an administrator).</summary>
        public void Grant(string role)
        {
            var me = Me;
            me["Roles"]!.AsArray().Add(role);
            m_server.Store.Put(Collection, Id, me);
        }

        /// <summary>The account as a member or user model (Id, Name).</summary>
        public JsonObject User => new() { ["Id"] = Id, ["Name"] = (string)Me["Name"] };

        public void Map(WebApplication app)
        {
            app.MapGet("/api/v2/isAlive", () => Http.Json(new JsonObject
            {
                ["Name"] = "LanraTix cloud stand-in", ["ApplicationName"] = "CloudServer", ["Version"] = "2.0.0", ["Env"] = "local",
                ["BuildDate"] = "2026-01-01"
            }));
            app.MapGet("/api/v2/config", (HttpRequest r) => Http.Json(new JsonObject
            {
                ["AzureAdB2C"] = new JsonObject
                {
                    ["AuthorityV2"] = Http.Base(r), ["ClientId"] = "lanratix", ["Scopes"] = new JsonArray("openid", "offline_access")
                },
                ["XrLoginFlow"] = m_server.LoginFlow
            }));
            app.Map("/api/v2/License/{**rest}", () => Results.StatusCode(403));

            var a = app.MapGroup("/api/v2/Accounts");
            a.MapGet("/me", () => Deleted ? Results.NotFound() : Http.Json(Me));
            a.MapGet("/{id}", (string id) => Http.JsonOr404(Is(id) ? User : null));
            a.MapGet("/email/{email}", (string email) => Http.JsonOr404(string.Equals(email, (string)Me["Email"], StringComparison.OrdinalIgnoreCase) ? User : null));
            a.MapDelete("/{id}", (string id) =>
            {
                if (!Is(id)) return Results.NotFound();
                var me = Me;
                me["Deactivated"] = true;
                m_server.Store.Put(Collection, Id, me);
                m_server.Store.DeleteBlob(Picture);
                m_server.Store.Delete("avatars", Id);
                m_server.Identity.RevokeAll();
                return Results.NoContent();
            });
            a.MapGet("/{id}/picture", (string id) => Is(id) ? Http.Blob(m_server.Store.GetBlob(Picture)) : Results.NotFound());
            a.MapPost("/me/picture", async (HttpRequest r) =>
            {
                var file = (await Http.Files(r)).FirstOrDefault();
                if (file.data == null) return Results.BadRequest("no file");
                m_server.Store.PutBlob(Picture, file.type, file.data);
                return Http.Json(User);
            });
            a.MapDelete("/me/picture", () => m_server.Store.DeleteBlob(Picture) ? Results.NoContent() : Results.NotFound());
            a.MapGet("/avatar", () => Http.JsonOr404(m_server.Store.Get("avatars", Id)));
            a.MapGet("/{id}/avatar", (string id) => Http.JsonOr404(Is(id) ? m_server.Store.Get("avatars", Id) : null));
            a.MapPost("/avatar", async (HttpRequest r) =>
            {
                var avatar = Http.Merge(m_server.Store.Get("avatars", Id) ?? new JsonObject(), await Http.Object(r), "Id");
                avatar["Id"] = Id;
                avatar["TimeStamp"] = Http.Now();
                m_server.Store.Put("avatars", Id, avatar);
                return Http.Json(avatar);
            });
            a.MapDelete("/avatar", () => m_server.Store.Delete("avatars", Id) ? Results.NoContent() : Results.NotFound());
        }

        private string Picture => "accounts/" + Id + "/picture";

        private bool Is(string id) => !Deleted && (id == "me" || string.Equals(id, Id, StringComparison.OrdinalIgnoreCase));
    }
}
