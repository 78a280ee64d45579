/*
 * Drives the time-step animation tool from its panel, on a grid whose Pressure series has three
 * yearly steps. PlayerOnGrid builds the scene that every test starts from. Control reaches the
 * panel's private controls by field name, and each test sets sliders, dropdowns and buttons as a
 * user would. After each action the test waits with Until or Settled for the tool, the grid's view
 * model and the panel to agree. With three steps the playback time runs from 0 to 1, with each
 * step at index / 2: 0, 0.5 and 1.
 */
using System;
using System.Linq;
using System.Reflection;
using Assets.Talneto.LanraTix.Platform.Unity.UIControl.Tools;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Objects.Accessors;
using Talneto.LanraTix.Platform.Systems.TimeAnimations;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
using Talneto.LanraTixHead.Systems.ContextMenus;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixHead.Systems.TimeStepAnimation;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Selectable = Talneto.LanraTix.Platform.Unity.Selection.Selectable;

namespace Tests.Tools
{
    public class TimeStepAnimationTests
    {
        // A grid with a pressure series of three years in an open project, selected as the user's click selects it, and the
        // time-step animation toggle of its menu clicked: the tool opens on that grid.
        static (TimeStepAnimationTool, Grid3DViewModelConnection, TimeStepAnimationPanel) PlayerOnGrid(ToolScene scene)
        {
            var tool = scene.TimeStepTool();
            var projects = scene.Resolve<IProjectService>();
            // The grid is later added to this project, so the test waits until the project has
            // loaded.
            projects.SelectedProject = new ProjectModel { Id = "P1", Name = "Field" };
            scene.Collection(Vector3.one);
            Assert.True(ToolScene.Until(() => projects.Loaded));

            var grid = new Grid3D(new ItemId("G1"), new int3(2, 2, 2)) { Name = "Grid" };
            // A 2x2x2 grid has eight cells, so each year's property holds eight equal values: 100,
            // 101 and 102.
            for (var year = 0; year < 3; year++)
                grid.AddProperty(new Property(new ItemId("G1/P" + year), new ValuesPropertyAccessor(Enumerable.Repeat(100f + year, 8).ToArray()), null)
                    { Name = $"Pressure {2020 + year}", Series = "Pressure", StartDate = new DateTime(2020 + year, 1, 1) });
            // Adding the grid to the project is expected to create its view-model connection,
            // which the next lines wait for.
            projects.Project.Add(grid);
            Grid3DViewModelConnection connection = null;
            Assert.True(ToolScene.Until(() => (connection = UnityEngine.Object.FindObjectOfType<Grid3DViewModelConnection>()) != null));
            // The context menu is opened for the grid's FullVolume, the object the user would
            // click.
            var menu = scene.SelectMenu<ContextMenuHead_Grid3D>(connection.GetComponent<Grid3DGameComponent>().FullVolume.GetComponent<Selectable>());
            menu.transform.Find("TimeStepAnimation").GetComponent<Button>().onClick.Invoke();
            var panel = tool.Tool.GetComponent<TimeStepAnimationPanel>();
            // The tool counts as open once its active player belongs to G1 and its panel object is
            // active; Settled then lets pending work finish.
            Assert.True(ToolScene.Until(() => tool.ActivePlayer?.Id == "G1" && tool.Tool.activeSelf) && ToolScene.Settled());
            return (tool, connection, panel);
        }

        /// <summary>
        /// Reads a private field of the panel by name through reflection and takes the component T
        /// from it. A wrong name makes GetField return null, and the call then fails.
        /// </summary>
        static T Control<T>(TimeStepAnimationPanel panel, string field) where T : Component =>
            ((Component)typeof(TimeStepAnimationPanel).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel)).GetComponent<T>();

        [Fact]
        public void ThePanelPlaysThePressureSeriesOfTheGridAndItsSliderSetsTheStep()
        {
            using var scene = new ToolScene();
            var (tool, connection, panel) = PlayerOnGrid(scene);
            Assert.Equal("Grid", Control<TextMeshProUGUI>(panel, "m_txtTitle").text);
            var animations = Control<TMP_Dropdown>(panel, "m_dropDownAnims");
            // The series is offered under the name of its first step, after the "None" entry at
            // index 0.
            Assert.Equal(new[] { "None", "Pressure 2020" }, animations.options.Select(o => o.text));
            animations.value = 1;
            Assert.Equal(new[] { "Pressure 2020", "Pressure 2021", "Pressure 2022" }, tool.ActiveAnimation.GetSteps().Select(s => s.Id));
            Assert.Equal(3, Control<TMP_Dropdown>(panel, "m_dropDownTime").options.Count);
            Control<Slider>(panel, "m_playBackTimeSlider").value = 0.5f;
            // The playback-speed slider's value is expected to reach the tool unchanged as
            // PlayBackSpeedNormalized.
            Assert.True(ToolScene.Until(() => tool.PlayBackSpeedNormalized == 0.5f));

            var play = Control<Button>(panel, "m_btnPlayFwd");
            play.onClick.Invoke();
            // The first click starts playback; waiting until the time passes 0.1 shows that it
            // advances.
            Assert.True(ToolScene.Until(() => tool.IsPlaying && tool.PlayBackTime > 0.1f));
            play.onClick.Invoke();
            // The second click stops playback, and the grid is expected to show the step at the
            // time where it stopped.
            Assert.True(ToolScene.Until(() => !tool.IsPlaying && connection.ViewModel.PropertyTimeStep == tool.PlayBackTime));
            Assert.InRange(tool.PlayBackTime, 0.1f, 0.99f);

            Control<Slider>(panel, "m_sliderTime").value = 0.5f;
            // Time 0.5 is index 1 of the three steps, so the shown step is Pressure 2021 and the
            // date reads its start, January 2021.
            Assert.True(ToolScene.Until(() => connection.ViewModel.PropertyTimeStep == 0.5f && tool.GetActiveStep()?.Id == "Pressure 2021"
                && Control<TextMeshProUGUI>(panel, "m_txtDate").text == "01/2021"));

            // "None" chosen again leaves the grid on the property it shows.
            var shown = connection.ViewModel.SelectedPropertyName;
            animations.value = 0;
            Assert.True(ToolScene.Settled());
            Assert.Equal(shown, connection.ViewModel.SelectedPropertyName);
        }

