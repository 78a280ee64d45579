/*
 * Wraps the file endpoints under /api/v2/Files as thin calls on the shared IRestClient, each
 * method making one call on it. Every method builds a relative path from fixed segments and the
 * caller's project, id and file strings, then hands that path and the cancellation token to the
 * client's Get, Head, Post, Patch or Delete. Three listing methods can add a query string of
 * search and paging filters. The others return either a typed model from the client's generic
 * methods or the raw HttpResponseMessage for the caller to inspect. Only the client is held, so
 * calls share no state and need no order.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api
{
    /// <summary>
    /// Represents the FilesApi.
    /// </summary>
    public class FilesApi
    {
        /// <summary>
        /// Set once in the constructor and used by every method, so it is the only thing these
        /// calls share.
        /// </summary>
        readonly IRestClient client;

        /// <summary>
        /// Initializes an instance of <see cref="FilesApi"/>.
        /// </summary>
        public FilesApi(IRestClient client)
        {
            this.client = client;
        }

        public Task<ProjectFileModel[]> GetProjectFiles(string id, string file, string search = null, int? take = null, int? skip = null, string from = null, string to = null, CancellationToken token = default)
        {
            var request = @"/api/v2/Files/project/" + id;

            // Each filter is appended only when it is non-null, always in the order search, take,
            // skip, from, to. For example, take 20 with skip 40 gives ?take=20&skip=40.
            var query = new List<string>();
            if (search != null) query.Add("search=" + search);
            if (take != null) query.Add($"take={take}");
            if (skip != null) query.Add($"skip={skip}");
            if (from != null) query.Add("from=" + from);
            if (to != null) query.Add("to=" + to);

            // The ? is added only when at least one filter was set, so with all defaults the bare
            // path /api/v2/Files/project/{id} is requested.
            if (query.Count > 0) {
                request += "?" + string.Join("&", query);
            }

            return client.Get<ProjectFileModel[]>(request, token);
        }

        public Task<HttpResponseMessage> DeleteProjectFiles(string id, CancellationToken token = default)
        {
            var request = @"/api/v2/Files/project/" + id;
            return client.Delete(request, token);
        }

        /// <summary>
        /// Uses HEAD, so only the status and headers come back. The caller judges whether the file
        /// exists from the response status, not from a body.
        /// </summary>
        public Task<HttpResponseMessage> ProjectFileExists(string id, string file, CancellationToken token = default)
        {
            var request = @"/api/v2/Files/project/" + id + "/" + file;
            return client.Head(request, token);
        }

        public Task<HttpResponseMessage> GetProjectFile(string id, string file, CancellationToken token = default)
        {
            var request = @"/api/v2/Files/project/" + id + "/" + file;
            return client.Get(request, token);
        }

        /// <summary>
        /// Posts to the same path that GetProjectFile reads, passing null as the body, so this
        /// method itself supplies no file content.
        /// </summary>
        public Task<HttpResponseMessage> SetProjectFile(string id, string file, CancellationToken token = default)
        {
            var request = @"/api/v2/Files/project/" + id + "/" + file;
            return client.Post(request, null, token);
        }

        public Task<HttpResponseMessage> DeleteProjectFile(string id, string file, CancellationToken token = default)
        {
            var request = @"/api/v2/Files/project/" + id + "/" + file;
            return client.Delete(request, token);
        }

        /// <summary>
        /// The user-file methods mirror the project-file ones, but their paths sit under
        /// /Files/user/ and carry no project id.
        /// </summary>
        public Task<HttpResponseMessage> UserFileExists(string file, CancellationToken token = default)
        {
            var request = @"/api/v2/Files/user/" + file;
            return client.Head(request, token);
        }

        public Task<HttpResponseMessage> GetUserFile(string file, CancellationToken token = default)
        {
            var request = @"/api/v2/Files/user/" + file;
            return client.Get(request, token);
        }

        public Task<HttpResponseMessage> SetUserFile(string file, CancellationToken token = default)
        {
            var request = @"/api/v2/Files/user/" + file;
            return client.Post(request, null, token);
        }

        public Task<HttpResponseMessage> DeleteUserFile(string file, CancellationToken token = default)
        {
            var request = @"/api/v2/Files/user/" + file;
            return client.Delete(request, token);
        }

        /// <summary>
        /// Targets the user collection path with no file segment, unlike DeleteUserFile, which
        /// names one file.
        /// </summary>
        public Task<HttpResponseMessage> DeleteAllUserFiles(CancellationToken token = default)
        {
            var request = @"/api/v2/Files/user";
            return client.Delete(request, token);
        }

        /// <summary>
        /// Lists entries under /Files/data/ and builds the same optional filters as
        /// GetProjectFiles. Single entries are addressed under /Files/folder/ instead.
        /// </summary>
        public Task<ProjectFileModel[]> GetProjectData(string project, string search = null, int? take = null, int? skip = null, string from = null, string to = null, CancellationToken token = default)
        {
            var request = @"/api/v2/Files/data/" + project;

            var query = new List<string>();
            if (search != null) query.Add("search=" + search);
            if (take != null) query.Add($"take={take}");
            if (skip != null) query.Add($"skip={skip}");
            if (from != null) query.Add("from=" + from);
            if (to != null) query.Add("to=" + to);

            if (query.Count > 0) {
                request += "?" + string.Join("&", query);
            }

            return client.Get<ProjectFileModel[]>(request, token);
        }

        public Task<HttpResponseMessage> ProjectDataExists(string project, string filePath, CancellationToken token = default)
        {
            var request = @"/api/v2/Files/folder/" + project + "/" + filePath;
            return client.Head(request, token);
        }

        /// <summary>
        /// Unlike SetProjectFile, this returns the typed ProjectFileModel the client produces from
        /// the response.
        /// </summary>
        public Task<ProjectFileModel> SetProjectData(string project, string filePath, CancellationToken token = default)
        {
            var request = @"/api/v2/Files/folder/" + project + "/" + filePath;
            return client.Post<ProjectFileModel>(request, null, token);
        }

        /// <summary>
        /// Shares its name with the listing method above, but reads one folder entry by path and
        /// returns the raw response.
        /// </summary>
        public Task<HttpResponseMessage> GetProjectData(string project, string filePath, CancellationToken token = default)
        {
            var request = @"/api/v2/Files/folder/" + project + "/" + filePath;
            return client.Get(request, token);
        }

        public Task<HttpResponseMessage> DeleteProjectData(string id, string file, CancellationToken token = default)
        {
            var request = @"/api/v2/Files/folder/" + id + "/" + file;
            return client.Delete(request, token);
        }

        /// <summary>
        /// Sends the string body with PATCH to the entry's folder path and returns the resulting
        /// ProjectFileModel.
        /// </summary>
        public Task<ProjectFileModel> RenameProjectData(string id, string file, string body, CancellationToken token = default)
        {
            var request = @"/api/v2/Files/folder/" + id + "/" + file;
            return client.Patch<ProjectFileModel>(request, body, token);
        }

        /// <summary>
        /// Lists over /Files/all/ for the project, using the same optional filters and the same
        /// order as the other listings.
        /// </summary>
        public Task<ProjectFileModel[]> GetAll(string project, string search = null, int? take = null, int? skip = null, string from = null, string to = null, CancellationToken token = default)
        {
            var request = @"/api/v2/Files/all/" + project;

            var query = new List<string>();
            if (search != null) query.Add("search=" + search);
            if (take != null) query.Add($"take={take}");
            if (skip != null) query.Add($"skip={skip}");
            if (from != null) query.Add("from=" + from);
            if (to != null) query.Add("to=" + to);

            if (query.Count > 0) {
                request += "?" + string.Join("&", query);
            }

            return client.Get<ProjectFileModel[]>(request, token);
        }
    }
}
