/*
 * Wraps the /api/v2/License endpoints on the shared IRestClient. The methods read the current
 * user's license or one by id, send an assignment or a delete for an id, and list licenses with
 * optional paging. Each method builds its path and passes the cancellation token through. It
 * returns the client's task: a typed model for reads, and the raw HttpResponseMessage for Post and
 * Delete, so the caller checks the status.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api
{
    /// <summary>
    /// Represents the LicenseApi.
    /// </summary>
    public class LicenseApi
    {
        readonly IRestClient client;

        /// <summary>
        /// Initializes an instance of <see cref="LicenseApi"/>.
        /// </summary>
        public LicenseApi(IRestClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Uses the fixed segment me in place of an id, so the caller needs no id to read its own
        /// license.
        /// </summary>
        public Task<LicenseModel> GetMe(CancellationToken token = default)
        {
            var request = @"/api/v2/License/me";
            return client.Get<LicenseModel>(request, token);
        }

        public Task<LicenseModel> GetById(string id, CancellationToken token = default)
        {
            var request = @"/api/v2/License/" + id;
            return client.Get<LicenseModel>(request, token);
        }

        /// <summary>
        /// Sends the AssignLicenseModel to the id's path and leaves any check of the response
        /// status to the caller.
        /// </summary>
        public Task<HttpResponseMessage> PostById(string id, AssignLicenseModel body, CancellationToken token = default)
        {
            var request = @"/api/v2/License/" + id;
            return client.Post(request, body, token);
        }

        public Task<HttpResponseMessage> DeleteById(string id, CancellationToken token = default)
        {
            var request = @"/api/v2/License/" + id;
            return client.Delete(request, token);
        }

        /// <summary>
        /// Returns a license.
        /// </summary>
        public Task<LicenseModel[]> GetLicense(int? take = null, int? skip = null, string from = null, string to = null, CancellationToken token = default)
        {
            var request = @"/api/v2/License";

            // Filters are added only when set, in the order take, skip, from, to. For example,
            // skip 10 alone yields /api/v2/License?skip=10, and no filters yield the bare path.
            var query = new List<string>();
            if (take != null) query.Add($"take={take}");
            if (skip != null) query.Add($"skip={skip}");
            if (from != null) query.Add("from=" + from);
            if (to != null) query.Add("to=" + to);

            if (query.Count > 0) {
                request += "?" + string.Join("&", query);
            }

            return client.Get<LicenseModel[]>(request, token);
        }
    }
}
