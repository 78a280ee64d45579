using System;
using System.Linq;
using System.Threading.Tasks;
using CloudServer;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Api;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Tests.WindowInput;
using Xunit;

namespace Tests.Projects
{
    public class CloudProjectsTests
    {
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
            Assert.Empty(await projects.GetMe());
            var made = await projects.PutProjects(new CreateProjectModel { Name = "Outcrop", Description = "Cliff" });
            await projects.PutProjects(new CreateProjectModel { Name = "Quarry" });

            var listed = await projects.GetMe();
            Assert.Equal(new[] { "Outcrop", "Quarry" }, listed.Select(p => p.Name));
            Assert.Equal("Cliff", (await projects.GetById(made.Id)).Description);
            var overview = await projects.GetOverview(made.Id);
            Assert.Equal(1, overview.NrOfMembers);
            Assert.Empty(overview.Content3D);
            await server.StopAsync();
        }
    }
}
