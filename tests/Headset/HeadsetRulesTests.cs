using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.HEAD.Systems.ControllerInput;
using Talneto.LanraTix.HEAD.WorldTransition;
using Talneto.LanraTix.Platform.Systems.MenuPanels;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Systems.Colocation;
using Talneto.LanraTixPlatform.Systems.MenuPanels.Teleportation;
using UnityEngine;
using Xunit;
using static Tests.Headset.HeadsetTests;

namespace Tests.Headset
{
    public class HeadsetRulesTests
    {
        [Fact]
        public void WorldChangesWaitForALoadedProjectUnknownWorldsAreIgnoredAndTheLoadingSpaceReturnsToTheSelectedWorld()
        {
            try
            {
                Start();
                var worlds = Resolve<IWorldTransitionService>();
                var display = Resolve<IDisplayService>();
                display.SetValue(nameof(display.RoomName), "World2");
                Frames(5);
                Assert.Equal("World1", worlds.CurrentWorld.WorldName);

                OpenModel();
                Resolve<IProjectService>().Loaded = true;
                display.SetValue(nameof(display.RoomName), "Nowhere");
                Frames(5);
                Assert.False(worlds.IsTransitioning);
                Assert.Equal("World1", worlds.CurrentWorld.WorldName);
                display.SetValue(nameof(display.RoomName), "World2");
                Until(() => worlds.CurrentWorld.WorldName == "World2" && !worlds.IsTransitioning);
                Frames(30);

                var toLoading = worlds.ToggleLoadingSpace(true);
                Until(() => toLoading.IsCompleted);
                Assert.True(toLoading.Result);
                Assert.True(Find("Worlds/Loading").activeSelf && !Find("Worlds/Open Space").activeSelf);
                Assert.Equal("World2", display.RoomName);
                var back = worlds.ToggleLoadingSpace(false);
                Until(() => back.IsCompleted);
                Assert.True(back.Result);
                Assert.True(Find("Worlds/Open Space").activeSelf && !Find("Worlds/Loading").activeSelf);

                var teleport = Resolve<ITeleportationService>();
                var changes = new List<bool>();
                teleport.CanTeleportChanged += changes.Add;
                var blocker = new object();
                teleport.BlockTeleportation(blocker);
                teleport.BlockTeleportation(blocker);
                teleport.UnBlockTeleportation(blocker);
                teleport.Reset();
                Assert.True(teleport.CanTeleport);
                Assert.Equal(new[] { false, false, true }, changes);
            }
            finally { EngineLoop.Reset(); }
        }

        sealed class HoldOnModel : IClickAndHoldUser
        {
            public bool IsGameObjectSuitable(GameObject gameObject) => gameObject.name == "Model";
        }

        [Fact]
        public void TheHandMenuFansItsActiveButtonsPanelsToggleFromUnknownAndAShortPressAbortsAHold()
        {
            try
            {
                Start();
                OpenModel();
                var buttons = Find("HandButtons").transform.Cast<Transform>().ToArray();
                Until(() => Math.Abs(buttons[4].localEulerAngles.z - 225f) < 0.01f);
                Assert.Equal(new[] { 315f, 285f, 255f, 0f, 225f }, buttons.Select(b => (float)Math.Round(b.localEulerAngles.z, 2)));

                var panels = Resolve<IMenuPanelsService>();
                Assert.Equal(MenuPanelState.NotAvailable, panels.GetPanelState(MenuPanelType.Camera));
                panels.TogglePanelState(MenuPanelType.Camera);
                Assert.Equal(MenuPanelState.Open, panels.GetPanelState(MenuPanelType.Camera));
                panels.TogglePanelState(MenuPanelType.Camera);
                Assert.Equal(MenuPanelState.Closed, panels.GetPanelState(MenuPanelType.Camera));

                HeadsetTests.Model();
                var input = Resolve<IControllerInputService>();
                var holds = new List<ClickAndHoldType>();
                input.ClickAndHoldTypeChanged += (_, e) => { if (e.ClickAndHoldType != ClickAndHoldType.progressed) holds.Add(e.ClickAndHoldType); };
                var center = new Vector2(Screen.width / 2f, Screen.height / 2f);
                Mouse(center, 1);
                Mouse(center);
                Assert.Empty(holds);
                var user = new HoldOnModel();
                input.AddPointerRequirement(user);
                input.AddPointerRequirement(user);
                Assert.Equal(1, input.ClickAndHoldActiveListenerCount);
                Assert.False(input.IsPointerSuitable(Find("HandMenu")));
                Mouse(center, 1);
                Mouse(center);
                Assert.Equal(new[] { ClickAndHoldType.started, ClickAndHoldType.aborted }, holds);
            }
            finally { EngineLoop.Reset(); }
        }

        [Fact]
        public void PassthroughAndColocationStayOnAcrossARestart()
        {
            var data = Path.Combine(Path.GetTempPath(), "talneto-headset-" + Guid.NewGuid().ToString("N"));
            try
            {
                Start("--data", data);
                Click("PassthroughButton");
                Click("ColocationSetting/Toggle");
                EngineLoop.Reset();

                Start("--data", data);
                Assert.True(Resolve<IWorldTransitionService>().IsInPassthroughMode);
                Assert.True(Resolve<IColocationService>().IsColocationActive);
                Assert.False(Resolve<ITeleportationService>().CanTeleport);
                Assert.False(Find("Worlds/Geo House").activeSelf);
                Until(() => Camera.main.clearFlags == CameraClearFlags.SolidColor);
            }
            finally { EngineLoop.Reset(); }
        }
    }
}
