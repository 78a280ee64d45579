using System;
using System.Linq;
using System.Threading.Tasks;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts;
using CloudServer;
using Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel;
using Talneto.LanraTixPlatform.Systems.MenuPanels.ProjectsPanel.Scripts;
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
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Tests.Shared;
using Zenject;

namespace Tests.Projects
{
    // The app as the start builds it, signed in against the cloud stand-in, first-time screens passed, in the room scene.
    public class OpenProjectTests
    {
        const string User = "geo@example.com";
        internal static T Run<T>(Func<Task<T>> action) => AppHarness.Run(action);

        internal static void Pump(Func<bool> until, int ms = (int)(AppHarness.Seconds * 1000)) => AppHarness.Until(until, ms / 1000.0);

        // Started on the main thread as the UI starts it (so the hub it opens calls back there, as Best.SignalR's does).
        static T OnMain<T>(Func<Task<T>> action) => AppHarness.Await(action());

        internal static void InRoom(Action<DiContainer, ILanraTixCloudService, CloudHost> job, params string[] projectNames) => InRoom(job, null, projectNames);

        internal static void InRoom(Action<DiContainer, ILanraTixCloudService, CloudHost> job, Func<OpenApiRestClient, Task> made, params string[] projectNames) => InRoom(job, made, null, projectNames);

