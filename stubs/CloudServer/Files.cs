// Stand-in cloud's project files: /api/v2/Files/project/{id}/{file} (the room settings zip and other whole files: the
// body as sent, with its content type), the project's data folder /api/v2/Files/folder/{id}/{path} (the files listed to
// the user: POST stores the body, PATCH renames to the JSON string sent), and the listings Files/data, Files/all and
// Files/project, filtered by the search (content types or name parts, ';'-separated) and paged.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace CloudServer
{
    public sealed class Files
    {
        private readonly CloudHost m_server;

        public Files(CloudHost server) => m_server = server;

        public void Map(WebApplication app)
        {
            var g = app.MapGroup("/api/v2/Files");
            MapFile(g, "/project/{id}/{**path}", "files/");
            MapFile(g, "/folder/{id}/{**path}", "data/");
            g.MapMethods("/folder/{id}/{**path}", new[] { "PATCH" }, async (string id, string path, HttpRequest r) =>
            {
                var to = (string)JsonNode.Parse(await Http.Body(r));
                var blob = m_server.Store.GetBlob(Projects.Key(id, "data/" + path));
                if (blob == null || string.IsNullOrWhiteSpace(to)) return Results.NotFound();
                m_server.Store.DeleteBlob(Projects.Key(id, "data/" + path));
                return Http.Json(Model(r, id, m_server.Store.PutBlob(Projects.Key(id, "data/" + to.Trim('/')), (string)blob.Value.meta["ContentType"], blob.Value.data)));
            });
            g.MapGet("/project/{id}", (string id, HttpRequest r) => List(r, id, "files/"));
            g.MapDelete("/project/{id}", (string id) =>
            {
                m_server.Store.DeleteBlobs(Projects.Key(id, "files/"));
                return Results.NoContent();
            });
            g.MapGet("/data/{id}", (string id, HttpRequest r) => List(r, id, "data/"));
            g.MapGet("/all/{id}", (string id, HttpRequest r) => List(r, id, "data/", "files/"));
        }

        private void MapFile(RouteGroupBuilder g, string route, string folder)
        {
            var store = m_server.Store;
            g.MapMethods(route, new[] { "GET", "HEAD" }, (string id, string path) => Http.Blob(store.GetBlob(Projects.Key(id, folder + path))));
            g.MapPost(route, async (string id, string path, HttpRequest r) =>
            {
                if (m_server.Projects.Get(id) == null) return Results.NotFound();
                var meta = store.PutBlob(Projects.Key(id, folder + path), Http.TypeOf(r.ContentType, path), await Http.Body(r));
                return Http.Json(Model(r, id, meta));
            });
            g.MapDelete(route, (string id, string path) => store.DeleteBlob(Projects.Key(id, folder + path)) ? Results.NoContent() : Results.NotFound());
        }

        private IResult List(HttpRequest r, string id, params string[] folders)
        {
            var files = folders.SelectMany(f => m_server.Store.ListBlobs(Projects.Key(id, f))).Select(m => Model(r, id, m))
                .Where(m => Http.Matches(r.Query["search"], (string)m["ContentType"], (string)m["Path"]));
            return Http.Json(Http.Array(Http.Page(files, r)));
        }

        /// <summary>A ProjectFileModel: Id, Path (in its folder), ContentType, Url (absolute, to download it).</summary>
        private static JsonObject Model(HttpRequest r, string id, JsonObject meta)
        {
            var key = (string)meta["Key"];
            var rest = key.Substring(Projects.Key(id, "").Length);
            var slash = rest.IndexOf('/');
            var route = rest[..slash] == "data" ? "folder" : "project";
            var path = rest[(slash + 1)..];
            return new JsonObject
            {
                ["Id"] = meta["Id"]?.DeepClone(), ["Path"] = path, ["ContentType"] = meta["ContentType"]?.DeepClone(),
                ["Url"] = $"{Http.Base(r)}/api/v2/Files/{route}/{id}/{path}"
            };
        }
    }
}
