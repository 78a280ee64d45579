using System;
using System.Linq;
using Assets.Talneto.LanraTix.Platform.Unity.UIControl.Tools;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Objects.Accessors;
using Talneto.LanraTix.Platform.Systems.TimeAnimations;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Unity.Mathematics;
using UnityEngine;
using Xunit;

namespace Tests.Tools
{
    public class TimeStepAnimationTests
    {
        // A grid with a pressure series of three years in an open project, chosen as the tool's player by clicking it.
        static (TimeStepAnimationTool, Grid3DViewModelConnection) PlayerOnGrid(ToolScene scene)
        {
            var collection = scene.Collection(Vector3.one);
            var tool = scene.TimeStepTool();
            var projects = scene.Resolve<IProjectService>();
            projects.SelectedProject = new ProjectModel { Id = "P1", Name = "Field" };
            projects.CreateProject();
            projects.Loaded = true;

            var grid = new Grid3D(new ItemId("G1"), new int3(2, 2, 2)) { Name = "Grid" };
            for (var year = 0; year < 3; year++)
                grid.AddProperty(new Property(new ItemId("G1/P" + year), new ValuesPropertyAccessor(Enumerable.Repeat(100f + year, 8).ToArray()), null)
                    { Name = $"Pressure {2020 + year}", Series = "Pressure", StartDate = new DateTime(2020 + year, 1, 1) });
            var connection = scene.Item<Grid3DViewModelConnection>(grid, collection.transform);
            scene.Container.InstantiateComponent<Grid3DPropertyTimeStepAnimationProvider>(connection.gameObject);
            EngineLoop.Run(3);

            tool.ToggleTool(true);
            tool.ChangeTargetOnSelection = true;
            scene.Resolve<ISelectHoverService>().UserClickedObject(new HitEventData(null, connection.gameObject, Vector3.zero, null));
            Assert.True(ToolScene.Until(() => tool.ActivePlayer != null));
            return (tool, connection);
        }

        [Fact]
        public void APressureSeriesOfTheGridPlaysStepByStep()
        {
            using var scene = new ToolScene();
            var (tool, connection) = PlayerOnGrid(scene);
            tool.LoadAnimation(1);
            Assert.Equal("Pressure 2020", tool.ActiveAnimation.Id);
            Assert.Equal(new[] { "Pressure 2020", "Pressure 2021", "Pressure 2022" }, tool.ActiveAnimation.GetSteps().Select(s => s.Id));
            tool.SetPlaybackSpeed(1f, true);
            Assert.True(ToolScene.Until(() => tool.PlayBackSpeedNormalized == 1f));
            tool.SetPlaying(true, true);

            Assert.True(ToolScene.Until(() => tool.IsPlaying && tool.PlayBackTime > 0.1f));
            Assert.True(tool.PlayBackTime < 1f);
            Assert.Equal(tool.PlayBackTime, connection.ViewModel.PropertyTimeStep, 3);
        }

        [Fact]
        public void ClickingNothingKeepsThePlayerAndSteppingBeforeTheFirstStepWrapsToTheLast()
        {
            using var scene = new ToolScene();
            var (tool, _) = PlayerOnGrid(scene);
            var player = tool.ActivePlayer;
            scene.Resolve<ISelectHoverService>().UserClickedObject(new HitEventData(null, null, Vector3.zero, null));
            Assert.Same(player, tool.ActivePlayer);

            tool.LoadAnimation(1);
            tool.SetStep(1);
            Assert.True(ToolScene.Until(() => tool.PlayBackTime == 0.5f));
            Assert.Equal("Pressure 2021", tool.GetActiveStep().Id);
            tool.SetStep(-1);
            Assert.True(ToolScene.Until(() => tool.GetActiveStep().Id == "Pressure 2022"));
        }
    }
}
