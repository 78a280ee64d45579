using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Player;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Api;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Project;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Tests.Collab;
using Tests.Shared;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Windows
{
    // A signed-in user in the shared room of a cloud project whose timeline holds the given files, the room scene loaded
    // and the project's root spawned as PhotonRoom does on joining, which opens the cloud project and loads its files.
    sealed class WindowsRoom : IDisposable
    {
        public readonly CollabApp App = new CollabApp();
        public readonly ProjectModel Project;

        public WindowsRoom(params (string name, string type, byte[] data)[] files)
        {
            Project = App.CloudProject("Outcrop");
            if (files.Length > 0) Post(files);
            App.JoinRoom(Project);
            SceneManager.LoadScene(Startup.RoomScene, LoadSceneMode.Additive);
            EngineLoop.Run(3);
            Assert.True(AppHarness.ProjectListsLoaded());
            var prefab = new GameObject("ProjectCollection");
            prefab.SetActive(false);
            prefab.AddComponent<ProjectCollection>();
            App.Resolve<BZProjectFactory>().Create(prefab).SetActive(true);
            var content = Resolve<IProjectContentService>();
            Assert.True(CollabApp.Pump(() => content.CloudFilesLoaded && content.GetCloudItemList().Count == files.Length));
        }

        public T Resolve<T>() => App.Resolve<T>();

        async System.Threading.Tasks.Task<LanraTixConnection> Connect()
        {
            var c = new LanraTixConnection(App.Url);
            await c.TryConnect();
            await c.PasswordLogin(CollabApp.User, "x");
            return c;
        }

        // A post with the files on the project's timeline, as another user's upload.
        public void Post(params (string name, string type, byte[] data)[] files) => CollabApp.Run(async () =>
        {
            var c = await Connect();
            var post = await c.Api.Posts.PostByProjectId(Project.Id, new CreatePostModel { Content = "Files" });
            var form = new MultipartFormDataContent();
            foreach (var (name, type, data) in files)
                form.Add(new ByteArrayContent(data) { Headers = { ContentType = new MediaTypeHeaderValue(type) } }, "files", name);
            return (await c.Api.Posts.PostById(Project.Id, post.Id, form)).EnsureSuccessStatusCode();
        });

        // A file in the project's data folder at the given path, as another user's upload.
        public void PostData(string path, string type, byte[] data) => CollabApp.Run(async () =>
            (await (await Connect()).Api.RestClient.PostForm($"/api/v2/Files/folder/{Project.Id}/{path}", new ByteArrayContent(data) { Headers = { ContentType = new MediaTypeHeaderValue(type) } }, default)).EnsureSuccessStatusCode());

        // The project's timeline files as the cloud holds them.
        public System.Collections.Generic.List<AttachmentModel> Files() => CollabApp.Run(async () => (await (await Connect()).Api.Posts.GetFiles(Project.Id)).ToList());

        public void Dispose() => App.Dispose();
    }
}