        // `made` adds to the user's cloud what the room should find when it loads; `beforeRoom` sets up the started app before
        // the room (and its lists) loads.
        internal static void InRoom(Action<DiContainer, ILanraTixCloudService, CloudHost> job, Func<OpenApiRestClient, Task> made, Action<DiContainer> beforeRoom, params string[] projectNames)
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
                    foreach (var name in projectNames.DefaultIfEmpty("Outcrop"))
                        await connection.Api.Projects.PutProjects(new CreateProjectModel { Name = name });
                    if (made != null) await made(connection.Api);
                    return 0;
                });
                AppHarness.StartApp(url, AppHarness.DataFolder("projects"));
                Pump(() => false, 300);
                UnityEngine.Object.FindObjectOfType<TermsPanelController>().ContinueButton.onClick.Invoke();
                Pump(() => false, 200);
                UnityEngine.Object.FindObjectOfType<WelcomePanelController>().SkipButton.onClick.Invoke();
                var container = UnityEngine.Object.FindObjectOfType<SceneContext>().Container;
                var cloud = container.Resolve<ILanraTixCloudService>();
                Assert.Equal(ConnectResult.Success, OnMain(() => cloud.ConnectToLanraTix(new LanraTixServer { Name = "Local", Url = url })));
                Assert.Equal(SignInResult.Success, OnMain(() => cloud.PasswordSignIn(User, "x")));
                beforeRoom?.Invoke(container);
                SceneManager.LoadSceneAsync(Startup.RoomScene, LoadSceneMode.Additive);
                Pump(() => false, 300);
                Assert.True(Run(() => cloud.Projects.LoadAsync()));
                UnityEngine.Object.FindObjectOfType<ProjectsSearchBar>().ClearSearch(); // the search term is shared (static) across scenes
                job(container, cloud, server);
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
                Assert.Empty(projects.Project.FindItems<GeoTarget>());

                projects.Project.Add(new GeoTarget(ItemId.NewItemId()) { Name = "Target A", IsModelled = true, Location = new Vector3(1, 2, 3), Shape = new GeoTargetPoint() });
                var saved = false;
                openAndClose.ProjectSavedByThisOrOtherUser += () => saved = true;
                var popup = UnityEngine.Object.FindObjectOfType<GenericPopupController>(true);
                var texts = container.Resolve<SaveAndCloseSettings>();
                var close = typeof(CloseProjectButton).GetField("m_closeProjectButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                ((UnityEngine.UI.Button)close.GetValue(UnityEngine.Object.FindObjectOfType<CloseProjectButton>(true))).onClick.Invoke();
                Pump(() => Accept() != null);
                Assert.Equal(texts.SaveTitle, popup.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
                Accept().onClick.Invoke();
                Pump(() => saved && Accept()?.interactable == true);
                Assert.True(saved);
                Assert.Equal(texts.CloseProjectTitle, popup.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
                Accept().onClick.Invoke();
                Pump(() => projects.SelectedProject == null);
                Assert.Null(projects.SelectedProject);

                openAndClose.OpenProject(project);
                Pump(() => projects.Loaded);
                var target = Assert.Single(projects.Project.FindItems<GeoTarget>());
                Assert.Equal(("Target A", new Vector3(1, 2, 3)), (target.Name, target.Location));
                Pump(() => projects.GameObjectLookUp.GetGameObjectWithViewModel(projects.ProjectViewModel.GetViewModel(target)) != null);
                Assert.NotNull(projects.GameObjectLookUp.GetGameObjectWithViewModel(projects.ProjectViewModel.GetViewModel(target)));
            });
        }

        // Clicks the thumbnail until the details page shows (a list refiltered meanwhile replaces its cells), then the page's
        // open button.
        internal static void OpenFrom(Func<ProjectThumbnail> thumbnail)
        {
            var start = UnityEngine.Object.FindObjectOfType<StartProjectButton>(true);
            Pump(() => { thumbnail()?.GetComponent<UnityEngine.UI.Button>().onClick.Invoke(); return start.isActiveAndEnabled; });
            start.GetComponentInChildren<UnityEngine.UI.Button>(true).onClick.Invoke();
        }

        // The shown popup's accept button (null while no popup shows).
        static UnityEngine.UI.Button Accept()
        {
            var popup = UnityEngine.Object.FindObjectOfType<GenericPopupController>(true);
            return popup.gameObject.activeSelf ? popup.GetComponentsInChildren<GenericPopupButton>().FirstOrDefault()?.GetComponent<UnityEngine.UI.Button>() : null;
        }

        // Opens the room's cloud project as the open button does, and adds a modelled geo target to it.
        static void OpenWithATarget(DiContainer container, ILanraTixCloudService cloud)
        {
            var projects = container.Resolve<IProjectService>();
            var openAndClose = container.Resolve<IProjectOpenAndCloseService>();
            openAndClose.OpenProject(cloud.Projects.Projects.Single());
            Pump(() => projects.Loaded && openAndClose.CanSaveProject);
            projects.Project.Add(new GeoTarget(ItemId.NewItemId()) { Name = "Target A", IsModelled = true, Location = new Vector3(1, 2, 3), Shape = new GeoTargetPoint() });
        }

        // Job 15 and 16 from the hand menu: once the project can be saved its save button shows and saves it; the exit
        // button closes it through the close prompts.
        [Fact]
        public void SavesAndExitsAProjectFromTheHandMenu()
        {
            InRoom((container, cloud, _) =>
            {
                var save = UnityEngine.Object.FindObjectOfType<HandMenuSaveButton>(true);
                Assert.False(save.GetComponent<HandMenuButton>().IsActive);
                OpenWithATarget(container, cloud);
                Pump(() => save.GetComponent<HandMenuButton>().IsActive);
                var openAndClose = container.Resolve<IProjectOpenAndCloseService>();
                var saves = 0;
                openAndClose.ProjectSavedByThisOrOtherUser += () => saves++;
                save.GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
                Pump(() => saves == 1);
                Assert.Null(Accept());

                UnityEngine.Object.FindObjectOfType<HandMenuExitButton>(true).GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
                Pump(() => Accept() != null);
                Accept().onClick.Invoke();
                Pump(() => saves == 2 && Accept()?.interactable == true);
                Accept().onClick.Invoke();
                var projects = container.Resolve<IProjectService>();
                Pump(() => projects.SelectedProject == null);
                Assert.Null(projects.SelectedProject);
            });
        }

        // Job 2, content: a saved project's details count its 3D content by type.
        [Fact]
        public void CountsASavedProjectsContentInItsDetails()
        {
            InRoom((container, cloud, _) =>
            {
                OpenWithATarget(container, cloud);
                var openAndClose = container.Resolve<IProjectOpenAndCloseService>();
                var saved = false;
                openAndClose.ProjectSavedByThisOrOtherUser += () => saved = true;
                openAndClose.SaveProject();
                Pump(() => saved);
                UnityEngine.Object.FindObjectOfType<RefreshProjectsButton>().GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                var content = UnityEngine.Object.FindObjectOfType<ProjectContentInfoSection>(true);
                ProjectThumbnail Thumbnail() => UnityEngine.Object.FindObjectOfType<CloudProjectsList>()?.GetComponentInChildren<ProjectThumbnail>();
                Pump(() => { Thumbnail()?.GetComponent<UnityEngine.UI.Button>().onClick.Invoke(); return content.gameObject.activeInHierarchy; });
                var rows = content.transform.parent.Find("ContentTable").GetComponentsInChildren<ProjectInfoItem>();
                Assert.Contains("geo-target: 1", rows.Select(r => string.Join(" ", r.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text))));
            });
        }

        // Job 1 (and job 3's entry): the projects panel lists the user's cloud projects as thumbnails once the room is
        // entered, the search bar filters them, clicking a thumbnail and the open button opens that project.
        [Fact]
        public void ListsSearchesAndOpensACloudProjectFromItsThumbnail()
        {
            InRoom((container, cloud, _) =>
            {
                var list = UnityEngine.Object.FindObjectOfType<CloudProjectsList>();
                string[] Titles() => list.GetComponentsInChildren<ProjectThumbnail>().Select(t => t.GetComponentInChildren<TMPro.TMP_Text>().text).OrderBy(t => t).ToArray();
                Pump(() => Titles().Length == 2);
                Assert.Equal(new[] { "Outcrop", "Quarry" }, Titles());

                UnityEngine.Object.FindObjectOfType<ProjectsSearchBar>().GetComponentInParent<Canvas>().GetComponentsInChildren<TMPro.TMP_InputField>().Single().text = "QUAR";
                Pump(() => Titles().Length == 1);
                Assert.Equal(new[] { "Quarry" }, Titles());

                var projects = container.Resolve<IProjectService>();
                OpenFrom(() => list.GetComponentsInChildren<ProjectThumbnail>().FirstOrDefault(t => t.ProjectThumbnailInfo != null));
                Pump(() => projects.Loaded);
                Assert.Equal("Quarry", projects.SelectedProject.Name);
                Assert.Equal("Quarry", projects.ProjectCollection.name);
                var closed = false;
                container.Resolve<IProjectOpenAndCloseService>().CloseProject(() => closed = true, false);
                Pump(() => closed);
            }, "Outcrop", "Quarry");
        }

        // Job 2: a clicked thumbnail's details show the project's description and its overview's file counts.
        [Fact]
        public void ShowsAProjectsDetailsFromItsOverview()
        {
            InRoom((container, cloud, server) =>
            {
                Run(async () =>
                {
                    var connection = new LanraTixConnection(server.Url);
                    await connection.TryConnect();
                    await connection.PasswordLogin(User, "x");
                    var project = await connection.Api.Projects.PutProjects(new CreateProjectModel { Name = "Cliff", Description = "Sandstone cliff" });
                    var post = await connection.Api.Posts.PostByProjectId(project.Id, new CreatePostModel { Content = "Photo" });
                    var form = new System.Net.Http.MultipartFormDataContent();
                    form.Add(new System.Net.Http.ByteArrayContent(new byte[] { 1 }) { Headers = { ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/png") } }, "files", "a.png");
                    return await connection.Api.Posts.PostById(project.Id, post.Id, form);
                });
                UnityEngine.Object.FindObjectOfType<RefreshProjectsButton>().GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                ProjectThumbnail Thumbnail() => UnityEngine.Object.FindObjectOfType<CloudProjectsList>().GetComponentsInChildren<ProjectThumbnail>().FirstOrDefault(t => t.ProjectThumbnailInfo?.Project.Name == "Cliff");
                var description = UnityEngine.Object.FindObjectOfType<ProjectDescriptionSection>(true);
                // The list refreshes when the hub reports the project changed, so the click goes to the thumbnail shown now.
                Pump(() => { Thumbnail()?.GetComponent<UnityEngine.UI.Button>().onClick.Invoke(); return description.gameObject.activeInHierarchy; });
                Assert.True(description.gameObject.activeInHierarchy);
                Assert.Equal("Sandstone cliff", description.transform.parent.Find("DescriptionText").GetComponent<TMPro.TMP_Text>().text);
                var row = Assert.Single(description.transform.parent.Find("FilesTable").GetComponentsInChildren<ProjectInfoItem>());
                Assert.Equal(new[] { "Images:", "1" }, row.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text));
            });
        }

        // Clicks the category tab of the list (shown once the panel found it has content); the list is shown in its place.
        internal static T ChooseCategory<T>() where T : ProjectsList
        {
            var tab = UnityEngine.Object.FindObjectsOfType<ProjectCategoryToggle>(true).Single(t => t.name == UnityEngine.Object.FindObjectOfType<T>(true).name);
            Pump(() => tab.isActiveAndEnabled);
            tab.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal(new[] { tab.name }, UnityEngine.Object.FindObjectsOfType<ProjectsList>().Select(l => l.name));
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        // Job 3 for a local demo: choosing the local demos category lists the shipped demos; opening "1. Simple Geology"
        // imports its geology items from StreamingAssets.
        [Fact]
        public void OpensTheShippedLocalDemo()
        {
            InRoom((container, cloud, _) =>
            {
                var demos = ChooseCategory<LocalDemoProjectsList>();
                UnityEngine.Object.FindObjectOfType<ProjectsSearchBar>().GetComponentInParent<Canvas>().GetComponentsInChildren<TMPro.TMP_InputField>().Single().text = "simple";
                ProjectThumbnail Thumbnail() => demos.GetComponentsInChildren<ProjectThumbnail>().FirstOrDefault(t => t.ProjectThumbnailInfo?.Project.Name == "1. Simple Geology");
                var projects = container.Resolve<IProjectService>();
                OpenFrom(Thumbnail);
                Pump(() => projects.Loaded);

                Assert.Equal(IMPORTTYPE.LOCAL, projects.ImportType);
                var targets = projects.Project.FindItems<GeoTarget>().OrderBy(t => t.Name).ToArray();
                Assert.Equal(new[] { "Target North", "Target South" }, targets.Select(t => t.Name));
                Assert.Equal(new Vector3(100, 200, -1500), targets[0].Location);
                Assert.Equal(80f, ((GeoTargetRectangular)targets[0].Shape).HalfLength);
                // Each target gets its object.
                var items = (Talneto.LanraTix.Platform.Unity.Controllers.ProjectViewModel)projects.ProjectViewModel;
                Pump(() => targets.All(t => items.GetViewModel(t) is { } vm && projects.GameObjectLookUp.GetGameObjectWithViewModel(vm) != null));
                Assert.All(targets, t => Assert.NotNull(projects.GameObjectLookUp.GetGameObjectWithViewModel(items.GetViewModel(t))));
                var closed = false;
                container.Resolve<IProjectOpenAndCloseService>().CloseProject(() => closed = true, false);
                Pump(() => closed);
            });
        }

        // A local demo whose seismic text holds two volumes of different slice sizes with their sample values: each
        // volume's property holds its own samples, in the file's order.
        [Fact]
        public void ALocalDemosSeismicTextKeepsEachVolumesSamples()
        {
            var demo = ScriptableObject.CreateInstance<Talneto.LanraTix.Geology.Demo.DemoProjectData>();
            (demo.Id, demo.DataFolderName) = ("Seismic Samples", "SeismicSamples");
            Resources.Register("DemoProjectData/Seismic Samples", demo);
            var folder = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "SeismicSamples")).FullName;
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "Seismics.txt"),
                "OBJECT SEISMIC A\nDIMENSIONS 2 1 2 1 1 1\n1 2\n3 4\nOBJECT SEISMIC B\nDIMENSIONS 3 1 1 1 1 1\n5 6 7\n");
            InRoom((container, cloud, _) =>
            {
                var demos = ChooseCategory<LocalDemoProjectsList>();
                UnityEngine.Object.FindObjectOfType<ProjectsSearchBar>().GetComponentInParent<Canvas>().GetComponentsInChildren<TMPro.TMP_InputField>().Single().text = "samples";
                var projects = container.Resolve<IProjectService>();
                OpenFrom(() => demos.GetComponentsInChildren<ProjectThumbnail>().FirstOrDefault(t => t.ProjectThumbnailInfo?.Project.Name == "Seismic Samples"));
                Pump(() => projects.Loaded);
                var seismics = projects.Project.FindItems<Seismic>().OrderBy(s => s.Name).ToArray();
                Assert.Equal(new[] { "A", "B" }, seismics.Select(s => s.Name));
                Assert.Equal(new[] { new[] { 1f, 2, 3, 4 }, new[] { 5f, 6, 7 } }, seismics.Select(s => Run(() => s.Properties.Single().Accessor.GetValues())));
            }, null, container => container.Resolve<IDatasetService>().Register(demo.Id)); // listed as the build lists the shipped demos
        }

        // The other shipped local demos, each opened from its thumbnail in the local demos list: each imports the items
        // its name says (demo 2's well with its cores), each gets its object, and no thumbnail throws.
        [Fact]
        public void OpensTheOtherShippedLocalDemos()
        {
            InRoom((container, cloud, _) =>
            {
                container.Resolve<Talneto.LanraTix.Platform.Unity.Utils.DebugSettings>().EnableExternalLogging = Debug.unityLogger.logEnabled = true;
                using var exceptions = new AppHarness.LoggedExceptions();
                var demos = ChooseCategory<LocalDemoProjectsList>();
                var projects = container.Resolve<IProjectService>();
                foreach (var (demo, search, kinds) in new[] { ("2. Core Data", "core", new[] { typeof(WellBore) }),
                    ("3. Gulfaks NorthSea", "north", new[] { typeof(Horizon), typeof(Horizon), typeof(WellBore), typeof(WellBore) }),
                    ("4. Seismic Model", "seismic", new[] { typeof(Seismic) }), ("5. 3D Grid 80x60x60 (384k)", "grid", new[] { typeof(Grid3D) }) })
                {
                    Pump(() => UnityEngine.Object.FindObjectOfType<ProjectsSearchBar>() != null); // the list page is back after a close
                    UnityEngine.Object.FindObjectOfType<ProjectsSearchBar>().GetComponentInParent<Canvas>().GetComponentsInChildren<TMPro.TMP_InputField>().Single().text = search;
                    OpenFrom(() => demos.GetComponentsInChildren<ProjectThumbnail>().FirstOrDefault(t => t.ProjectThumbnailInfo?.Project.Name == demo));
                    Pump(() => projects.Loaded);
                    Assert.Equal((demo, IMPORTTYPE.LOCAL), (projects.SelectedProject.Name, projects.ImportType));
                    var items = projects.Project.Items.Where(i => i is WellBore or Surface or Seismic or Grid3D).ToArray();
                    Assert.Equal(kinds.Select(k => k.Name), items.Select(i => i.GetType().Name).OrderBy(n => n));
                    var views = (Talneto.LanraTix.Platform.Unity.Controllers.ProjectViewModel)projects.ProjectViewModel;
                    Pump(() => items.All(i => views.GetViewModel(i) is { } vm && projects.GameObjectLookUp.GetGameObjectWithViewModel(vm) != null));
                    Assert.All(items, i => Assert.NotNull(projects.GameObjectLookUp.GetGameObjectWithViewModel(views.GetViewModel(i))));
                    // Demo 4's cube (its samples beside its index.json, in the demo's folder): the inline slice shows them, opaque greys that differ.
                    if (demo == "4. Seismic Model") Assert.True(AppHarness.Until(() => projects.GameObjectLookUp.GetGameObjectWithViewModel(views.GetViewModel(items[0])).transform.Find("Volume/Inline")
                        .GetComponent<MeshRenderer>().material.mainTexture is Texture2D t && t.GetPixels32() is var p && p.All(c => c.a == 255) && p.Select(c => c.r).Distinct().Count() > 1));
                    if (demo == "2. Core Data") Assert.Equal(new[] { "Core-1", "Core-2" }, ((Talneto.LanraTix.Geology.Unity.Viewer.ViewModels.WellBoreViewModel)views.GetViewModel(items[0])).Cores.Select(c => c.Name));
                    AppHarness.Settled(); // closed once the load settled, while its end (the loading transition) still runs: no stale end in the next open
                    var closed = false;
                    container.Resolve<IProjectOpenAndCloseService>().CloseProject(() => closed = true, false);
                    Pump(() => closed);
                }
                Assert.Empty(exceptions.Logged);
            });
        }
    }
}
