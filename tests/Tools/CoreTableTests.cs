using System.Linq;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.MRTK.Tools;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts.ScreenMainMenu;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static global::Player.Scenes;

namespace Tests.Tools
{
    public class CoreTableTests
    {
        // An open project holding one core set, with or without a core, and the menu's core-table toggle.
        static GameObject ToggleInProject(ToolScene scene, bool withCore)
        {
            scene.Collection(Vector3.one);
            var projects = scene.Resolve<IProjectService>();
            projects.SelectedProject = new ProjectModel { Id = "P1", Name = "Field", ProjectType = ProjectType.LocalDemo };
            projects.CreateProject();
            var set = new CoreSet(new ItemId("CS1")) { Name = "Cores" };
            if (withCore) set.AddCore(new Core(new ItemId("C1")) { Name = "Core 1" });
            projects.Project.Add(set);
            projects.Loaded = true;
            scene.CoreTable();
            return scene.Make("CoreTableToggle", go =>
            {
                go.AddComponent<Button>();
                var menuButton = go.AddComponent<ScreenMainMenuButton>();
                Set(menuButton, "m_buttonCollection", go.AddComponent<ScreenMainMenuButtonCollection>());
                var toggle = go.AddComponent<CoreTableToolToggle>();
                Set(toggle, "m_mainMenuButton", menuButton);
                Set(toggle, "m_toggleButtonHelper", go.AddComponent<ToggleButtonHelper>());
            });
        }

        [Fact]
        public void TheCoreTableToggleOpensTheTableOfTheProject()
        {
            using var scene = new ToolScene();
            var toggle = ToggleInProject(scene, true);
            EngineLoop.Run(10);

            toggle.GetComponent<Button>().onClick.Invoke();
            Assert.True(scene.Resolve<IToolService>().GetToolState(typeof(WellCoreTableTool)));
            Assert.True(toggle.GetComponent<ToggleButtonHelper>().IsToggledOn);
            var table = Object.FindObjectOfType<WellCoreTableTool>();
            Assert.True(table.ToolObject.activeSelf);
            Assert.Single(scene.Resolve<IProjectService>().ProjectViewModel.ItemViewModels.OfType<WellCoreTableViewModel>());
        }

        [Fact]
        public void AProjectWithoutCoresHidesTheToggle()
        {
            using var scene = new ToolScene();
            var toggle = ToggleInProject(scene, false);
            Assert.True(ToolScene.Until(() => !toggle.activeSelf));
        }

        [Fact]
        public void AnEmptyFilterSelectionKeepsTheDepthFilterAndNoWellsGiveAnEmptyTable()
        {
            using var scene = new ToolScene();
            var table = scene.CoreTable();
            System.Collections.Generic.List<WellCoreTableFilter> told = null;
            table.OnActiveFiltersChanged += filters => told = filters;

            table.SetActiveTableFilters(new WellCoreTableFilter[0]);
            table.SetActiveWellBoreViewModels(null);
            EngineLoop.Run(5);
            Assert.IsType<WellCoreDepthFilter>(Assert.Single(told));
            Assert.IsType<WellCoreDepthFilter>(Assert.Single(table.Table.activeFilters));
            Assert.Empty(table.Table.activeCoreObjects);
        }
    }
}
