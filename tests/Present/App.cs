using System;
using System.IO;
using System.Linq;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Objects;
using System.Threading.Tasks;
using CloudServer;
using Player;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Projects;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Platform.Build;
using UnityEngine;
using UnityEngine.SceneManagement;
using Photon.Pun;
using Zenject;

namespace Tests.Present
{
    // The app as the start builds it, against the cloud stand-in, optionally signed in through the cloud service and the PIN.
    internal sealed class App : IDisposable
    {
        public const string User = "pat@example.com";
        public readonly CloudHost Cloud = new CloudHost(User);
        public readonly DiContainer Container;
        public readonly string Data = Path.Combine(Path.GetTempPath(), "talneto-present-" + Guid.NewGuid().ToString("N"));

        public static T Run<T>(Func<Task<T>> action) => Task.Run(action).GetAwaiter().GetResult();
        public static void Run(Func<Task> action) => Task.Run(action).GetAwaiter().GetResult();

        public App(bool signIn = true, string data = null, Action beforeStart = null)
        {
            Data = data ?? Data;
            Run(() => Cloud.StartAsync(Tests.WindowInput.StreamTests.FreeUrl()));
            PlayerPrefs.DeleteAll();
            beforeStart?.Invoke();
            Startup.Start(Options.Parse(new[] { "--server", Cloud.Url, "--data", Data }));
            EngineLoop.RunFrame();
            Container = UnityEngine.Object.FindObjectOfType<SceneContext>().Container;
            if (!signIn) return;
            var cloud = Get<ILanraTixCloudService>();
            var server = Resources.Load<BuildConfig>("BuildConfig").LanraTixServersToForce[0];
            Run(() => cloud.ConnectToLanraTix(server));
            Run(() => cloud.PasswordSignIn(User, "x"));
            Get<ISignInService>().StoreSignInWithPincode("123456");
            SceneManager.LoadScene(Startup.RoomScene, LoadSceneMode.Additive);
            Frames(2);
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(Startup.RoomScene));
        }

        public T Get<T>() => Container.Resolve<T>();

        public ProjectModel OpenProject(string name, Func<CloudProject, Task> made = null)
        {
            var cloud = Get<ILanraTixCloudService>();
            var model = Run(() => cloud.Api.Projects.PutProjects(new CreateProjectModel { Name = name }));
            // A list load already under way (the app's own) may not hold the new project yet: load until it does.
            Until(() => { Run(() => cloud.Projects.LoadAsync()); return cloud.Projects.Projects.Any(p => p.Id == model.Id); });
            return Open(cloud.Projects.Projects.First(p => p.Id == model.Id), true, made);
        }

        public ProjectModel OpenDemo(string name) =>
            Open(new ProjectModel { Id = name, Name = name, IsDemo = true, ProjectType = ProjectType.LocalDemo, Participants = Array.Empty<ProjectMemberModel>() }, false);

        // Stands in for the opening that the projects job joins (the room join and the room's project loading): the
        // project's room on the local Photon stand-in, the project selected, made the cloud's active one and marked loaded.
        private ProjectModel Open(ProjectModel model, bool cloudProject, Func<CloudProject, Task> made = null)
        {
            PhotonNetwork.CreateRoom(model.Name);
            Get<IProjectService>().SelectedProject = model;
            if (cloudProject) Get<ILanraTixCloudService>().SetActiveProject(new Project(new ItemId(model.Id)) { Name = model.Name });
            if (made != null)
            {
                var project = Get<ILanraTixCloudService>().Projects.ActiveProject;
                var making = Task.Run(() => made(project));
                Until(() => making.IsCompleted);
                making.GetAwaiter().GetResult();
            }
            Get<IProjectService>().Loaded = true;
            Frames(5);
            return model;
        }

        public void Frames(int n) { for (var i = 0; i < n; i++) EngineLoop.RunFrame(); }

        // Frames until the condition holds, a few milliseconds apart (the code awaits real delays), at most ten seconds.
        public bool Until(Func<bool> condition, double seconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition() && DateTime.UtcNow < end) { EngineLoop.RunFrame(); System.Threading.Thread.Sleep(2); }
            return condition();
        }

        // The Photon stand-in outlives the engine's reset: the next start must find it disconnected.
        public void Dispose()
        {
            PhotonNetwork.Disconnect();
            Until(() => PhotonNetwork.NetworkClientState == Photon.Realtime.ClientState.Disconnected);
            EngineLoop.Reset();
            Run(() => Cloud.StopAsync());
        }
    }
}
