/*
 * Exposes the backend's REST endpoints as typed C# calls grouped by area. OpenApiRestClient builds
 * one wrapper per area and gives all of them the single IRestClient passed to its constructor, so
 * authorization and transport are set up in one place. Each method shown fills placeholders in a
 * relative path under /api/v2, sometimes appends a query string, and passes the path, body and
 * cancellation token to the client. Typed overloads return a deserialized model; the others return
 * the raw HttpResponseMessage. Nothing is sent until a method is called, and nothing is cached
 * between calls.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Assets.Talneto.LanraTixPlatform.Platform.Core.Cloud.Api;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api
{
    public class OpenApiRestClient
    {
        /// <summary>
        /// Every area wrapper gets the same restClient instance. The url is only stored in BaseUrl
        /// and is never joined to a path here; the wrappers pass relative paths and leave joining
        /// to the client.
        /// </summary>
        public OpenApiRestClient(string url, IRestClient restClient)
        {
            BaseUrl = url;
            RestClient = restClient;
            Accounts = new AccountsApi(restClient);
            LanraTix = new LanraTixApi(restClient);
            Demos = new DemosApi(restClient);
            Files = new FilesApi(restClient);
            License = new LicenseApi(restClient);
            Posts = new PostsApi(restClient);
            Projects = new ProjectsApi(restClient);
            RoomPresentations = new RoomPresentationsApi(restClient);
            RoomStates = new RoomStatesApi(restClient);
            UserManagement = new UserManagementApi(restClient);
        }

        public string BaseUrl { get; }
        public IRestClient RestClient { get; }

        /// <summary>
        /// Get the Accounts API for managing user accounts
        /// </summary>
        public AccountsApi Accounts { get; }

        /// <summary>
        /// Get the Application Api
        /// </summary>
        public LanraTixApi LanraTix { get; }

        /// <summary>
        /// Gets the Demos API
        /// </summary>
        public DemosApi Demos { get; }

        /// <summary>
        /// Gets the Files API for Uploading files
        /// </summary>
        public FilesApi Files { get; }

        /// <summary>
        /// Gets the License API for Account Licenses
        /// </summary>
        public LicenseApi License { get; }

        /// <summary>
        /// Gets the Posts API for Posts (Tweets)
        /// </summary>
        public PostsApi Posts { get; }

        /// <summary>
        /// Gets the Projects API for Account Projects
        /// </summary>
        public ProjectsApi Projects { get; }

        public RoomPresentationsApi RoomPresentations { get; }

        public RoomStatesApi RoomStates { get; }

        public UserManagementApi UserManagement { get; }
    }

    public class AccountsApi
    {
        /// <summary>
        /// Shared transport supplied by OpenApiRestClient. This class holds no other state, so its
        /// calls are independent of each other.
        /// </summary>
        private readonly IRestClient client;

        public AccountsApi(IRestClient client)
        {
            this.client = client;
        }

        public Task<AccountModel> PostById(string id, UpdateAccountModel body, CancellationToken token = default)
        {
            // The id is put into the template unchanged with string.Replace; for id "42" the path
            // becomes "/api/v2/Accounts/42". PostById, GetById and DeleteById use this same path
            // and differ only in HTTP method and result type.
            string path = "/api/v2/Accounts/{id}"
                .Replace("{id}", id);

            return client.Post<AccountModel>(path, body, token);
        }

        public Task<UserModel> GetById(string id, CancellationToken token = default)
        {
            string path = "/api/v2/Accounts/{id}"
                .Replace("{id}", id);

            return client.Get<UserModel>(path, token);
        }

        public Task<HttpResponseMessage> DeleteById(string id, CancellationToken token = default)
        {
            string path = "/api/v2/Accounts/{id}"
                .Replace("{id}", id);

            // Returns the raw response rather than a model, so the caller must check the status
            // and dispose it. With the RestClient in this codebase, a non-success status does not
            // throw on this path.
            return client.Delete(path, token);
        }

        public Task<AccountModel> GetMe(CancellationToken token = default)
        {
            // Takes no id; the fixed "me" segment selects the current user, so the result depends
            // on the authorization the client attaches.
            string path = "/api/v2/Accounts/me";

            return client.Get<AccountModel>(path, token);
        }

        /// <summary>
        /// Retrieves the current user's roles.
        /// </summary>
        public Task<string[]> GetRoles(CancellationToken token = default)
        {
            string path = "/api/v2/Accounts/me/roles";

            return client.Get<string[]>(path, token);
        }

        /// <summary>
        /// Get Account By email
        /// </summary>
        public Task<UserModel> GetByEmail(string email, CancellationToken token = default)
        {
            string path = "/api/v2/Accounts/email/{email}"
                .Replace("{email}", email);

            return client.Get<UserModel>(path, token);
        }

        public Task<UserModel> PostPicture(HttpContent form, CancellationToken token = default)
        {
            string path = "/api/v2/Accounts/me/picture";

            // Sends the caller-built HttpContent as the body unchanged, with no JSON
            // serialization, so the caller chooses the form layout and field names. The reply is
            // read as a UserModel.
            return client.PostForm<UserModel>(path, form, token);
        }

        public Task<HttpResponseMessage> DeletePicture(CancellationToken token = default)
        {
            string path = "/api/v2/Accounts/me/picture";

            return client.Delete(path, token);
        }

        public Task<HttpResponseMessage> GetPicture(string id, bool? thumbnail = default, CancellationToken token = default)
        {
            string path = "/api/v2/Accounts/{id}/picture"
                .Replace("{id}", id);

            var query = new System.Collections.Generic.List<string>();
            // Only a non-null thumbnail adds a parameter, and bool interpolation writes "True" or
            // "False". GetPicture("7", true) requests "/api/v2/Accounts/7/picture?thumbnail=True";
            // with null the path gets no "?".
            if (thumbnail != null) query.Add($"thumbnail={thumbnail}");
            if(query.Count > 0) path = path + "?" + string.Join("&", query);

            return client.Get(path, token);
        }

        /// <summary>
        /// Get the current meta avatar of the current user
        /// </summary>
        public Task<AvatarModel> GetAvatar(CancellationToken token = default)
        {
            string path = "/api/v2/Accounts/avatar";

            return client.Get<AvatarModel>(path, token);
        }

        /// <summary>
        /// Updates the Meta Avatar information of the current user
        /// </summary>
        public Task<HttpResponseMessage> PostAvatar(AvatarModel body, CancellationToken token = default)
        {
            string path = "/api/v2/Accounts/avatar";

            // Uses the untyped Post, so the AvatarModel is serialized as the body and the raw
            // response comes back without any model being read.
            return client.Post(path, body, token);
        }

        /// <summary>
        /// Deletes the Meta Avatar information of the current user
        /// </summary>
        public Task<HttpResponseMessage> DeleteAvatar(CancellationToken token = default)
        {
            string path = "/api/v2/Accounts/avatar";

            return client.Delete(path, token);
        }

        /// <summary>
        /// This overload reads another account's avatar by id, instead of the current user's fixed
        /// avatar path.
        /// </summary>
        public Task<AvatarModel> GetAvatar(string id, CancellationToken token = default)
        {
            string path = "/api/v2/Accounts/{id}/avatar"
                .Replace("{id}", id);

            return client.Get<AvatarModel>(path, token);
        }
    }

    /// <summary>
    /// Groups service-level endpoints that take no path parameters and forwards their fixed paths
    /// to the shared client.
    /// </summary>
    public class LanraTixApi
    {
        private readonly IRestClient client;

        public LanraTixApi(IRestClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Return IsAlive and versions of software for diagnostics
        /// </summary>
        public Task<IsAliveModel> GetIsAlive(CancellationToken token = default)
        {
            string path = "/api/v2/isAlive";

            return client.Get<IsAliveModel>(path, token);
        }

        /// <summary>
        /// Unsubscribe from mailing list
        /// </summary>
        public Task<HttpResponseMessage> GetUnsubscribe(CancellationToken token = default)
        {
            string path = "/api/v2/unsubscribe";

            return client.Get(path, token);
        }

        /// <summary>
        /// Get Configuration required for frontend
        /// </summary>
        public Task<BzConfigModel> GetConfig(CancellationToken token = default)
        {
            string path = "/api/v2/config";

            return client.Get<BzConfigModel>(path, token);
        }
    }
}
