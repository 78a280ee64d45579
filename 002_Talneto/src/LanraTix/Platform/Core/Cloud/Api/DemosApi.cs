using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api
{
    /// <summary>
    /// Represents the DemosApi.
    /// </summary>
    public class DemosApi
    {
        /// <summary>
        /// Every request goes through this shared client, so auth, base address and serialization
        /// come from it and not from this class.
        /// </summary>
        readonly IRestClient client;

        /// <summary>
        /// Initializes an instance of <see cref="DemosApi"/>.
        /// </summary>
        public DemosApi(IRestClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Returns a list of demo projects.
        /// </summary>
        public Task<DemoProjectModel[]> GetDemos(CancellationToken token = default)
        {
            var request = @"/api/v2/Demos";
            // The path has no query string, so the full list is requested in one call with no
            // paging.
            return client.Get<DemoProjectModel[]>(request, token);
        }

        /// <summary>
        /// Creates a new demo project form the project with the given id.
        /// </summary>
        public Task<string> PostDemos(SetDemoProjectModel body, CancellationToken token = default)
        {
            var request = @"/api/v2/Demos";
            return client.Post<string>(request, body, token);
        }

        /// <summary>
        /// Creates a copy of the demo project.
        /// </summary>
        /// <param name="id">
        /// The id of the project containing the demo project.
        /// </param>
        public Task<ProjectModel> PostClone(string id, UpdateProjectModel body, CancellationToken token = default)
        {
            // The id is joined into the path as given, without escaping, so an id holding a slash
            // or question mark would change the route.
            var request = @"/api/v2/Demos/" + id + "/clone";
            return client.Post<ProjectModel>(request, body, token);
        }

        /// <summary>
        /// Converts the project with the given id to a demo project.
        /// </summary>
        /// <param name="id">
        /// The id of the project to convert to a demo project.
        /// </param>
        public Task<HttpResponseMessage> PostById(string id, SetDemoProjectModel body, CancellationToken token = default)
        {
            var request = @"/api/v2/Demos/" + id;
            return client.Post(request, body, token);
        }

        /// <summary>
        /// Removes a project from demos.
        /// </summary>
        /// <param name="id">
        /// The id of the project to remove from demos.
        /// </param>
        public Task<HttpResponseMessage> DeleteById(string id, CancellationToken token = default)
        {
            var request = @"/api/v2/Demos/" + id;
            return client.Delete(request, token);
        }

        /// <summary>
        /// Enables or disables the demo project.
        /// </summary>
        /// <param name="id">
        /// The id of the project with the demo project.
        /// </param>
        /// <param name="body">
        /// The new disabled state.
        /// </param>
        public Task<HttpResponseMessage> PostDisabled(string id, bool body, CancellationToken token = default)
        {
            // The bool itself is sent as the body, so true and false go to the same path and only
            // the body tells them apart.
            var request = @"/api/v2/Demos/" + id + "/disabled";
            return client.Post(request, body, token);
        }

        /// <summary>
        /// Updates the transform of the demo project.
        /// </summary>
        /// <param name="id">
        /// The id of the project with the demo project.
        /// </param>
        public Task<HttpResponseMessage> PostTransform(string id, SetDemoProjectModel body, CancellationToken token = default)
        {
            var request = @"/api/v2/Demos/" + id + "/transform";
            // This path differs from the disabled one only in its last segment, and it takes the
            // same body type used to create a demo.
            return client.Post(request, body, token);
        }
    }
}
