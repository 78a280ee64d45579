/*
 * Wraps the room presentation REST endpoints under /api/v2/rooms/{projectId}/presentations. Each
 * method joins its ids into that base path, then forwards it with the caller's cancellation token
 * to the injected IRestClient. It returns the client's task as is. Generic calls return typed
 * models, while HEAD, raw GET, DELETE, file POST and picture POST calls return the raw
 * HttpResponseMessage. Resources nest as presentation, then step, then that step's state and
 * files, with one picture per presentation, so a call needs the id of every level above it.
 */
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
namespace Talneto.LanraTix.Platform.Core.Cloud.Api
{
    public class RoomPresentationsApi
    {
        /// <summary>
        /// This is the only dependency. The constructor stores it unchecked, so it must be
        /// non-null, or the first request throws.
        /// </summary>
        private readonly IRestClient client;
        public RoomPresentationsApi(IRestClient client)
        {
            this.client = client;
        }
        /// <summary>
        /// Adds only the non-null filters, always in the order take, skip, from, to. For example,
        /// take 10, skip 20 and to "x" give "?take=10&amp;skip=20&amp;to=x". With all four null,
        /// the path carries no query at all.
        /// </summary>
        public Task<PresentationModel[]> GetPresentations(string projectId, int? take = default, int? skip = default, string from = null, string to = null, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations";
            var query = new System.Collections.Generic.List<string>();
            // take and skip are nullable, so zero is still sent as take=0; only null is left out.
            if (take != null)
                query.Add($"take={take}");
            if (skip != null)
                query.Add($"skip={skip}");
            if (from != null)
                query.Add("from=" + from);
            if (to != null)
                query.Add("to=" + to);
            // The "?" is added only when at least one pair exists, so a bare path never ends in
            // it.
            if (query.Count > 0) 
                path += "?" + string.Join("&", query);
            // Returns the client's task without awaiting it, so faults and cancellation surface
            // from that task.
            return client.Get<PresentationModel[]>(path, token);
        }

        /// <summary>
        /// Creates a presentation by posting the whole model to the collection path; the reply is
        /// typed as PresentationModel.
        /// </summary>
        public Task<PresentationModel> PostPresentations(string projectId, PresentationModel body, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations";
            return client.Post<PresentationModel>(path, body, token);
        }

        /// <summary>
        /// Appends the id to the collection path: projectId p1 and id abc give
        /// /api/v2/rooms/p1/presentations/abc.
        /// </summary>
        public Task<PresentationModel> GetById(string projectId, string id, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations/" + id;
            return client.Get<PresentationModel>(path, token);
        }

        /// <summary>
        /// Updates by POST rather than PUT, sending the whole model to the same path that GetById
        /// reads.
        /// </summary>
        public Task<PresentationModel> PostById(string projectId, string id, PresentationModel body, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations/" + id;
            return client.Post<PresentationModel>(path, body, token);
        }

        public Task<HttpResponseMessage> DeleteById(string projectId, string id, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations/" + id;
            return client.Delete(path, token);
        }

        public Task<PresentationStepModel> PostSteps(string projectId, string id, PresentationStepModel body, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations/" + id + "/steps";
            return client.Post<PresentationStepModel>(path, body, token);
        }

        /// <summary>
        /// Sends the whole step array via PUT to the same path where PostSteps posts a single step.
        /// The reply is typed as the parent PresentationModel, not as a step.
        /// </summary>
        public Task<PresentationModel> PutSteps(string projectId, string id, PresentationStepModel[] body, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations/" + id + "/steps";
            return client.Put<PresentationModel>(path, body, token);
        }

        /// <summary>
        /// The step is a string placed unchanged into the path, so projectId p1, id abc and step 2
        /// give .../presentations/abc/steps/2.
        /// </summary>
        public Task<PresentationStepModel> PostByStep(string projectId, string id, string step, PresentationStepModel body, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations/" + id + "/steps/" + step;
            return client.Post<PresentationStepModel>(path, body, token);
        }

        public Task<HttpResponseMessage> DeleteByStep(string projectId, string id, string step, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations/" + id + "/steps/" + step;
            return client.Delete(path, token);
        }

        /// <summary>
        /// A step has one state resource at .../steps/{step}/state. GetState, PostState and
        /// DeleteState share that path and differ only in the HTTP verb.
        /// </summary>
        public Task<RoomStateModel> GetState(string projectId, string id, string step, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations/" + id + "/steps/" + step + "/state";
            return client.Get<RoomStateModel>(path, token);
        }

        public Task<RoomStateModel> PostState(string projectId, string id, string step, RoomStateModel body, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations/" + id + "/steps/" + step + "/state";
            return client.Post<RoomStateModel>(path, body, token);
        }

        public Task<HttpResponseMessage> DeleteState(string projectId, string id, string step, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations/" + id + "/steps/" + step + "/state";
            return client.Delete(path, token);
        }

        /// <summary>
        /// A HEAD request returns only headers, so a caller can check a step file without
        /// downloading its body.
        /// </summary>
        public Task<HttpResponseMessage> HeadByFile(string projectId, string id, string step, string file, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations/" + id + "/steps/" + step + "/files/" + file;
            return client.Head(path, token);
        }

        public Task<HttpResponseMessage> GetByFile(string projectId, string id, string step, string file, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations/" + id + "/steps/" + step + "/files/" + file;
            return client.Get(path, token);
        }

        /// <summary>
        /// Passes null as the body, so the file name in the path is all this call supplies.
        /// </summary>
        public Task<HttpResponseMessage> PostByFile(string projectId, string id, string step, string file, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations/" + id + "/steps/" + step + "/files/" + file;
            return client.Post(path, null, token);
        }

        public Task<HttpResponseMessage> DeleteByFile(string projectId, string id, string step, string file, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations/" + id + "/steps/" + step + "/files/" + file;
            return client.Delete(path, token);
        }

        public Task<string[]> GetFiles(string projectId, string id, string step, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations/" + id + "/steps/" + step + "/files";
            return client.Get<string[]>(path, token);
        }

        /// <summary>
        /// Each presentation has one picture path, reached here with HEAD, GET, form POST and
        /// DELETE.
        /// </summary>
        public Task<HttpResponseMessage> HeadPicture(string projectId, string id, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations/" + id + "/picture";
            return client.Head(path, token);
        }

        public Task<HttpResponseMessage> GetPicture(string projectId, string id, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations/" + id + "/picture";
            return client.Get(path, token);
        }

        /// <summary>
        /// Unlike the file calls, this one takes HttpContent built by the caller and sends it
        /// through PostForm, so the caller assembles the form.
        /// </summary>
        public Task<HttpResponseMessage> PostPicture(string projectId, string id, HttpContent form, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations/" + id + "/picture";
            return client.PostForm(path, form, token);
        }

        public Task<HttpResponseMessage> DeletePicture(string projectId, string id, CancellationToken token = default)
        {
            string path = "/api/v2/rooms/" + projectId + "/presentations/" + id + "/picture";
            return client.Delete(path, token);
        }
    }
}
