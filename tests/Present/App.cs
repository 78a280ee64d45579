using System;
using System.IO;
using System.Linq;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Objects;
using System.Threading.Tasks;
using CloudServer;
using Player;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Platform.Build;
using UnityEngine;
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

        public App(bool signIn = true)
        {
            Run(() => Cloud.StartAsync(Tests.WindowInput.StreamTests.FreeUrl()));
            PlayerPrefs.DeleteAll();
            Startup.Start(Options.Parse(new[] { "--server", Cloud.Url, "--data", Data }));
            EngineLoop.RunFrame();
            Container = UnityEngine.Object.FindObjectOfType<SceneContext>().Container;
            if (!signIn) return;
            var cloud = Get<ILanraTixCloudService>();
            var server = Resources.Load<BuildConfig>("BuildConfig").LanraTixServersToForce[0];
            Run(() => cloud.ConnectToLanraTix(server));
            Run(() => cloud.PasswordSignIn(User, "x"));
            Get<ISignInService>().StoreSignInWithPincode("123456");
        }

        public T Get<T>() => Container.Resolve<T>();

        // A cloud project made on the server, then opened as the project loading does once its room is joined: selected,
        // made the cloud's active project, and marked loaded (which runs the project load handlers).
        public ProjectModel OpenProject(string name)
        {
            var cloud = Get<ILanraTixCloudService>();
            var made = Run(() => cloud.Api.Projects.PutProjects(new CreateProjectModel { Name = name }));
            Run(() => cloud.Projects.LoadAsync());
            var projects = Get<IProjectService>();
            projects.SelectedProject = cloud.Projects.Projects.First(p => p.Id == made.Id);
            cloud.SetActiveProject(new Project(new ItemId(made.Id)) { Name = name });
            projects.Loaded = true;
            return projects.SelectedProject;
        }

        public void Frames(int n) { for (var i = 0; i < n; i++) EngineLoop.RunFrame(); }

        public void Dispose()
        {
            EngineLoop.Reset();
            Run(() => Cloud.StopAsync());
        }
    }
}
