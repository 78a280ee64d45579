using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts;
using CloudServer;
using Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel;
using Photon.Pun;
using Player;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.HEAD.Systems.FirstTimeUser;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Api;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Platform.Core.Cloud.Infrastructure;
using Talneto.LanraTixPlatform.Platform.Unity.Services.Interfaces;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Tests.Projects
{
    // The app as the start builds it, signed in against the cloud stand-in, first-time screens passed, in the room scene.
    public class OpenProjectTests
    {
        const string User = "geo@example.com";
        internal static T Run<T>(Func<Task<T>> action) => Task.Run(action).GetAwaiter().GetResult();

        internal static void Pump(Func<bool> until, int ms = 8000)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < ms && !until()) { EngineLoop.RunFrame(); Thread.Sleep(2); }
        }

        internal static void InRoom(Action<DiContainer, ILanraTixCloudService, string> job, string projectName = "Outcrop")
        {
            var url = Tests.WindowInput.StreamTests.FreeUrl();
            var server = new CloudHost(User);
            Run(async () => { await server.StartAsync(url); return 0; });
            try
            {
                Run(async () =>
                {
                    var connection = new LanraTixConnection(url);
                    await connection.TryConnect();
                    await connection.PasswordLogin(User, "x");
                    return await connection.Api.Projects.PutProjects(new CreateProjectModel { Name = projectName });
                });
                Startup.Start(Options.Parse(new[] { "--server", url, "--data", Path.Combine(Path.GetTempPath(), "talneto-projects-" + Guid.NewGuid().ToString("N")) }));
                Pump(() => false, 300);
                UnityEngine.Object.FindObjectOfType<TermsPanelController>().ContinueButton.onClick.Invoke();
                Pump(() => false, 200);
                UnityEngine.Object.FindObjectOfType<WelcomePanelController>().SkipButton.onClick.Invoke();
                var container = UnityEngine.Object.FindObjectOfType<SceneContext>().Container;
                var cloud = container.Resolve<ILanraTixCloudService>();
                Assert.Equal(ConnectResult.Success, Run(() => cloud.ConnectToLanraTix(new LanraTixServer { Name = "Local", Url = url })));
                Assert.Equal(SignInResult.Success, Run(() => cloud.PasswordSignIn(User, "x")));
                SceneManager.LoadSceneAsync(Startup.RoomScene, LoadSceneMode.Additive);
                Pump(() => false, 300);
                Assert.True(Run(() => cloud.Projects.LoadAsync()));
                job(container, cloud, url);
            }
            finally
            {
                PhotonNetwork.Disconnect();
                Pump(() => !PhotonNetwork.IsConnected, 1000);
                PhotonNetwork.OfflineMode = false;
                EngineLoop.Reset();
                Run(async () => { await server.StopAsync(); return 0; });
            }
        }

        // Jobs 3, 4 and 5: the project opens into a room with its cloud import (an empty project: no items); a modelled
        // item is added; closing asks to save, saving writes it to the project repository, the close prompt closes the
        // project; opened again, the item is back from the repository, made by its factory.
        // (One app-level test: a second start of the app in the same process sees the engine's leftovers.)
        [Fact]
        public void OpensSavesOnCloseAndReopensACloudProject()
        {
            InRoom((container, cloud, _) =>
            {
                var project = cloud.Projects.Projects.Single();
                var projects = container.Resolve<IProjectService>();
                var openAndClose = container.Resolve<IProjectOpenAndCloseService>();
                openAndClose.OpenProject(project);
                Pump(() => projects.Loaded && openAndClose.CanSaveProject);

                Assert.True(PhotonNetwork.InRoom);
                Assert.Equal("Outcrop", projects.ProjectCollection.name);
                Assert.Equal(IMPORTTYPE.CLOUD, projects.ImportType);
                Assert.Equal(project.Id, cloud.Projects.ActiveProject.Id);
                Assert.Empty(projects.Project.Items);

                projects.Project.Add(new GeoTarget(ItemId.NewItemId()) { Name = "Target A", IsModelled = true, Location = new Vector3(1, 2, 3), Shape = new GeoTargetPoint() });
                var saved = false;
                openAndClose.ProjectSavedByThisOrOtherUser += () => saved = true;
                var popup = UnityEngine.Object.FindObjectOfType<GenericPopupController>(true);
                var texts = container.Resolve<SaveAndCloseSettings>();
                UnityEngine.UI.Button Accept() => popup.gameObject.activeSelf ? popup.GetComponentsInChildren<GenericPopupButton>().FirstOrDefault()?.GetComponent<UnityEngine.UI.Button>() : null;
                var close = typeof(CloseProjectButton).GetField("m_closeProjectButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                ((UnityEngine.UI.Button)close.GetValue(UnityEngine.Object.FindObjectOfType<CloseProjectButton>(true))).onClick.Invoke();
                Pump(() => Accept() != null, 2000);
                Assert.Equal(texts.SaveTitle, popup.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
                Accept().onClick.Invoke();
                Pump(() => saved && Accept()?.interactable == true, 6000);
                Assert.True(saved);
                Assert.Equal(texts.CloseProjectTitle, popup.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
                Accept().onClick.Invoke();
                Pump(() => projects.SelectedProject == null);
                Assert.Null(projects.SelectedProject);
                Assert.False(PhotonNetwork.InRoom);

                openAndClose.OpenProject(project);
                Pump(() => projects.Loaded);
                var target = Assert.Single(projects.Project.FindItems<GeoTarget>());
                Assert.Equal(("Target A", new Vector3(1, 2, 3)), (target.Name, target.Location));
                Pump(() => projects.GameObjectLookUp.GetGameObjectWithViewModel(projects.ProjectViewModel.GetViewModel(target)) != null, 2000);
                Assert.NotNull(projects.GameObjectLookUp.GetGameObjectWithViewModel(projects.ProjectViewModel.GetViewModel(target)));
            });
        }
    }
}
