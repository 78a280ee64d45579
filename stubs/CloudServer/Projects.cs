// Stand-in cloud's projects and demos: the user's projects (created with PUT /api/v2/Projects, a project with "IsDemo":
// true is a cloud demo), their details, picture, members, settings by key, stats and overview. Changes are announced on
// the posts hub (ProjectUpdated, ProjectDeleted).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CloudServer
{
    public sealed class Projects
    {
        public const string Collection = "projects";
        private readonly CloudHost m_server;

        public Projects(CloudHost server) => m_server = server;

        public JsonObject Get(string id) => m_server.Store.Get(Collection, id);

        private JsonObject[] Mine(bool demos) =>
            m_server.Store.All(Collection, p => (bool?)p["IsDemo"] == demos).OrderBy(p => (string)p["Start"]).ToArray();

        public void Map(WebApplication app)
        {
            var store = m_server.Store;
            var g = app.MapGroup("/api/v2/Projects");
            g.MapGet("/me", () => Http.Json(Http.Array(Mine(false))));
            g.MapGet("", (HttpRequest r) => Http.Json(Http.Array(Http.Page(Mine(false), r))));
            g.MapGet("/stats", () => Http.Json(new JsonObject { ["TotalNrOfProjects"] = Mine(false).Length, ["NrOfDemos"] = Mine(true).Length }));
            g.MapPut("", async (HttpRequest r) =>
            {
                var p = Http.Merge(new JsonObject
                {
                    ["Id"] = Http.NewId(), ["Name"] = "", ["Description"] = "", ["ProjectType"] = 0, ["State"] = 0, ["IsDemo"] = false,
                    ["CanCollaborate"] = true, ["IsPrivate"] = false, ["IsPcvrOnly"] = false, ["LastViewedTime"] = Http.Now(),
                    ["Start"] = Http.Now(), ["NrOfNotifications"] = 0
                }, await Http.Object(r), "Participants");
                if ((bool?)p["IsDemo"] == true) p["ProjectType"] = 1;
                var owner = m_server.Accounts.User;
                owner["Type"] = 1;
                p["Participants"] = new JsonArray(owner);
                return Save(p);
            });
            g.MapGet("/{id}", (string id) => Http.JsonOr404(Get(id)));
            g.MapPost("/{id}", async (string id, HttpRequest r) =>
                Get(id) is { } p ? Save(Http.Merge(p, await Http.Object(r), "Participants")) : Results.NotFound());
            g.MapDelete("/{id}", async (string id) =>
            {
                if (!store.Delete(Collection, id)) return Results.NotFound();
                foreach (var c in new[] { "posts", "states", "stepstates", "presentations", "settings", "heads" })
                    store.DeleteWhere(c, x => (string)x["ProjectId"] == id);
                store.DeleteBlobs(Key(id, ""));
                await m_server.Events.ProjectDeleted(id);
                return Results.NoContent();
            });
            g.MapGet("/{id}/picture", (string id) => Http.Blob(store.GetBlob(Key(id, "picture"))));
            g.MapPost("/{id}/picture", async (string id, HttpRequest r) =>
            {
                var file = (await Http.Files(r)).FirstOrDefault();
                if (Get(id) == null || file.data == null) return Results.BadRequest();
                store.PutBlob(Key(id, "picture"), file.type, file.data);
                return Results.Ok();
            });
            g.MapDelete("/{id}/picture", (string id) => store.DeleteBlob(Key(id, "picture")) ? Results.NoContent() : Results.NotFound());
            g.MapGet("/{id}/members", (string id) => Http.JsonOr404(Get(id)?["Participants"]));
            g.MapGet("/{id}/members/me", (string id) =>
                Http.JsonOr404(Get(id)?["Participants"]?.AsArray().FirstOrDefault(m => (string)m["Id"] == m_server.Accounts.Id)));
            g.MapGet("/{id}/overview", (string id) => Http.JsonOr404(Get(id) is { } p ? Overview(p) : null));
            g.MapGet("/{id}/setting/{key}", (string id, string key) => Http.Blob(store.GetBlob(Key(id, "settings/" + key))));
            g.MapPost("/{id}/setting/{key}", async (string id, string key, HttpRequest r) =>
            {
                if (Get(id) == null) return Results.NotFound();
                store.PutBlob(Key(id, "settings/" + key), Http.TypeOf(r.ContentType, null), await Http.Body(r));
                return Results.Ok();
            });
            g.MapDelete("/{id}/setting/{key}", (string id, string key) => store.DeleteBlob(Key(id, "settings/" + key)) ? Results.NoContent() : Results.NotFound());

            app.MapGet("/api/v2/Demos", () => Http.Json(Http.Array(Mine(true).Select((p, i) => new JsonObject
            {
                ["Id"] = p["Id"]?.DeepClone(), ["Name"] = p["Name"]?.DeepClone(), ["Description"] = p["Description"]?.DeepClone(),
                ["MinimalLicense"] = 0, ["Disabled"] = false, ["Index"] = i, ["VideoUrl"] = p["VideoUrl"]?.DeepClone()
            }))));
        }

        /// <summary>The blob key of a project's file: all of a project's blobs start with "p/{id}/".</summary>
        public static string Key(string projectId, string path) => $"p/{projectId}/{path}";

        /// <summary>Owners, member and story counts, the repository's item types and the files by group (as the client groups them).</summary>
        private JsonObject Overview(JsonObject p)
        {
            var id = (string)p["Id"];
            var members = p["Participants"]!.AsArray();
            var attachments = m_server.Store.All("posts", x => (string)x["ProjectId"] == id).SelectMany(x => x["Attachments"]!.AsArray());
            var files = attachments.Select(x => (string)x["ContentType"]).Concat(m_server.Store.ListBlobs(Key(id, "data/")).Select(x => (string)x["ContentType"]));
            return new JsonObject
            {
                ["Admin"] = Http.Array(members.Where(m => (int)m["Type"] == 1).Select(m => new JsonObject { ["Id"] = m["Id"]?.DeepClone(), ["Name"] = m["Name"]?.DeepClone() })),
                ["NrOfMembers"] = members.Count,
                ["NrOf3DStories"] = m_server.Store.All("presentations", x => (string)x["ProjectId"] == id).Count,
                ["Content3D"] = Counts(m_server.Repository.ContentTypes(id).Select(t => t.Replace("application/x-lanratix-", ""))),
                ["Files"] = Counts(files.Select(Group)),
                ["LastViewed"] = p["LastViewedTime"]?.DeepClone()
            };
        }

        private static JsonArray Counts(IEnumerable<string> types) =>
            Http.Array(types.GroupBy(t => t).OrderBy(t => t.Key).Select(t => new JsonObject { ["Type"] = t.Key, ["Count"] = t.Count() }));

        private static string Group(string contentType) => contentType.Split('/')[0] switch
        {
            "image" => "Images", "video" => "Videos", "audio" => "Audio",
            _ => contentType switch { "application/pdf" => "PDFs", "application/fbx" or "application/obj" or "application/glb" => "3D Objects", _ => "Others" }
        };

        private IResult Save(JsonObject p)
        {
            m_server.Store.Put(Collection, (string)p["Id"], p);
            _ = m_server.Events.ProjectUpdated(p);
            return Http.Json(p);
        }
    }
}
