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
        [Fact]
        public void APressureSeriesOfTheGridPlaysStepByStep()
        {
            using var scene = new ToolScene();
            var collection = scene.Collection(Vector3.one);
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

            var tool = scene.Resolve<TimeStepAnimationTool>();
            tool.ToggleTool(true);
            tool.ChangeTargetOnSelection = true;
            scene.Resolve<ISelectHoverService>().UserClickedObject(new HitEventData(null, connection.gameObject, Vector3.zero, null));
            tool.LoadAnimation(1);
            tool.SetPlaybackSpeed(1f, true);
            tool.SetPlaying(true, true);
            EngineLoop.Run(30);

            Assert.Equal("Pressure 2020", tool.ActiveAnimation.Id);
            Assert.Equal(new[] { "Pressure 2020", "Pressure 2021", "Pressure 2022" }, tool.ActiveAnimation.GetSteps().Select(s => s.Id));
            Assert.True(tool.IsPlaying && tool.PlayBackTime > 0);
            Assert.Equal(tool.PlayBackTime, connection.ViewModel.PropertyTimeStep, 3);
        }
    }
}
