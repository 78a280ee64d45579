using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api
{
    /// <summary>
    /// Represents the PostsApi.
    /// </summary>
    public class PostsApi
    {
        /// <summary>
        /// All post calls share this client and leave the response status to the caller.
        /// </summary>
        readonly IRestClient client;

        /// <summary>
        /// Initializes an instance of <see cref="PostsApi"/>.
        /// </summary>
        public PostsApi(IRestClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Creates a new post in the project owned by the current user.
        /// </summary>
        public Task<PostModel> PostByProjectId(string projectId, CreatePostModel body, CancellationToken token = default)
        {
            // This call and the listing below use the same path and differ only in the HTTP
            // method.
            var request = @"/api/v2/Posts/" + projectId;
            return client.Post<PostModel>(request, body, token);
        }

        /// <summary>
        /// Returns a list of posts in the project owned by the current user.
        /// </summary>
        public Task<PostModel[]> GetByProjectId(string projectId, int? take = null, int? skip = null, string from = null, string to = null, CancellationToken token = default)
        {
            var request = @"/api/v2/Posts/" + projectId;

            var query = new List<string>();
            if (take != null) query.Add($"take={take}");
            if (skip != null) query.Add($"skip={skip}");
            if (from != null) query.Add("from=" + from);
            if (to != null) query.Add("to=" + to);

            if (query.Count > 0) {
                request += "?" + string.Join("&", query);
            }

            return client.Get<PostModel[]>(request, token);
        }

        /// <summary>
        /// Returns a list of post attachments in the project owned by
        /// the current user.
        /// </summary>
        public Task<AttachmentModel[]> GetFiles(string projectId, string search = null, int? take = null, int? skip = null, string from = null, string to = null, CancellationToken token = default)
        {
            // This fixed files segment sits where a post id goes, so a post whose id is files
            // would match this route instead.
            var request = @"/api/v2/Posts/" + projectId + "/files";

            var query = new List<string>();
            // Search text is not escaped, so spaces or ampersands must be encoded by the caller.
            if (search != null) query.Add("search=" + search);
            if (take != null) query.Add($"take={take}");
            if (skip != null) query.Add($"skip={skip}");
            if (from != null) query.Add("from=" + from);
            if (to != null) query.Add("to=" + to);

            if (query.Count > 0) {
                request += "?" + string.Join("&", query);
            }

            return client.Get<AttachmentModel[]>(request, token);
        }

        /// <summary>
        /// Returns the post with the given id.
        /// </summary>
        public Task<PostModel> GetById(string projectId, string id, CancellationToken token = default)
        {
            var request = @"/api/v2/Posts/" + projectId + "/" + id;
            return client.Get<PostModel>(request, token);
        }

        /// <summary>
        /// Deletes a post and its attachments.
        /// </summary>
        public Task<HttpResponseMessage> DeleteById(string projectId, string id, CancellationToken token = default)
        {
            var request = @"/api/v2/Posts/" + projectId + "/" + id;
            return client.Delete(request, token);
        }

        /// <summary>
        /// Creates a new post in a project.
        /// </summary>
        public Task<HttpResponseMessage> PostById(string projectId, string id, HttpContent form, CancellationToken token = default)
        {
            // The form is sent unchanged as multipart content, so the caller builds and owns the
            // HttpContent.
            var request = @"/api/v2/Posts/" + projectId + "/" + id;
            return client.PostForm(request, form, token);
        }

        /// <summary>
        /// Returns a post attachment with the given id.
        /// </summary>
        public Task<HttpResponseMessage> GetByAttachmentId(string projectId, string id, string attachmentId, bool? thumbnail = null, CancellationToken token = default)
        {
            var request = @"/api/v2/Posts/" + projectId + "/" + id + "/" + attachmentId;

            var query = new List<string>();
            // The interpolated bool gives True or False with a capital first letter, so the server
            // must accept that case.
            if (thumbnail != null) query.Add($"thumbnail={thumbnail}");

            if (query.Count > 0) {
                request += "?" + string.Join("&", query);
            }

            return client.Get(request, token);
        }

        /// <summary>
        /// Deletes a post attachment.
        /// </summary>
        public Task<HttpResponseMessage> DeleteByAttachmentId(string projectId, string id, string attachmentId, CancellationToken token = default)
        {
            var request = @"/api/v2/Posts/" + projectId + "/" + id + "/" + attachmentId;
            return client.Delete(request, token);
        }
    }
}
