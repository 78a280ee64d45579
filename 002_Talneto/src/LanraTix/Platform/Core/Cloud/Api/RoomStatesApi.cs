/*
 * Wraps the room state REST endpoints under /api/v2/rooms/{projectId}/states. Each method builds
 * its path from the given ids and forwards it, with the cancellation token, to the injected
 * IRestClient. States can be listed with paging filters, created, fetched as the latest or by id,
 * updated and deleted. Each state has a files collection reached by file name. Typed calls return
 * models or name arrays; HEAD, raw GET, DELETE and file POST calls return the raw
 * HttpResponseMessage.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
namespace Talneto.LanraTix.Platform.Core.Cloud.Api
{
    public class RoomStatesApi
    {
        /// <summary>
        /// This is the sole dependency. It is stored unchecked, so it must be non-null before any
        /// call.
        /// </summary>
        private readonly IRestClient client;
        public RoomStatesApi(IRestClient client)
        {
            this.client = client;
        }
        /// <summary>
        /// Adds only the non-null filters, in the fixed order take, skip, from, to. Take 5 with
        /// from "a" gives "?take=5&amp;from=a", and all null leaves the bare path.
        /// </summary>
        public Task<RoomStateModel[]> GetStates(string projectId, int? take = default, int? skip = default, string from = null, string to = null, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/states";
            var query = new System.Collections.Generic.List<string>();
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
            // Returns the client's task without awaiting it, so faults surface from that task.
            return client.Get<RoomStateModel[]>(path, token);
        }


        public Task<RoomStateModel> PostStates(string projectId, RoomStateModel body, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/states";
            return client.Post<RoomStateModel>(path, body, token);
        }

        /// <summary>
        /// Reads the fixed "latest" segment, so the caller needs no state id.
        /// </summary>
        public Task<RoomStateModel> GetLatest(string projectId, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/states/latest";
            return client.Get<RoomStateModel>(path, token);
        }

        public Task<RoomStateModel> GetByStateId(string projectId, string stateId, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/states/" + stateId;
            return client.Get<RoomStateModel>(path, token);
        }


        /// <summary>
        /// Updates a state by POST to its id path, the same path that GetByStateId and
        /// DeleteByStateId use.
        /// </summary>
        public Task<RoomStateModel> PostByStateId(string projectId, string stateId, RoomStateModel body, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/states/" + stateId;
            return client.Post<RoomStateModel>(path, body, token);
        }

        /// <summary>
        /// Returns the raw response; no status check happens here.
        /// </summary>
        public Task<HttpResponseMessage> DeleteByStateId(string projectId, string stateId, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/states/" + stateId;
            return client.Delete(path, token);
        }

        /// <summary>
        /// HEAD returns headers only, letting a caller check a state file without downloading it.
        /// </summary>
        public Task<HttpResponseMessage> HeadByFile(string projectId, string stateId, string file, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/states/" + stateId + "/files/" + file;
            return client.Head(path, token);
        }

        public Task<HttpResponseMessage> GetByFile(string projectId, string stateId, string file, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/states/" + stateId + "/files/" + file;
            return client.Get(path, token);
        }

        /// <summary>
        /// Passes null as the body; only the file name in the path is sent.
        /// </summary>
        public Task<HttpResponseMessage> PostByFile(string projectId, string stateId, string file, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/states/" + stateId + "/files/" + file;
            return client.Post(path, null, token);
        }

        public Task<HttpResponseMessage> DeleteByFile(string projectId, string stateId, string file, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/states/" + stateId + "/files/" + file;
            return client.Delete(path, token);
        }

        /// <summary>
        /// Lists the state's files as a string array read from the files collection path.
        /// </summary>
        public Task<string[]> GetFiles(string projectId, string stateId, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/states/" + stateId + "/files";
            return client.Get<string[]>(path, token);
        }
    }
}
