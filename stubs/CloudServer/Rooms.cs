// Stand-in cloud's room states and presentations under /api/v2/rooms/{projectId}/: saved room states with their files,
// and presentations (3D stories) with ordered steps, each step with a room state and files, and a picture. A change to a
// presentation is announced on the posts hub (PresentationUpdated) to the clients that joined the project.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace CloudServer
{
    public sealed class Rooms
    {
        private const string States = "states", StepStates = "stepstates", Presentations = "presentations";
        private readonly CloudHost m_server;
        private readonly object m_appending = new();

        public Rooms(CloudHost server) => m_server = server;

        public void Map(WebApplication app)
        {
            var store = m_server.Store;
            var s = app.MapGroup("/api/v2/rooms/{projectId}/states");
            s.MapGet("", (string projectId, HttpRequest r) => Http.Json(Http.Array(Http.Page(StatesOf(projectId), r))));
            s.MapGet("/latest", (string projectId) => Http.JsonOr404(StatesOf(projectId).LastOrDefault()));
            s.MapPost("", async (string projectId, HttpRequest r) =>
                m_server.Projects.Get(projectId) == null ? Results.NotFound() : SaveState(States, projectId, new JsonObject { ["Id"] = Http.NewId() }, await Http.Object(r)));
            s.MapGet("/{stateId}", (string projectId, string stateId) => Http.JsonOr404(Of(States, projectId, stateId)));
            s.MapPost("/{stateId}", async (string projectId, string stateId, HttpRequest r) =>
                Of(States, projectId, stateId) is { } state ? SaveState(States, projectId, state, await Http.Object(r)) : Results.NotFound());
            s.MapDelete("/{stateId}", (string projectId, string stateId) => Delete(States, projectId, stateId, $"states/{stateId}/"));
            MapFiles(s, "/{stateId}/files", (p, v) => Of(States, p, v["stateId"]) == null ? null : $"states/{v["stateId"]}/");

            var g = app.MapGroup("/api/v2/rooms/{projectId}/presentations");
            g.MapGet("", (string projectId, HttpRequest r) => Http.Json(Http.Array(Http.Page(store.All(Presentations, x => (string)x["ProjectId"] == projectId), r))));
            g.MapPost("", async (string projectId, HttpRequest r) =>
            {
                if (m_server.Projects.Get(projectId) == null) return Results.NotFound();
                var p = Http.Merge(new JsonObject { ["Id"] = Http.NewId(), ["ProjectId"] = projectId, ["Name"] = "", ["Features"] = 0 }, await Http.Object(r), "ProjectId", "Steps");
                p["Steps"] = new JsonArray();
                return await Save(p, null, p);
            });
            g.MapGet("/{id}", (string projectId, string id) => Http.JsonOr404(Of(Presentations, projectId, id)));
            g.MapPost("/{id}", async (string projectId, string id, HttpRequest r) =>
                Of(Presentations, projectId, id) is { } p ? await Save(Http.Merge(p, await Http.Object(r), "ProjectId", "Steps"), null, p) : Results.NotFound());
            g.MapDelete("/{id}", async (string projectId, string id) =>
            {
                var p = Of(Presentations, projectId, id);
                if (p == null) return Results.NotFound();
                store.Delete(Presentations, id);
                foreach (var step in p["Steps"]!.AsArray()) store.Delete(StepStates, (string)step["Id"]);
                store.DeleteBlobs(Projects.Key(projectId, $"presentations/{id}/"));
                await m_server.Events.PresentationUpdated(projectId, id, null);
                return Results.NoContent();
            });
            // Steps appended side by side each land: the presentation is read and stored under one lock.
            g.MapPost("/{id}/steps", async (string projectId, string id, HttpRequest r) =>
            {
                var step = Step(await Http.Object(r), null);
                lock (m_appending)
                {
                    if (Of(Presentations, projectId, id) is not { } p) return Results.NotFound();
                    step["Index"] = p["Steps"]!.AsArray().Count;
                    p["Steps"]!.AsArray().Add(step.DeepClone());
                    store.Put(Presentations, id, p);
                }
                await m_server.Events.PresentationUpdated(projectId, id, (string)step["Id"]);
                return Http.Json(step);
            });
            g.MapPut("/{id}/steps", async (string projectId, string id, HttpRequest r) =>
            {
                if (Of(Presentations, projectId, id) is not { } p) return Results.NotFound();
                var old = p["Steps"]!.AsArray();
                var steps = (JsonNode.Parse(await Http.Body(r)) as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                    .Select((x, i) => Step(x, old.FirstOrDefault(o => (string)o["Id"] == (string)x["Id"]) as JsonObject, i)).ToArray();
                foreach (var gone in old.Where(o => steps.All(x => (string)x["Id"] != (string)o["Id"]))) store.Delete(StepStates, (string)gone["Id"]);
                p["Steps"] = new JsonArray(steps);
                return await Save(p, null, p);
            });
            g.MapPost("/{id}/steps/{step}", async (string projectId, string id, string step, HttpRequest r) =>
            {
                if (Of(Presentations, projectId, id) is not { } p || IndexOf(p, step) < 0) return Results.NotFound();
                var steps = p["Steps"]!.AsArray();
                var i = IndexOf(p, step);
                var updated = Step(await Http.Object(r), (JsonObject)steps[i], (int)steps[i]!["Index"]);
                steps[i] = updated;
                return await Save(p, step, updated);
            });
            g.MapDelete("/{id}/steps/{step}", async (string projectId, string id, string step) =>
            {
                if (Of(Presentations, projectId, id) is not { } p || IndexOf(p, step) < 0) return Results.NotFound();
                var steps = p["Steps"]!.AsArray();
                steps.RemoveAt(IndexOf(p, step));
                for (var i = 0; i < steps.Count; i++) steps[i]!["Index"] = i;
                store.Delete(StepStates, step);
                store.DeleteBlobs(Projects.Key(projectId, $"presentations/{id}/steps/{step}/"));
                await Save(p, step, p);
                return Results.NoContent();
            });
            g.MapGet("/{id}/steps/{step}/state", (string projectId, string id, string step) => Http.JsonOr404(Of(StepStates, projectId, step)));
            g.MapPost("/{id}/steps/{step}/state", async (string projectId, string id, string step, HttpRequest r) =>
            {
                if (Of(Presentations, projectId, id) is not { } p || IndexOf(p, step) < 0) return Results.NotFound();
                var result = SaveState(StepStates, projectId, Of(StepStates, projectId, step) ?? new JsonObject { ["Id"] = Http.NewId() }, await Http.Object(r), step);
                await m_server.Events.PresentationUpdated(projectId, id, step);
                return result;
            });
            g.MapDelete("/{id}/steps/{step}/state", (string projectId, string id, string step) =>
                Of(StepStates, projectId, step) == null ? Results.NotFound() : Delete(StepStates, projectId, step, null));
            MapFiles(g, "/{id}/steps/{step}/files", (p, v) => Of(Presentations, p, v["id"]) is { } x && IndexOf(x, v["step"]) >= 0 ? $"presentations/{v["id"]}/steps/{v["step"]}/" : null);
            g.MapMethods("/{id}/picture", new[] { "GET", "HEAD" }, (string projectId, string id) => Http.Blob(store.GetBlob(Projects.Key(projectId, $"presentations/{id}/picture"))));
            g.MapPost("/{id}/picture", async (string projectId, string id, HttpRequest r) =>
            {
                var file = (await Http.Files(r)).FirstOrDefault();
                if (Of(Presentations, projectId, id) == null || file.data == null) return Results.NotFound();
                store.PutBlob(Projects.Key(projectId, $"presentations/{id}/picture"), file.type, file.data);
                return Results.Ok();
            });
            g.MapDelete("/{id}/picture", (string projectId, string id) =>
                store.DeleteBlob(Projects.Key(projectId, $"presentations/{id}/picture")) ? Results.NoContent() : Results.NotFound());
        }

        /// <summary>GET lists the file names; GET/HEAD/POST/DELETE one file (POST stores the body as sent).</summary>
        private void MapFiles(RouteGroupBuilder g, string route, Func<string, RouteValues, string> folder)
        {
            var store = m_server.Store;
            string Key(HttpContext c)
            {
                var projectId = (string)c.Request.RouteValues["projectId"];
                var f = folder(projectId, new RouteValues(c));
                return f == null ? null : Projects.Key(projectId, f);
            }
            g.MapGet(route, (HttpContext c) => Key(c) is { } k
                ? Http.Json(Http.Array(store.ListBlobs(k).Select(m => (JsonNode)((string)m["Key"]).Substring(k.Length)))) : Results.NotFound());
            g.MapMethods(route + "/{file}", new[] { "GET", "HEAD" }, (HttpContext c, string file) => Key(c) is { } k ? Http.Blob(store.GetBlob(k + file)) : Results.NotFound());
            g.MapPost(route + "/{file}", async (HttpContext c, string file) =>
            {
                if (Key(c) is not { } k) return Results.NotFound();
                store.PutBlob(k + file, Http.TypeOf(c.Request.ContentType, file), await Http.Body(c.Request));
                return Results.Ok();
            });
            g.MapDelete(route + "/{file}", (HttpContext c, string file) => Key(c) is { } k && store.DeleteBlob(k + file) ? Results.NoContent() : Results.NotFound());
        }

        public sealed class RouteValues
        {
            private readonly HttpContext m_context;
            public RouteValues(HttpContext context) => m_context = context;
            public string this[string name] => (string)m_context.Request.RouteValues[name];
        }

        private JsonObject[] StatesOf(string projectId) =>
            m_server.Store.All(States, x => (string)x["ProjectId"] == projectId).OrderBy(x => (string)x["Timestamp"]).ToArray();

        private JsonObject Of(string collection, string projectId, string id) =>
            m_server.Store.Get(collection, id) is { } x && (string)x["ProjectId"] == projectId ? x : null;

        /// <summary>Stores a room state (a step's state under the step's id, its own Id apart) stamped with the time.</summary>
        private IResult SaveState(string collection, string projectId, JsonObject state, JsonObject sent, string step = null)
        {
            state = Http.Merge(state, sent, "ProjectId", "Timestamp");
            state["ProjectId"] = projectId;
            state["Timestamp"] = Http.Now();
            m_server.Store.Put(collection, step ?? (string)state["Id"], state);
            return Http.Json(state);
        }

        private IResult Delete(string collection, string projectId, string id, string files)
        {
            if (Of(collection, projectId, id) == null) return Results.NotFound();
            m_server.Store.Delete(collection, id);
            if (files != null) m_server.Store.DeleteBlobs(Projects.Key(projectId, files));
            return Results.NoContent();
        }

        /// <summary>A step from what was sent over the stored one (a new id when it has none).</summary>
        private static JsonObject Step(JsonObject sent, JsonObject old, int? index = null)
        {
            var step = Http.Merge((JsonObject)old?.DeepClone() ?? new JsonObject { ["Id"] = Http.NewId(), ["Title"] = "", ["Description"] = "", ["IsChapter"] = false }, sent, "Index");
            if (string.IsNullOrEmpty((string)step["Id"])) step["Id"] = Http.NewId();
            if (index != null) step["Index"] = index;
            return step;
        }

        private static int IndexOf(JsonObject presentation, string step) =>
            presentation["Steps"]!.AsArray().Select((s, i) => (string)s["Id"] == step ? i : -1).FirstOrDefault(i => i >= 0, -1);

        private async Task<IResult> Save(JsonObject presentation, string step, JsonObject answer)
        {
            m_server.Store.Put(Presentations, (string)presentation["Id"], presentation);
            await m_server.Events.PresentationUpdated((string)presentation["ProjectId"], (string)presentation["Id"], step);
            return Http.Json(answer);
        }
    }
}
