/*
 * Runs the headset application through HeadsetTests' Start, Resolve, Frames, Until and input
 * helpers, and checks rules across its services. World changes follow the display's room name, and
 * the loading space toggles on top of the current world. Teleport blocking, the hand menu's button
 * fan, panel states and click-and-hold with pointer requirements are each checked in turn.
 * Settings are shown to survive a restart. Every test resets the engine loop in finally, so a
 * failed assert leaves no running state behind for the next one.
 */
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
                // Set before any project is loaded: five frames later the world is still World1,
                // so world changes wait for a loaded project.
                display.SetValue(nameof(display.RoomName), "World2");
                Frames(5);
                Assert.Equal("World1", worlds.CurrentWorld.WorldName);

                OpenModel();
                Resolve<IProjectService>().Loaded = true;
                // An unknown room name starts no transition and leaves World1 shown.
                display.SetValue(nameof(display.RoomName), "Nowhere");
                Frames(5);
                Assert.False(worlds.IsTransitioning);
                Assert.Equal("World1", worlds.CurrentWorld.WorldName);
                display.SetValue(nameof(display.RoomName), "World2");
                Until(() => worlds.CurrentWorld.WorldName == "World2" && !worlds.IsTransitioning);
                Frames(30);

                // Entering the loading space completes true, swaps Open Space for Loading and
                // leaves RoomName on World2; leaving it shows Open Space again.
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
                // Records every CanTeleport change in order.
                teleport.CanTeleportChanged += changes.Add;
                var blocker = new object();
                // Four calls on one blocker (block twice, unblock, reset) raise three events,
                // false, false, true, and leave teleport allowed.
                teleport.BlockTeleportation(blocker);
                teleport.BlockTeleportation(blocker);
                teleport.UnBlockTeleportation(blocker);
                teleport.Reset();
                Assert.True(teleport.CanTeleport);
                Assert.Equal(new[] { false, false, true }, changes);
            }
            finally { EngineLoop.Reset(); }
        }

        // Asked for the shown world while a change of room runs, the loading space waits for that change; a newer change of
        // room that cancels it still ends the wait.
        [Fact]
        public void WaitingOnAWorldChangeEndsWhenANewerChangeReplacesIt()
        {
            try
            {
                Start();
                var worlds = Resolve<IWorldTransitionService>();
                var display = Resolve<IDisplayService>();
                OpenModel();
                Resolve<IProjectService>().Loaded = true;
                display.SetValue(nameof(display.RoomName), "World2");
                // Waits until the World2 change is running, so the loading-space request arrives
                // mid-transition.
                Until(() => worlds.IsTransitioning);
                var wait = worlds.ToggleLoadingSpace(false);
                // The newer room World1 replaces the running change; the wait still completes true
                // and World1 ends up shown.
                display.SetValue(nameof(display.RoomName), "World1");
                Until(() => wait.IsCompleted);
                Assert.True(wait.Result);
                Assert.Equal("World1", worlds.CurrentWorld.WorldName);
            }
            finally { EngineLoop.Reset(); }
        }

        /// <summary>
        /// A click-and-hold user that accepts only objects named Model.
        /// </summary>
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
                // The active buttons (with a model open the tools' sub-menu button among them) fan 30 degrees apart around 270.
                float[] Angles() => Find("HandButtons").transform.Cast<Transform>().Where(b => b.GetComponent<Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts.HandMenuButton>().IsActive)
                    .Select(b => (float)Math.Round(b.localEulerAngles.z, 2) % 360f).ToArray();
                // Worked: for 5 buttons the offsets (2 - i) * 30 give 330, 300, 270, 240, 210.
                float[] Fan(int count) => Enumerable.Range(0, count).Select(i => (270f + ((count - 1) / 2f - i) * 30f) % 360f).ToArray();
                Until(() => Angles().Length > 3 && Angles().SequenceEqual(Fan(Angles().Length)));
                Assert.Equal(Fan(Angles().Length), Angles());

                var panels = Resolve<IMenuPanelsService>();
                // The camera panel starts NotAvailable; toggling goes to Open, then Closed, not
                // back to NotAvailable.
                Assert.Equal(MenuPanelState.NotAvailable, panels.GetPanelState(MenuPanelType.Camera));
                panels.TogglePanelState(MenuPanelType.Camera);
                Assert.Equal(MenuPanelState.Open, panels.GetPanelState(MenuPanelType.Camera));
                panels.TogglePanelState(MenuPanelType.Camera);
                Assert.Equal(MenuPanelState.Closed, panels.GetPanelState(MenuPanelType.Camera));

                HeadsetTests.Model();
                var input = Resolve<IControllerInputService>();
                var holds = new List<ClickAndHoldType>();
                // Progressed events are skipped, leaving only start and end kinds of a hold.
                input.ClickAndHoldTypeChanged += (_, e) => { if (e.ClickAndHoldType != ClickAndHoldType.progressed) holds.Add(e.ClickAndHoldType); };
                var center = new Vector2(Screen.width / 2f, Screen.height / 2f);
                Mouse(center, 1);
                Mouse(center);
                // With no pointer requirement registered, the short mouse pair records no hold.
                Assert.Empty(holds);
                var user = new HoldOnModel();
                input.AddPointerRequirement(user);
                input.AddPointerRequirement(user);
                // Adding the same user twice counts as one listener.
                Assert.Equal(1, input.ClickAndHoldActiveListenerCount);
                // The hand menu is not named Model, so the pointer is unsuitable over it.
                Assert.False(input.IsPointerSuitable(Find("HandMenu")));
                Mouse(center, 1);
                Mouse(center);
                // With the requirement added, the same short pair starts a hold and aborts it.
                Assert.Equal(new[] { ClickAndHoldType.started, ClickAndHoldType.aborted }, holds);
            }
            finally { EngineLoop.Reset(); }
        }

        [Fact]
        public void PassthroughAndColocationStayOnAcrossARestart()
        {
            // A fresh temp folder per run keeps stored settings from other runs out.
            var data = Path.Combine(Path.GetTempPath(), "talneto-headset-" + Guid.NewGuid().ToString("N"));
            try
            {
                Start("--data", data);
                Click("PassthroughButton");
                Click("ColocationSetting/Toggle");
                // Ends the first run; the second Start with the same data folder reads what it
                // saved.
                EngineLoop.Reset();

                Start("--data", data);
                Assert.True(Resolve<IWorldTransitionService>().IsInPassthroughMode);
                Assert.True(Resolve<IColocationService>().IsColocationActive);
                // With passthrough and colocation back on, teleport is off, the Geo House world
                // stays hidden and the camera clears to a solid colour.
                Assert.False(Resolve<ITeleportationService>().CanTeleport);
                Assert.False(Find("Worlds/Geo House").activeSelf);
                Until(() => Camera.main.clearFlags == CameraClearFlags.SolidColor);
            }
            finally { EngineLoop.Reset(); }
        }
    }
}