        [Fact]
        public void ClickingNothingKeepsThePlayerAndTheStepButtonsWrapPastEitherEnd()
        {
            using var scene = new ToolScene();
            var (tool, _, panel) = PlayerOnGrid(scene);
            var player = tool.ActivePlayer;
            scene.Resolve<ISelectHoverService>().UserClickedObject(new HitEventData(null, null, Vector3.zero, null));
            Assert.Same(player, tool.ActivePlayer);

            Control<TMP_Dropdown>(panel, "m_dropDownAnims").value = 1;
            Assert.True(ToolScene.Settled());
            var steps = Control<TMP_Dropdown>(panel, "m_dropDownTime");
            // Index 2 of the step dropdown means time 2 / 2 = 1 and the step Pressure 2022; all
            // three values must agree.
            bool Shows(string step, int index) => ToolScene.Until(() => tool.PlayBackTime == index / 2f && tool.GetActiveStep()?.Id == step && steps.value == index);
            steps.value = 2;
            Assert.True(Shows("Pressure 2022", 2));
            // Forward from the last step wraps to the first, and Back from the first step wraps to
            // the last.
            Control<Button>(panel, "m_btnForward").onClick.Invoke();
            Assert.True(Shows("Pressure 2020", 0));
            Control<Button>(panel, "m_btnBack").onClick.Invoke();
            Assert.True(Shows("Pressure 2022", 2));
        }

        // Played forwards at full speed without looping, the animation stops on its last step.
        [Fact]
        public void PlayingWithoutLoopStopsAtTheLastStep()
        {
            using var scene = new ToolScene();
            var (tool, _, panel) = PlayerOnGrid(scene);
            Control<TMP_Dropdown>(panel, "m_dropDownAnims").value = 1;
            Control<Slider>(panel, "m_playBackTimeSlider").value = 1f;
            Assert.False(tool.IsLooping);
            Control<Button>(panel, "m_btnPlayFwd").onClick.Invoke();
            Assert.True(ToolScene.Until(() => tool.IsPlaying));
            Assert.True(ToolScene.Until(() => !tool.IsPlaying && tool.PlayBackTime == 1f));
            Assert.Equal("Pressure 2022", tool.GetActiveStep()?.Id);
        }

        // The grid clicked with the panel's select toggle on keeps its one player; two forwards in a row leave the grid
        // on the panel's step (the grid's time steps are set by commands handled in the order they were given).
        [Fact]
        public void ForwardMovesTheClickedGridsShownStepWithThePanels()
        {
            using var scene = new ToolScene();
            var (tool, connection, panel) = PlayerOnGrid(scene);
            var volume = connection.GetComponent<Grid3DGameComponent>().FullVolume;
            var first = tool.ActivePlayer;
            Control<Button>(panel, "m_btnSelect").onClick.Invoke();
            scene.Resolve<ISelectHoverService>().UserClickedObject(new HitEventData(volume.GetComponent<Selectable>(), volume, volume.transform.position, null));
            Control<TMP_Dropdown>(panel, "m_dropDownAnims").value = 1;
            Assert.True(ToolScene.Settled());
            // Clicking the grid with the select toggle on must not create a second player.
            Assert.Same(first, tool.ActivePlayer);

            var forward = Control<Button>(panel, "m_btnForward");
            forward.onClick.Invoke();
            // Starting from time 0, two forwards give 0.5 and then 1, which is the last step.
            forward.onClick.Invoke();
            Assert.True(ToolScene.Settled());
            Assert.Equal(1f, tool.PlayBackTime);
            Assert.Equal("Pressure 2022", tool.GetActiveStep()?.Id);
            // The grid's own time step must match the panel's, which requires both commands to be
            // applied in order.
            Assert.Equal(1f, connection.ViewModel.PropertyTimeStep);
        }
    }
}
