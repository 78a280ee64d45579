/*
 * Wraps the /api/v2/Projects endpoints on the shared IRestClient. These cover the project
 * lifecycle (create, read, update, delete, duplicate, import, export), plus membership, pictures,
 * settings, usage and stats. Each method builds one relative path from fixed segments and the
 * caller's ids, passes the cancellation token along and returns the client's task unchanged. Typed
 * results come from the client's generic calls, while endpoints that return files or only a status
 * give back the raw HttpResponseMessage. Only the client is held, so calls share no state and may
 * run in any order.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api
{
    /// <summary>
    /// Represents the ProjectsApi.
    /// </summary>
    public class ProjectsApi
    {
        /// <summary>
        /// The only field; every request goes through this client.
        /// </summary>
        readonly IRestClient client;

        /// <summary>
        /// Initializes an instance of <see cref="ProjectsApi"/>.
        /// </summary>
        public ProjectsApi(IRestClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Returns a list of projects the user is a member of.
        /// </summary>
        public Task<ProjectModel[]> GetMe(CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/me";
            return client.Get<ProjectModel[]>(request, token);
        }

        public Task<ProjectNotification> GetNotifications(string id, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/notifications";
            return client.Get<ProjectNotification>(request, token);
        }

        public Task<ProjectInfoModel[]> GetProjects(int? take = null, int? skip = null, string from = null, string to = null, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects";

            // Paging filters are appended only when non-null, in the order take, skip, from, to.
            // For example, take 5 with from set to "a" gives ?take=5&from=a; with no filters the
            // bare /api/v2/Projects path is sent.
            var query = new List<string>();
            if (take != null) query.Add($"take={take}");
            if (skip != null) query.Add($"skip={skip}");
            if (from != null) query.Add("from=" + from);
            if (to != null) query.Add("to=" + to);

            if (query.Count > 0) {
                request += "?" + string.Join("&", query);
            }

            return client.Get<ProjectInfoModel[]>(request, token);
        }

        /// <summary>
        /// Creation uses PUT on the collection path and returns the new ProjectModel; updates to an
        /// existing project go through PostById.
        /// </summary>
        public Task<ProjectModel> PutProjects(CreateProjectModel body, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects";
            return client.Put<ProjectModel>(request, body, token);
        }

        public Task<ProjectModel> GetById(string id, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id;
            return client.Get<ProjectModel>(request, token);
        }

        public Task<ProjectModel> PostById(string id, UpdateProjectModel body, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id;
            return client.Post<ProjectModel>(request, body, token);
        }

        public Task<HttpResponseMessage> DeleteById(string id, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id;
            return client.Delete(request, token);
        }

        /// <summary>
        /// The path carries no project id, so the target project is known only from the
        /// JoinProjectModel body.
        /// </summary>
        public Task<ProjectModel> PostJoin(JoinProjectModel body, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/join";
            return client.Post<ProjectModel>(request, body, token);
        }

        /// <summary>
        /// Passes null as the body; the id in the path alone names the project to leave.
        /// </summary>
        public Task<HttpResponseMessage> PostLeave(string id, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/leave";
            return client.Post(request, null, token);
        }

        public Task<ProjectInviteModel> GetInvite(string id, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/invite";
            return client.Get<ProjectInviteModel>(request, token);
        }

        public Task<HttpResponseMessage> GetPicture(string id, bool? thumbnail = null, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/picture";

            var query = new List<string>();
            // The bool goes through string interpolation, which gives True or False, so true
            // yields ?thumbnail=True. A null value leaves out the query string entirely.
            if (thumbnail != null) query.Add($"thumbnail={thumbnail}");

            if (query.Count > 0) {
                request += "?" + string.Join("&", query);
            }

            return client.Get(request, token);
        }

        /// <summary>
        /// The caller builds and owns the HttpContent, such as a multipart form with the image;
        /// this method only forwards it to PostForm.
        /// </summary>
        public Task<HttpResponseMessage> PostPicture(string id, HttpContent form, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/picture";
            return client.PostForm(request, form, token);
        }

        public Task<HttpResponseMessage> DeletePicture(string id, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/picture";
            return client.Delete(request, token);
        }

        public Task<ProjectMemberModel[]> GetMembers(string id, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/members";
            return client.Get<ProjectMemberModel[]>(request, token);
        }

        /// <summary>
        /// Overload of GetMe that takes a project id and reads the caller's own member entry in
        /// that project.
        /// </summary>
        public Task<ProjectMemberModel> GetMe(string id, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/members/me";
            return client.Get<ProjectMemberModel>(request, token);
        }

        public Task<HttpResponseMessage> PostByType(string id, string userId, ProjectMemberType type, CancellationToken token = default)
        {
            // The enum is formatted by its ToString, which gives the member name, or the number
            // when the value matches no named member, and that text becomes the last path segment.
            var request = $"/api/v2/Projects/{id}/members/{userId}/{type}";
            return client.Post(request, null, token);
        }

        public Task<HttpResponseMessage> DeleteByUserId(string id, string userId, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/members/" + userId;
            return client.Delete(request, token);
        }

        /// <summary>
        /// The client's generic Get deserializes the response into a long, so an unparsable body
        /// fails there rather than here.
        /// </summary>
        public Task<long> GetSize(string id, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/size";
            return client.Get<long>(request, token);
        }

        public Task<ProjectModel> PostDuplicate(string id, DuplicateProjectModel body, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/duplicate";
            return client.Post<ProjectModel>(request, body, token);
        }

        public Task<HttpResponseMessage> GetExport(string id, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/export";
            return client.Get(request, token);
        }

        /// <summary>
        /// Passes null as the body and no id, so nothing from this method identifies the import
        /// content.
        /// </summary>
        public Task<ProjectModel> PostImport(CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/import";
            return client.Post<ProjectModel>(request, null, token);
        }

        /// <summary>
        /// Takes no id; the path is a fixed segment under the collection.
        /// </summary>
        public Task<ProjectStats> GetStats(CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/stats";
            return client.Get<ProjectStats>(request, token);
        }

        public Task<ProjectOverviewModel> GetOverview(string id, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/overview";
            return client.Get<ProjectOverviewModel>(request, token);
        }

        /// <summary>
        /// Sends the ProjectState value as the body and returns the raw response, so the caller
        /// checks the status.
        /// </summary>
        public Task<HttpResponseMessage> PostState(string id, ProjectState body, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/state";
            return client.Post(request, body, token);
        }

        public Task<HttpResponseMessage> PostSettings(string id, ProjectSettingsModel body, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/settings";
            return client.Post(request, body, token);
        }

        public Task<string> GetKey(string id, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/key";
            return client.Get<string>(request, token);
        }

        public Task<HttpResponseMessage> GetUsage(string id, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/usage";
            return client.Get(request, token);
        }

        /// <summary>
        /// The path holds no project id, unlike GetUsage, which reads one project's usage.
        /// </summary>
        public Task<HttpResponseMessage> GetAll(CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/usage/all";
            return client.Get(request, token);
        }

        /// <summary>
        /// The key methods use the singular setting segment, a different path from the plural
        /// settings that PostSettings uses.
        /// </summary>
        public Task<HttpResponseMessage> GetByKey(string id, string key, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/setting/" + key;
            return client.Get(request, token);
        }

        /// <summary>
        /// Sends the value as a plain string body under the given key.
        /// </summary>
        public Task<HttpResponseMessage> PostByKey(string id, string key, string body, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/setting/" + key;
            return client.Post(request, body, token);
        }

        public Task<HttpResponseMessage> DeleteByKey(string id, string key, CancellationToken token = default)
        {
            var request = @"/api/v2/Projects/" + id + "/setting/" + key;
            return client.Delete(request, token);
        }
    }
}
