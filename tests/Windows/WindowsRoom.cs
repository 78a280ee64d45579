using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Player;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Api;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Platform.Unity.Project;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Tests.Collab;
using Talneto.LanraTix.Platform.Unity.ARRooms.UIControls;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Windows
{
    // A signed-in user in the shared room of a cloud project whose timeline holds the given files, the room scene loaded
    // and the project's root spawned as PhotonRoom does on joining.
    sealed class WindowsRoom : IDisposable
    {
        public readonly CollabApp App = new CollabApp();
        public readonly ProjectModel Project;

        public WindowsRoom(params (string name, string type, byte[] data)[] files)
        {
            Project = App.CloudProject("Outcrop");
            CollabApp.Run(async () =>
            {
                var c = new LanraTixConnection(App.Url);
                await c.TryConnect();
                await c.PasswordLogin(CollabApp.User, "x");
                var post = await c.Api.Posts.PostByProjectId(Project.Id, new CreatePostModel { Content = "Files" });
                var form = new MultipartFormDataContent();
                foreach (var (name, type, data) in files)
                    form.Add(new ByteArrayContent(data) { Headers = { ContentType = new MediaTypeHeaderValue(type) } }, "files", name);
                return (await c.Api.Posts.PostById(Project.Id, post.Id, form)).EnsureSuccessStatusCode();
            });
            App.JoinRoom(Project);
            SceneManager.LoadScene(Startup.RoomScene, LoadSceneMode.Additive);
            EngineLoop.Run(3);
            if (PhotonRoom.room == null) new GameObject("PhotonRoom", typeof(Photon.Pun.PhotonView)).AddComponent<PhotonRoom>();
            if (Object.FindObjectOfType<SpaceController>(true) == null) new GameObject("Spaces").AddComponent<SpaceController>();
            var prefab = new GameObject("ProjectCollection");
            prefab.SetActive(false);
            prefab.AddComponent<ProjectCollection>();
            App.Resolve<BZProjectFactory>().Create(prefab).SetActive(true);
            Assert.True(CollabApp.Pump(() => Resolve<IProjectService>().Project != null));
            // The cloud's active project and the project's load event, as the cloud import does when the project opens.
            Assert.True(Resolve<ILanraTixCloudService>().SetActiveProject(Resolve<IProjectService>().Project));
            Resolve<IProjectLoadAndCloseEventsService>().InvokeProjectLoaded();
            var content = Resolve<IProjectContentService>();
            Assert.True(CollabApp.Pump(() => content.CloudFilesLoaded && content.GetCloudItemList().Count == files.Length));
        }

        public T Resolve<T>() => App.Resolve<T>();

        public void Dispose() { lock (App.Logs) System.IO.File.WriteAllLines("/tmp/windows.log", App.Logs); App.Dispose(); }
    }
}
