/*
 * Covers the project details screen reached from the cloud project list. The first test seeds a
 * new project's cloud repository with one horizon through Push. It opens the project from its list
 * item and then from the details, places it, and checks the loaded project's name and horizon. The
 * second test goes back from the details and checks that the list is rebuilt and the extra copy of
 * the item is destroyed. Push commits the tree as the test user, pushes it and clears that
 * project's cache.
 */
using System;
using System.Threading.Tasks;
using Talneto.LanraTix.Client.Data.Repository;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Repository;
using Tests.Geology;
using Talneto.LanraTix.Apps.GeologyApp.AR.Scripts;
using Talneto.LanraTix.Apps.GeologyApp.AR.UI;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.AR.ARApp;
using Scenes = Player.Scenes;

namespace Tests.AR
{
    public class ProjectDetailsTests
    {
        // Job 2: a cloud project chosen in the list shows its details; open swaps to the project viewer, and once placed
        // the project opens there with its items.
        [Fact]
        public void ACloudProjectChosenInTheListOpensInTheViewerWithItsItems()
        {
            using var app = new ARApp();
            app.SignedInAtProjectTypeSelection();
            var project = app.CreateProject("Outcrop");
            Find<UIProjectTypeSelection>().btnProjects.GetActive().onClick.Invoke();
            var list = Find<UIProjectListView>();
            Until(() => Shown("ProjectList") && list.ActiveProjectItems.Count == 1, "the cloud project is listed");
            // The seed is pushed after the list shows the project but before it is opened, so the
            // data the viewer loads must come from this push.
            Run(() => Push(project.Id, GeologyRoom.Folder("", GeologyRoom.Horizon("h1", "Top Reservoir", -1000))));
            list.ActiveProjectItems[0].btnOpenProject.onClick.Invoke();
            // The details' open button is clicked only once the menu's scene change has also
            // finished.
            Until(() => Shown("ProjectDetails") && !ServiceContainer.Instance.GetService<IGeologyMenuNavigation>().IsMenuSceneChanging, "the project's details");
            Find<UIProjectDetails>().btnOpenProject.GetActive().onClick.Invoke();
            Until(() => SceneManager.GetSceneByName(Scenes.ARViewer).isLoaded, "the project viewer");
            PlaceOnFloor(new Vector3(0, -1, 1));
            var projects = ServiceContainer.Instance.GetService<IProjectService>();
            Until(() => projects.Loaded, "the project is loaded");
            Assert.Equal("Outcrop", projects.SelectedProject.Name);
            Assert.Equal("Top Reservoir", Assert.Single(projects.Project.FindItems<Horizon>()).Name);
        }

        // Back from the details shows the list again, built anew: the opening copy of the chosen item is gone.
        [Fact]
        public void BackFromTheDetailsListsTheProjectsAgainWithoutTheOpeningCopy()
        {
            using var app = new ARApp();
            app.SignedInAtProjectTypeSelection();
            app.CreateProject("Outcrop");
            Find<UIProjectTypeSelection>().btnProjects.GetActive().onClick.Invoke();
            var list = Find<UIProjectListView>();
            Until(() => Shown("ProjectList") && list.ActiveProjectItems.Count == 1, "the cloud project is listed");
            list.ActiveProjectItems[0].btnOpenProject.onClick.Invoke();
            Until(() => Shown("ProjectDetails") && !ServiceContainer.Instance.GetService<IGeologyMenuNavigation>().IsMenuSceneChanging, "the project's details");
            Assert.Equal(3, Object.FindObjectsOfType<UIProjectListElement>(true).Length); // the prefab, the item and its opening copy

            Find<UIProjectDetails>().btnBack.GetActive().onClick.Invoke();
            Until(() => Shown("ProjectList") && list.ActiveProjectItems.Count == 1, "the list again");
            // The copy disappears separately from the list rebuild, so its count is waited for on
            // its own.
            Until(() => Object.FindObjectsOfType<UIProjectListElement>(true).Length == 2, "the copy destroyed");
            Assert.Equal("Outcrop", list.ActiveProjectItems[0].txtProjectTitle.text);
        }

        // The cloud's repository of the project holds the given tree (committed and pushed, no copy kept on the device).
        static async Task Push(string projectId, IRepositoryObject tree)
        {
            // The repository service is used through its RepositoryService type for GetRepository
            // and ClearProjectCache.
            var repositories = (RepositoryService)ServiceContainer.Instance.GetService<ILanraTixCloudService>().Projects.Repository;
            using (var repository = repositories.GetRepository(projectId))
            {
                // Commits the given tree with the test user and the message "seed".
                await repository.CommitAsync(null, User, "seed", (IRepositoryTree)tree);
                // PushAsync reports success as a bool, so a failed push fails the test here.
                Assert.True(await repository.PushAsync(new Progress<Progress>()));
            }
            // The cache is cleared after the repository is disposed at the end of the using block.
            repositories.ClearProjectCache(projectId);
        }
    }
}
