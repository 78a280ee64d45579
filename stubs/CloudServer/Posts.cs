// Stand-in cloud's project timeline: posts (POST /api/v2/Posts/{projectId} with {Content, Tags}), files attached to a
// post (POST /api/v2/Posts/{projectId}/{postId}, multipart), the attachment listing Posts/{projectId}/files (search by
// content types or name parts) and an attachment's bytes (a thumbnail is the image itself).
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CloudServer
{
    public sealed class Posts
    {
        private const string Collection = "posts";
        private readonly CloudHost m_server;

        public Posts(CloudHost server) => m_server = server;

        public void Map(WebApplication app)
        {
            var store = m_server.Store;
            var g = app.MapGroup("/api/v2/Posts/{projectId}");
            g.MapPost("", async (string projectId, HttpRequest r) =>
            {
                if (m_server.Projects.Get(projectId) == null) return Results.NotFound();
                var sent = await Http.Object(r);
                var post = new JsonObject
                {
                    ["Id"] = Http.NewId(), ["ProjectId"] = projectId, ["Content"] = sent["Content"]?.DeepClone(), ["Tags"] = sent["Tags"]?.DeepClone(),
                    ["Author"] = m_server.Accounts.User, ["Created"] = Http.Now(), ["Attachments"] = new JsonArray()
                };
                store.Put(Collection, (string)post["Id"], post);
                return Http.Json(Out(r, post));
            });
            g.MapGet("", (string projectId, HttpRequest r) =>
                Http.Json(Http.Array(Http.Page(Of(projectId).OrderByDescending(p => (string)p["Created"]).Select(p => Out(r, p)), r))));
            g.MapGet("/files", (string projectId, HttpRequest r) => Http.Json(Http.Array(Http.Page(
                Of(projectId).OrderByDescending(p => (string)p["Created"]).SelectMany(p => Out(r, p)["Attachments"]!.AsArray().Select(a => a!.DeepClone()))
                    .Where(a => Http.Matches(r.Query["search"], (string)a["ContentType"], (string)a["FileName"])), r))));
            g.MapGet("/{id}", (string projectId, string id, HttpRequest r) => Http.JsonOr404(Post(projectId, id) is { } p ? Out(r, p) : null));
            g.MapDelete("/{id}", (string projectId, string id) =>
            {
                if (Post(projectId, id) == null) return Results.NotFound();
                store.Delete(Collection, id);
                store.DeleteBlobs(Key(projectId, id, ""));
                return Results.NoContent();
            });
            g.MapPost("/{id}", async (string projectId, string id, HttpRequest r) =>
            {
                var post = Post(projectId, id);
                if (post == null) return Results.NotFound();
                foreach (var f in await Http.Files(r))
                {
                    var attachment = new JsonObject { ["Id"] = Http.NewId(), ["PostId"] = id, ["ContentType"] = f.type, ["FileName"] = f.name };
                    store.PutBlob(Key(projectId, id, (string)attachment["Id"]), f.type, f.data);
                    post["Attachments"]!.AsArray().Add(attachment);
                }
                store.Put(Collection, id, post);
                return Http.Json(Out(r, post));
            });
            g.MapGet("/{id}/{attachmentId}", (string projectId, string id, string attachmentId) => Http.Blob(store.GetBlob(Key(projectId, id, attachmentId))));
            g.MapDelete("/{id}/{attachmentId}", (string projectId, string id, string attachmentId) =>
            {
                var post = Post(projectId, id);
                var attachments = post?["Attachments"]!.AsArray();
                var attachment = attachments?.FirstOrDefault(a => (string)a["Id"] == attachmentId);
                if (attachment == null) return Results.NotFound();
                attachments.Remove(attachment);
                store.Put(Collection, id, post);
                store.DeleteBlob(Key(projectId, id, attachmentId));
                return Results.NoContent();
            });
        }

        private static string Key(string projectId, string postId, string attachmentId) => Projects.Key(projectId, $"posts/{postId}/{attachmentId}");

        private System.Collections.Generic.IEnumerable<JsonObject> Of(string projectId) => m_server.Store.All(Collection, p => (string)p["ProjectId"] == projectId);

        private JsonObject Post(string projectId, string id) => m_server.Store.Get(Collection, id) is { } p && (string)p["ProjectId"] == projectId ? p : null;

        /// <summary>The post as answered: each attachment with its absolute download Url.</summary>
        private static JsonObject Out(HttpRequest r, JsonObject post)
        {
            foreach (var a in post["Attachments"]!.AsArray())
                a!["Url"] = $"{Http.Base(r)}/api/v2/Posts/{post["ProjectId"]}/{post["Id"]}/{a["Id"]}";
            return post;
        }
    }
}
