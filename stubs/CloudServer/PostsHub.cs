// Stand-in cloud's /hubs/posts SignalR hub (JSON protocol, members in PascalCase). Client to server: JoinProject/
// LeaveProject(projectId) enter and leave the project's group, Open(projectId) marks the project viewed, Close(projectId).
// Server to client: ProjectUpdated(project) and ProjectDeleted(id) to everyone; PresentationUpdated({ProjectId,
// PresentationId, StepId}) and HeadChanged({Repository}) to the project's group.
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;

namespace CloudServer
{
    public sealed class PostsHub : Hub
    {
        private readonly CloudHost m_server;

        public PostsHub(CloudHost server) => m_server = server;

        public static string Group(string projectId) => "project:" + projectId;

        public Task JoinProject(string projectId) => Groups.AddToGroupAsync(Context.ConnectionId, Group(projectId));

        public Task LeaveProject(string projectId) => Groups.RemoveFromGroupAsync(Context.ConnectionId, Group(projectId));

        public void Open(string projectId)
        {
            if (m_server.Projects.Get(projectId) is not { } p) return;
            p["LastViewedTime"] = Http.Now();
            m_server.Store.Put(Projects.Collection, projectId, p);
        }

        /// <summary>Closing keeps nothing: the project's last view was stamped when it was opened.</summary>
        public void Close(string projectId)
        {
        }

        /// <summary>What the REST endpoints announce on the hub.</summary>
        public sealed class Events
        {
            private readonly IHubContext<PostsHub> m_hub;

            public Events(IHubContext<PostsHub> hub) => m_hub = hub;

            public Task ProjectUpdated(JsonObject project) => m_hub.Clients.All.SendAsync("ProjectUpdated", project);

            public Task ProjectDeleted(string id) => m_hub.Clients.All.SendAsync("ProjectDeleted", id);

            public Task PresentationUpdated(string projectId, string presentationId, string stepId) =>
                m_hub.Clients.Group(Group(projectId)).SendAsync("PresentationUpdated",
                    new JsonObject { ["ProjectId"] = projectId, ["PresentationId"] = presentationId, ["StepId"] = stepId });

            public Task HeadChanged(string projectId) =>
                m_hub.Clients.Group(Group(projectId)).SendAsync("HeadChanged", new JsonObject { ["Repository"] = projectId });
        }
    }
}
