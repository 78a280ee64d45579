/*
 * Signed in with two cloud projects created, taps the projects button and checks that the list
 * shows both under the Projects category. It then opens the item titled Quarry and checks that the
 * details screen appears and that the project service's selected project is Quarry.
 */
using System.Linq;
using Talneto.LanraTix.Apps.GeologyApp.AR.Scripts;
using Talneto.LanraTix.Apps.GeologyApp.AR.UI;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Xunit;
using static Tests.AR.ARApp;

namespace Tests.AR
{
    public class ProjectListTests
    {
        [Fact]
        public void ProjectsButtonListsTheCloudProjectsAndAClickSelectsOne()
        {
            using var app = new ARApp();
            app.SignedInAtProjectTypeSelection();
            app.CreateProject("Outcrop");
            app.CreateProject("Quarry");

            Find<UIProjectTypeSelection>().btnProjects.GetActive().onClick.Invoke();
            var list = Find<UIProjectListView>();
            Until(() => Shown("ProjectList") && list.ActiveProjectItems.Count == 2, "the cloud projects are listed");
            Assert.Equal(ProjectListCategory.Projects, list.ActiveListType);
            // Titles are sorted before the comparison, so the list's own order doesn't affect the
            // result.
            Assert.Equal(new[] { "Outcrop", "Quarry" }, list.ActiveProjectItems.Select(i => i.txtProjectTitle.text).OrderBy(n => n));

            list.ActiveProjectItems.Single(i => i.txtProjectTitle.text == "Quarry").btnOpenProject.onClick.Invoke();
            Until(() => Shown("ProjectDetails"), "the project's details");
            Assert.Equal("Quarry", ServiceContainer.Instance.GetService<IProjectService>().SelectedProject.Name);
        }
    }
}
