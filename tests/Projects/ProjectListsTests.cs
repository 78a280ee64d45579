/*
 * Checks the projects panel's cloud demo list, its filters, and the retry of a project picture
 * download, each inside InRoom. InRoom hands the test body a container, the cloud service and the
 * server. Cloud is a side channel: it opens a second connection with its own login and runs one
 * API call to shape the server's data before the panel is refreshed. Every click on the panel is
 * followed by Pump with the condition the list must reach.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud.Api;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel;
using Talneto.LanraTixPlatform.Systems.MenuPanels.ProjectsPanel.Scripts;
using Talneto.LanraTixPlatform.Systems.MenuPanels.ProjectsPanel.Scripts.Filters;
using UnityEngine.UI;
using Xunit;
using static Tests.Projects.OpenProjectTests;
using Object = UnityEngine.Object;

namespace Tests.Projects
{
    // The projects panel's cloud demos and filters as the start builds them, and the project picture's download.
    public class ProjectListsTests
    {
        /// <summary>
        /// The results of TryConnect and PasswordLogin are not looked at. Only the call's own
        /// result is returned through Run.
        /// </summary>
        static T Cloud<T>(string url, Func<OpenApiRestClient, Task<T>> call) => Run(async () =>
        {
            var connection = new LanraTixConnection(url);
            await connection.TryConnect();
            await connection.PasswordLogin("geo@example.com", "x");
            return await call(connection.Api);
        });

        static string[] Titles(ProjectsList list) =>
            list.GetComponentsInChildren<ProjectThumbnail>().Select(t => t.GetComponentInChildren<TMPro.TMP_Text>().text).OrderBy(t => t).ToArray();

        static void Click(UnityEngine.Component button) => button.GetComponent<Button>().onClick.Invoke();

        // Job 1, cloud demos: the cloud demos category, chosen, and its refresh list the cloud's demos (not the user's projects) as cloud demos.
        [Fact]
        public void ListsTheCloudDemos()
        {
            // InRoom's trailing lambda puts one demo project, Volcano, on the server through the
            // API.
            InRoom((container, cloud, server) =>
            {
                var demos = ChooseCategory<CloudDemoProjectList>();
                Click(demos.GetComponentInChildren<RefreshProjectsButton>());
                // The null-conditional covers the time before any thumbnail exists. The wait ends
                // only once the thumbnail's info has been filled.
                Pump(() => demos.GetComponentInChildren<ProjectThumbnail>()?.ProjectThumbnailInfo != null, 4000);

                Assert.Equal(new[] { "Volcano" }, Titles(demos));
                var demo = demos.GetComponentInChildren<ProjectThumbnail>().ProjectThumbnailInfo.Project;
                // IsDemo on the server becomes ProjectType.CloudDemo on the client, and the
                // description carries over.
                Assert.Equal((ProjectType.CloudDemo, "Lava flows"), (demo.ProjectType, demo.Description));
            }, api => api.RestClient.Put("/api/v2/Projects", new ProjectModel { Name = "Volcano", Description = "Lava flows", IsDemo = true }));
        }

        // Job 1, filters: a filter button narrows the list and shows a chip, the chip removes it; the state options exclude
        // each other.
        [Fact]
        public void FiltersTheListByStoriesAndState()
        {
            InRoom((container, cloud, server) =>
            {
                // Adds Quarry with ProjectState1 and a presentation on Outcrop. With Outcrop and
                // Cliff from InRoom's trailing names, that makes three projects.
                Cloud(server.Url, async api =>
                {
                    await api.RestClient.Put("/api/v2/Projects", new ProjectModel { Name = "Quarry", State = ProjectState.ProjectState1 });
                    return await api.RoomPresentations.PostPresentations((await api.Projects.GetMe()).Single(p => p.Name == "Outcrop").Id, new PresentationModel { Name = "Tour" });
                });
                var list = Object.FindObjectOfType<CloudProjectsList>();
                Click(Object.FindObjectOfType<RefreshProjectsButton>());
                // Three titles: Cliff, Outcrop and Quarry.
                Pump(() => Titles(list).Length == 3, 4000);
                ProjectFilter Filter(string name) => Object.FindObjectsOfType<ProjectFilter>().Single(f => f.FilterName == name);
                string[] Chips() => Object.FindObjectOfType<ActiveFilterManager>().GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text).ToArray();

                Click(Filter("Stories"));
                Pump(() => Titles(list).Length == 1, 4000);
                // Stories leaves only Outcrop, the one project with a presentation. The chip shows
                // the filter's name and comes after the titles in this array.
                Assert.Equal(new[] { "Outcrop", "Stories" }, Titles(list).Concat(Chips()));
                // The chip's button removes its filter, so all three projects return and no chip
                // is left.
                Click(Object.FindObjectOfType<ActiveFilterButton>());
                Pump(() => Titles(list).Length == 3, 4000);
                Assert.Empty(Chips());

                // ProjectState1 keeps only Quarry.
                Click(Filter("ProjectState1"));
                Pump(() => Titles(list).Length == 1, 4000);
                Assert.Equal(new[] { "Quarry" }, Titles(list));
                // Choosing ProjectState0 replaces ProjectState1 instead of adding to it. The two
                // projects in state 0 show, with the single chip ProjectState0.
                Click(Filter("ProjectState0"));
                Pump(() => Titles(list).Length == 2, 4000);
                Assert.Equal(new[] { "Cliff", "Outcrop", "ProjectState0" }, Titles(list).Concat(Chips()));
            }, "Outcrop", "Cliff");
        }

        // Error path: a picture download that fails once is retried and succeeds; one that fails every time (five retries)
        // gives no picture.
        [Fact]
        public void RetriesAFailedPictureDownload()
        {
            InRoom((container, cloud, server) =>
            {
                var project = cloud.Projects.Projects.Single();
                var png = new byte[] { 1, 2, 3 };
                var form = new MultipartFormDataContent();
                form.Add(new ByteArrayContent(png) { Headers = { ContentType = new MediaTypeHeaderValue("image/png") } }, "files", "a.png");
                Cloud(server.Url, api => api.Projects.PostPicture(project.Id, form)).EnsureSuccessStatusCode();
                var requests = 0;
                // Fails runs for each request. Only the second request ending in /picture fails.
                server.Fails = r => r.Path.Value.EndsWith("/picture") && ++requests == 2;

                var image = Run(() => cloud.Projects.GetProjectImage(project.Id));
                Assert.Equal(png, File.ReadAllBytes(image.FileName));
                // The download ends after three requests, so one retry followed the single
                // failure.
                Assert.Equal(3, requests);

                // Counting resumes at 3. Request 4 still succeeds, then requests 5 to 10 fail: the
                // first try and five retries. That gives 4 + 6 in all and no image.
                server.Fails = r => r.Path.Value.EndsWith("/picture") && ++requests > 4;
                Assert.Null(Run(() => cloud.Projects.GetProjectImage(project.Id)));
                Assert.Equal(4 + 6, requests);
            });
        }
    }
}
