/*
 * Wraps the user management REST endpoints under /api/v2/UserManagement, forwarding each request
 * with its cancellation token to the injected IRestClient. Accounts can be searched with paging,
 * read, updated, enabled or disabled, and deleted by id. A report is fetched as a raw response.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
namespace Talneto.LanraTix.Platform.Core.Cloud.Api
{
    public class UserManagementApi
    {
        private readonly IRestClient client;
        public UserManagementApi(IRestClient client)
        {
            this.client = client;
        }
        /// <summary>
        /// Uses the same query rules as the room lists, with search placed first. Search "ann" with
        /// take 10 gives "?search=ann&amp;take=10", and null arguments are skipped.
        /// </summary>
        public Task<AccountModel[]> GetUserManagement(string search = null, int? take = default, int? skip = default, string from = null, string to = null, CancellationToken token = default)
        {
            string path = "/api/v2/UserManagement";
            var query = new System.Collections.Generic.List<string>();
            if (search != null)
                query.Add("search=" + search);
            if (take != null)
                query.Add($"take={take}");
            if (skip != null)
                query.Add($"skip={skip}");
            if (from != null)
                query.Add("from=" + from);
            if (to != null)
                query.Add("to=" + to);
            if (query.Count > 0) 
                path += "?" + string.Join("&", query);
            return client.Get<AccountModel[]>(path, token);
        }

        public Task<AccountModel> GetById(string id, CancellationToken token = default)
        {
            string path = "/api/v2/UserManagement/" + id;
            return client.Get<AccountModel>(path, token);
        }

        public Task<HttpResponseMessage> DeleteById(string id, CancellationToken token = default)
        {
            string path = "/api/v2/UserManagement/" + id;
            return client.Delete(path, token);
        }

        /// <summary>
        /// Posts an UpdateUserModel but reads the reply as an AccountModel.
        /// </summary>
        public Task<AccountModel> PostById(string id, UpdateUserModel body, CancellationToken token = default)
        {
            string path = "/api/v2/UserManagement/" + id;
            return client.Post<AccountModel>(path, body, token);
        }

        /// <summary>
        /// Sends a bare bool as the body to the enabled sub-path, so true and false go to the same
        /// endpoint.
        /// </summary>
        public Task<AccountModel> PostEnabled(string id, bool body, CancellationToken token = default)
        {
            string path = "/api/v2/UserManagement/" + id + "/enabled";
            return client.Post<AccountModel>(path, body, token);
        }

        /// <summary>
        /// Returns the untyped response, so the caller reads the report content and status itself.
        /// </summary>
        public Task<HttpResponseMessage> GetReport(CancellationToken token = default)
        {
            string path = "/api/v2/UserManagement/report";
            return client.Get(path, token);
        }
    }
}
