// Stand-in cloud's repository under /api/v3/Repository/{projectId}/ (the protocol is described at the top of the client's
// RemoteStorage.cs): refs/head (GET: {"Hash":...}, 404 while nothing was pushed; POST moves it and announces HeadChanged),
// objects/{hash} (GET/HEAD: the bytes with their content type) and objects (POST: multipart, field "files", file name =
// the hash; each object's SHA-256 must match its name).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CloudServer
{
    public sealed class Repository
    {
        private const string Heads = "heads";
        private const string TreeType = "application/x-lanratix-tree+json";
        private readonly CloudHost m_server;

        public Repository(CloudHost server) => m_server = server;

        private static string Key(string projectId, string hash) => Projects.Key(projectId, "objects/" + hash.ToLowerInvariant());

        public void Map(WebApplication app)
        {
            var store = m_server.Store;
            var g = app.MapGroup("/api/v3/Repository/{projectId}");
            g.MapGet("/refs/head", (string projectId) =>
                store.Get(Heads, projectId) is { } head ? Http.Json(new JsonObject { ["Hash"] = head["Hash"]?.DeepClone() }) : Results.NotFound());
            g.MapPost("/refs/head", async (string projectId, HttpRequest r) =>
            {
                var hash = ((string)(await Http.Object(r))["Hash"])?.ToLowerInvariant();
                if (m_server.Projects.Get(projectId) == null) return Results.NotFound();
                if (string.IsNullOrEmpty(hash) || store.GetBlob(Key(projectId, hash)) == null)
                    return Results.Conflict($"commit {hash} is not stored");
                store.Put(Heads, projectId, new JsonObject { ["Id"] = projectId, ["ProjectId"] = projectId, ["Hash"] = hash });
                await m_server.Events.HeadChanged(projectId);
                return Results.Ok();
            });
            g.MapMethods("/objects/{hash}", new[] { "GET", "HEAD" }, (string projectId, string hash) => Http.Blob(store.GetBlob(Key(projectId, hash))));
            g.MapPost("/objects", async (string projectId, HttpRequest r) =>
            {
                if (m_server.Projects.Get(projectId) == null) return Results.NotFound();
                var files = await Http.Files(r);
                var wrong = files.FirstOrDefault(f => !string.Equals(f.name, Convert.ToHexString(SHA256.HashData(f.data)), StringComparison.OrdinalIgnoreCase));
                if (wrong.name != null)
                {
                    Console.Error.WriteLine($"repository {projectId}: object {wrong.name} does not match its SHA-256; push refused");
                    return Results.BadRequest($"object {wrong.name} does not match its SHA-256");
                }
                store.PutBlobs(files.Select(f => (Key(projectId, f.name), f.type, f.data)));
                return Results.Ok();
            });
        }

        /// <summary>The content types of the blobs in the head commit's tree (nested trees followed); none while nothing was pushed.</summary>
        public IEnumerable<string> ContentTypes(string projectId)
        {
            var head = (string)m_server.Store.Get(Heads, projectId)?["Hash"];
            var commit = Read(projectId, head);
            return commit == null ? Enumerable.Empty<string>() : Blobs(projectId, (string)commit["Tree"]);
        }

        private IEnumerable<string> Blobs(string projectId, string tree)
        {
            foreach (var e in Read(projectId, tree)?["Entries"]?.AsArray() ?? new JsonArray())
            {
                var type = (string)e["ContentType"];
                if (type == TreeType) foreach (var t in Blobs(projectId, (string)e["Hash"])) yield return t;
                else yield return type;
            }
        }

        private JsonObject Read(string projectId, string hash)
        {
            var blob = hash == null ? null : m_server.Store.GetBlob(Key(projectId, hash));
            try { return blob == null ? null : JsonNode.Parse(blob.Value.data) as JsonObject; }
            catch (System.Text.Json.JsonException) { return null; }
        }
    }
}
