using System;
using CloudServer;
using System.Linq;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Objects;
using System.Threading.Tasks;
using Tests.Shared;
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
    internal sealed class App : AppHarness
    {
        public const string User = "pat@example.com";
        public readonly string Data = DataFolder("present");

        public App(bool signIn = true, string data = null, Action beforeStart = null, Action<CloudHost> serving = null) : base(User, serving)
        {
            Data = data ?? Data;
            PlayerPrefs.DeleteAll();
            beforeStart?.Invoke();
            StartApp(Url, Data);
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

        public T Get<T>() => Resolve<T>();

        public ProjectModel OpenProject(string name, Func<CloudProject, Task> made = null)
        {
            var cloud = Get<ILanraTixCloudService>();
            var model = Run(() => cloud.Api.Projects.PutProjects(new CreateProjectModel { Name = name }));
            // The room's lists have loaded (the cloud projects' list, its tab hidden while the user had no projects, never
            // wakes to reload on the cloud's announcement); then load until the projects hold it.
            Xunit.Assert.True(ProjectListsLoaded() && Settled());
            Until(() => { Run(() => cloud.Projects.LoadAsync()); return cloud.Projects.Projects.Any(p => p.Id == model.Id); });
            return Open(cloud.Projects.Projects.First(p => p.Id == model.Id), true, made);
        }

        // A demo on the cloud (the user is none of its members), listed in the cloud's demos and opened as a cloud demo.
        public ProjectModel OpenCloudDemo(string name)
        {
            var cloud = Get<ILanraTixCloudService>();
            var model = Run(() => cloud.Api.RestClient.Put<ProjectModel>("/api/v2/Projects", new ProjectModel { Name = name, IsDemo = true }, default));
            // The cloud announces it as a project (of which the user is no member): once the room's lists have reloaded,
            // load until the demos hold it and the projects don't.
            Xunit.Assert.True(ProjectListsLoaded() && Settled());
            Until(() => { Run(() => cloud.Projects.LoadAsync()); return cloud.Projects.Demos.Any(d => d.Id == model.Id) && cloud.Projects.Projects.All(p => p.Id != model.Id); });
            return Open(new ProjectModel { Id = model.Id, Name = name, IsDemo = true, ProjectType = ProjectType.CloudDemo, Participants = Array.Empty<ProjectMemberModel>() }, true);
        }

        public ProjectModel OpenDemo(string name) =>
            Open(new ProjectModel { Id = name, Name = name, IsDemo = true, ProjectType = ProjectType.LocalDemo, Participants = Array.Empty<ProjectMemberModel>() }, false);

        // Stands in for the opening that the projects job joins (the room join and the room's project loading): the
        // project's room on the local Photon stand-in, the project selected, made the cloud's active one and marked loaded.
        private ProjectModel Open(ProjectModel model, bool cloudProject, Func<CloudProject, Task> made = null)
        {
            Until(() => PhotonNetwork.CreateRoom(model.Name)); // refused while Photon still joins its lobby
            Get<IProjectService>().SelectedProject = model;
            if (cloudProject) Get<ILanraTixCloudService>().SetActiveProject(new Project(new ItemId(model.Id)) { Name = model.Name });
            if (made != null)
            {
                var project = Get<ILanraTixCloudService>().Projects.ActiveProject;
                Await(Task.Run(() => made(project)));
            }
            Get<IProjectService>().Loaded = true;
            Frames(5);
            return model;
        }

        public new void Frames(int n) => AppHarness.Frames(n);

        // Frames until the condition holds (the code awaits real delays).
        public new bool Until(Func<bool> condition, double seconds = Seconds) => AppHarness.Until(condition, seconds);
    }
}
