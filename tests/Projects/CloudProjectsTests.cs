/*
 * Runs the cloud REST client against an in-process CloudHost to check project listing, project
 * overviews, post attachments and the not-found error. SignedIn starts a host on a free URL,
 * connects, and logs in with a password, asserting success at each step. Every test here calls it
 * first and stops the server at the end. RepositoryTests reuses it.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using CloudServer;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Api;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.Rest;
using Tests.WindowInput;
using Xunit;

namespace Tests.Projects
{
    public class CloudProjectsTests
    {
        /// <summary>
        /// Connecting must succeed before the password login. The server is returned together with
        /// the connection so the caller can stop it.
        /// </summary>
        internal static async Task<(CloudHost server, LanraTixConnection connection)> SignedIn()
        {
            var server = new CloudHost("geo@example.com");
            await server.StartAsync(StreamTests.FreeUrl());
            var connection = new LanraTixConnection(server.Url);
            Assert.Equal(ConnectResult.Success, await connection.TryConnect());
            Assert.Equal(SignInResult.Success, await connection.PasswordLogin("geo@example.com", "secret"));
            return (server, connection);
        }

        [Fact]
        public async Task ListsTheUsersProjectsAndShowsAProjectsOverview()
        {
            var (server, connection) = await SignedIn();
            var projects = connection.Api.Projects;
            // A fresh host has no projects for this user, so the list is empty before PutProjects.
            Assert.Empty(await projects.GetMe());
            var made = await projects.PutProjects(new CreateProjectModel { Name = "Outcrop", Description = "Cliff" });
            await projects.PutProjects(new CreateProjectModel { Name = "Quarry" });

            var listed = await projects.GetMe();
            // The listing is expected in creation order: Outcrop, then Quarry.
            Assert.Equal(new[] { "Outcrop", "Quarry" }, listed.Select(p => p.Name));
            Assert.Equal("Cliff", (await projects.GetById(made.Id)).Description);
            var overview = await projects.GetOverview(made.Id);
            // The creator is the only member, so NrOfMembers is 1, and no 3D content has been
            // added.
            Assert.Equal(1, overview.NrOfMembers);
            Assert.Empty(overview.Content3D);
            await server.StopAsync();
        }

        [Fact]
        public async Task PostsAPictureThatTheProjectListsAsAnAttachment()
        {
            var (server, connection) = await SignedIn();
            var api = connection.Api;
            var project = await api.Projects.PutProjects(new CreateProjectModel { Name = "Outcrop" });
            var post = await api.Posts.PostByProjectId(project.Id, new CreatePostModel { Content = "Layer" });
            var form = new MultipartFormDataContent();
            // The part is named files and typed image/png. Its three bytes are the body the
            // download below must return unchanged.
            form.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }) { Headers = { ContentType = new MediaTypeHeaderValue("image/png") } }, "files", "a.png");
            (await api.Posts.PostById(project.Id, post.Id, form)).EnsureSuccessStatusCode();

            var file = Assert.Single(await api.Posts.GetFiles(project.Id));
            Assert.Equal("a.png", file.FileName);
            using var download = await api.Posts.GetByAttachmentId(project.Id, post.Id, file.Id);
            Assert.Equal(new byte[] { 1, 2, 3 }, await download.Content.ReadAsByteArrayAsync());
            // The project overview lists the uploaded picture under the Images type.
            Assert.Equal("Images", Assert.Single((await api.Projects.GetOverview(project.Id)).Files).Type);
            await server.StopAsync();
        }

        [Fact]
        public async Task AMissingProjectIsNotFound()
        {
            var (server, connection) = await SignedIn();
            // RestException carries the HTTP status, which is NotFound for an unknown project id.
            var e = await Assert.ThrowsAsync<RestException>(() => connection.Api.Projects.GetOverview("missing"));
            Assert.Equal(HttpStatusCode.NotFound, e.StatusCode);
            await server.StopAsync();
        }
    }
}
