using System;
using System.Threading.Tasks;
using Tests.Shared;
using Player;
using Photon.Pun;
using System.Linq;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Api;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Platform.Core.Cloud.Infrastructure;
using Talneto.LanraTixPlatform.Platform.Unity.Services.Interfaces;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Tests.Collab
{
    // The app as the player starts it, against the cloud stand-in, pumped until Photon's lobby is joined.
    sealed class CollabApp : AppHarness
    {
        public const string User = "collab@example.com";

        public static new T Run<T>(Func<Task<T>> action) => AppHarness.Run(action);

        public readonly System.Collections.Generic.List<string> Logs = new System.Collections.Generic.List<string>();
        readonly Application.LogCallback m_log;

        public CollabApp(bool signIn = true) : base(User)
        {
            m_log = (message, stack, type) => { lock (Logs) Logs.Add(type == LogType.Exception ? message + stack : message); };
            Application.logMessageReceived += m_log;
            StartApp(Url, DataFolder("collab"));
            EngineLoop.RunFrame();
            Container = UnityEngine.Object.FindObjectOfType<SceneContext>().Container;
            Assert.True(Settled(() => PhotonNetwork.InLobby));
            if (!signIn) return;
            var cloud = Container.Resolve<ILanraTixCloudService>();
            Assert.Equal(ConnectResult.Success, Run(() => cloud.ConnectToLanraTix(new LanraTixServer { Name = "Local", Url = Url })));
            Assert.Equal(SignInResult.Success, Run(() => cloud.PasswordSignIn(User, "x")));
        }

        // Frames until the condition holds and the connection service's attempt has ended.
        public bool Settled(Func<bool> done, int ms = (int)(Seconds * 1000))
        {
            var connection = Resolve<Talneto.LanraTix.Platform.Unity.Services.IPhotonConnectionService>();
            return Pump(() => done() && connection.ConnectionAttempt?.IsFinished != false, ms);
        }

        // Opens the shared room of a project as ProjectOpenAndCloseService does, then creates the own player as PhotonRoom does on joining.
        public void JoinRoom(ProjectModel project)
        {
            var projects = Resolve<IProjectService>();
            projects.SelectedProject = project;
            Assert.True(Await(projects.JoinOrCreateRoomAsync(projects.IsCollaboration(), projects.GetWorkSpace())));
            var players = Resolve<IPlayerService>();
            players.CreateOwnedPlayer();
            Assert.True(Pump(() => players.ActivePlayers.Count == 1));
        }

        // A project the user owns in the cloud, as the app lists it.
        public ProjectModel CloudProject(string name)
        {
            Run(async () => { var c = new LanraTixConnection(Url); await c.TryConnect(); await c.PasswordLogin(User, "x"); return await c.Api.Projects.PutProjects(new CreateProjectModel { Name = name }); });
            var projects = Resolve<ILanraTixCloudService>().Projects;
            Assert.True(Run(() => projects.LoadAsync()));
            return projects.Projects.Single(p => p.Name == name);
        }

        // Opens a cloud project into the room scene as the user does, through ProjectOpenAndCloseService.
        public IProjectService OpenProject(string name)
        {
            var project = CloudProject(name);
            SceneManager.LoadSceneAsync(Startup.RoomScene, LoadSceneMode.Additive);
            Assert.True(Pump(() => SceneManager.GetSceneByName(Startup.RoomScene).isLoaded) && ProjectListsLoaded());
            var projects = Resolve<IProjectService>();
            Resolve<IProjectOpenAndCloseService>().OpenProject(project);
            Assert.True(Settled(() => projects.Loaded && Resolve<IPlayerService>().ActivePlayers.Count == 1));
            return projects;
        }

        public static T Find<T>(string name) where T : Component => UnityEngine.Object.FindObjectsOfType<T>(true).First(c => c.name == name);

        // Frames until the condition holds (async continuations and Photon's callbacks run inside them).
        public static bool Pump(Func<bool> done, int ms = (int)(Seconds * 1000)) => Until(() =>
        {
            UnityEngine.Debug.unityLogger.logEnabled = true; // the app's logging settings turn it off; the tests read the log
            return done();
        }, ms / 1000.0);

        // Runs an async call of the app on the frame loop, pumping frames until it ends.
        public static new T Await<T>(Task<T> task)
        {
            Assert.True(Pump(() => task.IsCompleted));
            return task.GetAwaiter().GetResult();
        }

        public override void Dispose()
        {
            Application.logMessageReceived -= m_log;
            base.Dispose();
        }
    }
}
