/*
 * Starts the headset front end through the shared app harness and drives it as a user would.
 * Static helpers resolve services from the installed Zenject scene context, find scene objects by
 * name, invoke button clicks, and queue keyboard and mouse state into the Input System, running
 * one engine frame after each queued event. Most tests start the app, build the state they need
 * (the room entered, a project model opened, a cloud project faced), act, and then wait with Until
 * for the effect before asserting. Tests that call Start reset the engine loop in a finally block,
 * so the next test begins from a fresh loop. The room-based tests run inside
 * OpenProjectTests.InRoom instead, and the streamed-input test also runs a local stream server
 * that its finally block stops.
 */
using System;
using System.Linq;
using Brareno.WindowInput;
using Player;
using Talneto.LanraTix.HEAD.WorldTransition;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Systems.MenuPanels;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Project;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Igloo;
using Talneto.LanraTix.Platform.Unity.Compass;
using Talneto.LanraTix.Platform.Unity.Compass.Services;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTixHead.ControllerInput;
using Talneto.LanraTixHead.Systems.ControllerInput.GrabInteractable;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using Talneto.LanraTix.HEAD.Systems.ControllerInput;
using Talneto.LanraTixHead.Systems.UIAura;
using Talneto.LanraTixHead.Systems.UIAura.Scripts.Services;
using Talneto.LanraTixHead.Systems.XR.Scripts;
using Talneto.LanraTixPlatform.PC;
using Talneto.LanraTixPlatform.Systems.Colocation;
using Talneto.LanraTixPlatform.Systems.MenuPanels.Teleportation;
using Tests.Shared;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel;
using Xunit;
using Zenject;

namespace Tests.Headset
{
    // The headset front end started as the player starts it (its cloud server unreachable: these jobs need none), then
    // driven as a user would: buttons clicked, the system mouse and keyboard moved and pressed.
    public class HeadsetTests
    {
        /// <summary>
        /// The args pass straight to the app, so the VR test can choose its front with them. Three
        /// frames run before returning, so a test acts on a started app rather than on its first
        /// frame.
        /// </summary>
        internal static void Start(params string[] args)
        {
            // The data folder is named for this suite ("headset"), apart from the "present" folder
            // that the present App uses.
            AppHarness.StartApp(Tests.WindowInput.StreamTests.FreeUrl(), AppHarness.DataFolder("headset"), args);
            Frames(3);
        }

        internal static void Frames(int n) => AppHarness.Frames(n);

        /// <summary>
        /// Unlike AppHarness.Until, which returns whether the condition came true in time, this
        /// fails the test outright when the condition still does not hold after the given seconds.
        /// </summary>
        internal static void Until(Func<bool> condition, double seconds = AppHarness.Seconds) => Assert.True(AppHarness.Until(condition, seconds));

        /// <summary>
        /// The container is looked up again on every access, so a resolve after a scene load sees
        /// whichever installed context FindObjectsOfType returns first. First throws when no
        /// context has installed yet.
        /// </summary>
        internal static DiContainer Container => UnityEngine.Object.FindObjectsOfType<SceneContext>().First(c => c.HasInstalled).Container;
        internal static T Resolve<T>() => Container.Resolve<T>();

        // A project model in place, as opening a project leaves it: the room entered, the player's project root instantiated
        // as the room instantiates it (not in a network room, so kept inactive) and its view model made.
        internal static void OpenModel()
        {
            // Entering first makes the room scene active, and Unity creates new objects in the
            // active scene, so the collection instantiated next lands in the room.
            EnterRoom();
            var projects = Resolve<IProjectService>();
            projects.ProjectCollection = Resolve<BZProjectFactory>().Create(Resources.Load("Photon/Prefabs/ProjectCollection")).GetComponent<ProjectCollection>();
            projects.ProjectCollection.gameObject.SetActive(false);
            // The project is selected before CreateProject runs. Its name "Demo" is the label the
            // compass test later expects on the project's pointer.
            projects.SelectedProject = new ProjectModel { Id = "demo", Name = "Demo" };
            projects.CreateProject();
            Frames(2);
        }
        // An object by name, or "parent/child".
        internal static GameObject Find(string path)
        {
            // Only the first two segments are used: "a/b/c" looks up b under a and ignores c.
            var names = path.Split('/');
            // Inactive objects are included, so hidden panels are still found. First throws when
            // no object has the name, and when several share it, whichever comes back first wins.
            var t = UnityEngine.Object.FindObjectsOfType<Transform>(true).First(x => x.name == names[0]);
            // Transform.Find with a plain name searches direct children only. A missing child
            // gives null, and reading gameObject from it then throws.
            return (names.Length > 1 ? t.Find(names[1]) : t).gameObject;
        }

        /// <summary>
        /// The first Button in the object or its children, inactive ones included, has its
        /// listeners invoked directly, with no pointer raycast and no check of the button's
        /// interactable state.
        /// </summary>
        internal static void Click(string path) => Find(path).GetComponentInChildren<Button>(true).onClick.Invoke();

        /// <summary>
        /// All the given keys are down in one state, for example LeftAlt and H for the Alt+H
        /// shortcut. A queued state replaces the whole keyboard state, so these keys stay held
        /// until the next call queues another one.
        /// </summary>
        internal static void Keys(params Key[] keys)
        {
            var state = new KeyboardState();
            foreach (var key in keys) state.Set(key, true);
            // Only a device of exactly the Keyboard type is taken, so devices whose type derives
            // from Keyboard are skipped.
            InputSystem.QueueStateEvent(InputSystem.devices.OfType<Keyboard>().First(d => d.GetType() == typeof(Keyboard)), state);
            // One frame lets the Input System process the queued event before the caller looks at
            // its effect.
            EngineLoop.RunFrame();
        }

        // The room scene loaded beside the sign-in scene and made active, as entering a room does.
        internal static void EnterRoom()
        {
            // Additive loading keeps the sign-in scene alive beside the room. The load finishes on
            // a later frame, so the frames must run before GetSceneByName can find the loaded
            // scene and it can be made active.
            SceneManager.LoadScene(Startup.RoomScene, LoadSceneMode.Additive);
            Frames(2);
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(Startup.RoomScene));
            Frames(2);
        }

        /// <summary>
        /// buttons is the MouseState bit mask: 1 is the left button, 2 the right, and 0 releases
        /// both. Every call sends a whole state, so a button left out of a call is released, and
        /// delta is zero unless it is given.
        /// </summary>
        internal static void Mouse(Vector2 position, int buttons = 0, Vector2 delta = default)
        {
            InputSystem.QueueStateEvent(InputSystem.devices.OfType<Mouse>().First(d => d.GetType() == typeof(Mouse)), new MouseState { position = position, buttons = (ushort)buttons, delta = delta });
            EngineLoop.RunFrame();
        }

        /// <summary>
        /// Float division keeps half pixels: a 1921-pixel-wide screen gives an x of 960.5.
        /// </summary>
        internal static Vector2 Center => new Vector2(Screen.width / 2f, Screen.height / 2f);

        // A left click at the screen's centre: there, pressed, released.
        internal static void ClickCenter() { foreach (var buttons in new[] { 0, 1, 0 }) Mouse(Center, buttons); }

        // The user looks down at a point in the world from half a metre above and before it and clicks it there.
        internal static void ClickAt(Vector3 point)
        {
            // For example, the point (0,0,2) gives an eye at (0,0.5,1.5), so the camera looks 45
            // degrees down onto it.
            var eye = point + new Vector3(0, 0.5f, -0.5f);
            // The camera aims straight at the point, so the click at the screen's centre lands on
            // it.
            Camera.main.transform.SetPositionAndRotation(eye, Quaternion.LookRotation(point - eye));
            ClickCenter();
        }

        // The middle of a triangle of the item's mesh collider, in the world.
        internal static Vector3 OnMesh(GameObject item, int triangle = 0)
        {
            MeshCollider part = null;
            // The assignment inside the lambda keeps the collider found on the frame the condition
            // first holds. Waiting covers a mesh that is still being built when the call is made.
            Assert.True(AppHarness.Until(() => (part = item.GetComponentsInChildren<MeshCollider>().FirstOrDefault(c => c.sharedMesh != null)) != null), "the item's collider");
            // The triangle list holds three vertex indices for each triangle, so triangle 1 takes
            // indices 3, 4 and 5.
            var (vertices, corners) = (part.sharedMesh.vertices, part.sharedMesh.triangles.Skip(3 * triangle).Take(3));
            // The average of the three corners is taken in the mesh's local space, then moved into
            // the world, so the collider's position, rotation and scale apply.
            return part.transform.TransformPoint(corners.Aggregate(Vector3.zero, (sum, i) => sum + vertices[i]) / 3);
        }

        // A cloud project opened from the projects panel, a geo target added to it and loaded, the user facing the target
        // from afar (the screen's centre aims at it): the project's root, the model with its grab handle.
        internal static Transform FacedModel(DiContainer container)
        {
            var projects = container.Resolve<IProjectService>();
            // The null-conditional lookup yields null rather than throwing while no cloud projects
            // list exists.
            Tests.Projects.OpenProjectTests.OpenFrom(() => UnityEngine.Object.FindObjectOfType<CloudProjectsList>()?.GetComponentInChildren<ProjectThumbnail>());
            Until(() => projects.Loaded);
            // The target is modelled, placed at the origin and shaped as a point, so the project
            // builds a mesh for it.
            var target = new GeoTarget(ItemId.NewItemId()) { Name = "Target", IsModelled = true, Location = Vector3.zero, Shape = new GeoTargetPoint() };
            projects.Project.Add(target);
            // The GameObject is found afresh through the target's view model on each call, because
            // it appears only some frames after the target is added.
            GameObject Target() => projects.GameObjectLookUp.GetGameObjectWithViewModel(projects.ProjectViewModel.GetViewModel(target));
            // A mesh on the target's collider means its geometry exists and can be hit by a ray.
            Until(() => Target()?.GetComponentInChildren<MeshCollider>()?.sharedMesh != null);
            // Only the position changes: the camera moves 25 m toward −z from the target and keeps
            // its rotation.
            Camera.main.transform.position = Target().transform.position - new Vector3(0, 0, 25);
            // The drag tests watch this root, because manipulating the model moves the whole
            // project collection.
            return projects.ProjectCollection.transform;
        }

        [Fact]
        public void TheHandAndScreenMenusOpenAndCloseTheProjectExplorerPanel()
        {
            try
            {
                Start();
                OpenModel();
                var panels = Resolve<IMenuPanelsService>();
                // At the start, neither side's panel host is shown, while the hand panel is.
                Assert.False(Find("Left").activeSelf || Find("Right").activeSelf);
                Assert.True(Find("HandPanel").activeSelf);

                Click("ProjectExplorerButton");
                // The panel fades in, so the test waits for full opacity before checking its
                // state.
                Until(() => Find("ProjectExplorerPanel").GetComponent<CanvasGroup>().alpha == 1f);
                Assert.Equal(MenuPanelState.Open, panels.GetPanelState(MenuPanelType.ProjectExplorer));
                Assert.True(Find("ProjectExplorerButton").GetComponentInChildren<ToggleButtonHelper>().IsToggledOn);
                // An opened explorer sits 0.8 m along z from the origin.
                Assert.Equal(new Vector3(0, 0, 0.8f), Find("ProjectExplorer").transform.position);

                // The screen menu is a second route to the same panel, and the button on it closes
                // the panel the hand menu opened.
                Click("OpenMenu");
                Assert.True(Find("ScreenButtons").activeSelf);
                Click("ScreenProjectExplorerButton");
                Until(() => !Find("ProjectExplorerPanel").activeSelf);
                Assert.Equal(MenuPanelState.Closed, panels.GetPanelState(MenuPanelType.ProjectExplorer));
            }
            finally { EngineLoop.Reset(); }
        }
    
        [Fact]
        public void TheEnvironmentDropdownFadesToAnotherWorldATeleportMovesTheRigAndTheGridButtonHidesAndShowsTheFloorGrid()
        {
            try
            {
                Start();
                OpenModel();
                Resolve<IProjectService>().Loaded = true;
                var worlds = Resolve<IWorldTransitionService>();
                Click("ProjectExplorerButton");
                var dropdown = Find("EnvironmentDropdown").GetComponent<TMP_Dropdown>();
                // The options come in this order, so index 1 is "Open Space".
                Assert.Equal(new[] { "Geo House", "Open Space" }, dropdown.options.Select(o => o.text));

                Find("XR Origin").transform.position = new Vector3(6, 0, 8); // drifted out: the transition brings the rig back to 1.5 m
                dropdown.value = 1;
                // Setting the dropdown's value raises its change event, as a user's choice would.
                // Open Space's world is named World2.
                Until(() => worlds.CurrentWorld.WorldName == "World2" && !worlds.IsTransitioning);
                // (0.9,0,1.2) lies on the line from the origin to (6,0,8), scaled by 0.15, so it
                // is 1.5 m out: the square root of 0.81 + 1.44 = 2.25.
                Assert.True(Vector3.Distance(new Vector3(0.9f, 0, 1.2f), Find("XR Origin").transform.position) < 1e-4f);
                // "Black" is the fade cover, and it must be hidden again once the transition ends.
                Assert.True(Find("Worlds/Open Space").activeSelf && !Find("Worlds/Geo House").activeSelf && !Find("Black").activeSelf);
                Assert.Equal("World2", Resolve<IDisplayService>().RoomName);

                worlds.UserTeleportInCurrentWorld(new Vector3(3, 0, 4), new Vector3(3, 0, 10));
                // Unity's Vector3 equality allows a tiny tolerance, so the rig's arrival is
                // detected even with float rounding.
                Until(() => Find("XR Origin").transform.position == new Vector3(3, 0, 4) && !worlds.IsTransitioning);
                Assert.Equal("World2", worlds.CurrentWorld.WorldName);

                Assert.True(worlds.IsGridActive);
                var grid = Find("GridImage").GetComponent<Image>().material; // the open space has no floor: its grid shows
                // The alpha is compared exactly, so the wait lasts until the fade has fully
                // reached 0.5, not merely passed near it.
                Until(() => grid.color.a == 0.5f);
                Click("GridButton");
                Assert.False(worlds.IsGridActive);
                Assert.False(Find("GridButton").GetComponentInChildren<ToggleButtonHelper>().IsToggledOn);
                // Turning the grid off also stores 0 under "GridEnabled" in the player prefs.
                Assert.Equal(0, PlayerPrefs.GetInt("GridEnabled"));
                Until(() => grid.color.a == 0f);
                Click("GridButton");
                // A second click brings the grid back to the same half-transparent alpha.
                Until(() => grid.color.a == 0.5f);
            }
            finally { EngineLoop.Reset(); }
        }

        [Fact]
        public void ThePassthroughButtonClearsTheCameraBackgroundAndHidesTheWorldEachTimeItIsOn()
        {
            try
            {
                Start();
                var worlds = Resolve<IWorldTransitionService>();
                Click("PassthroughButton");
                Assert.True(worlds.IsInPassthroughMode);
                Assert.Equal(CameraClearFlags.SolidColor, Camera.main.clearFlags);
                // The search includes inactive objects, so the layer is found even when its object
                // is disabled.
                Assert.True(UnityEngine.Object.FindObjectOfType<OVRPassthroughLayer>(true).enabled);
                Assert.False(Find("Worlds/Geo House").activeSelf);

                Click("PassthroughButton");
                Assert.Equal(CameraClearFlags.Skybox, Camera.main.clearFlags);
                Assert.False(UnityEngine.Object.FindObjectOfType<OVRPassthroughLayer>(true).enabled);
                Assert.True(Find("Worlds/Geo House").activeSelf);
                // Turning passthrough off stores 0 under "PassthroughEnabled".
                Assert.Equal(0, PlayerPrefs.GetInt("PassthroughEnabled"));

                // On again: the manager, switched off with its object, still finds the rig's layer.
                Click("PassthroughButton");
                Assert.Equal(CameraClearFlags.SolidColor, Camera.main.clearFlags);
                Assert.True(UnityEngine.Object.FindObjectOfType<OVRPassthroughLayer>(true).enabled);
            }
            finally { EngineLoop.Reset(); }
        }
    
        [Fact]
        public void TheColocationToggleForcesPassthroughBlocksTeleportAndTheHostPageEndsOnTheFailedPageWithoutAHeadset()
        {
            try
            {
                Start();
                var colocation = Resolve<IColocationService>();
                var teleport = Resolve<ITeleportationService>();
                // "Toggle" must be a direct child of ColocationSetting, because Find looks only
                // one level down.
                Click("ColocationSetting/Toggle");
                Assert.True(colocation.IsColocationActive);
                Assert.False(teleport.CanTeleport);
                // Colocation forces passthrough: the camera clears to a solid colour and the world
                // is hidden, as the passthrough test shows for passthrough itself.
                Assert.Equal(CameraClearFlags.SolidColor, Camera.main.clearFlags);
                Assert.False(Find("Worlds/Geo House").activeSelf);
                Assert.True(Find("ColocationSetting/Join").activeSelf);
                Until(() => Find("ColocationStartPage").activeSelf);

                // Hosting is tried with no headset present, so the flow ends on the failed page
                // and the session id is never set.
                Click("ColocationStartPage/SkipAndHost");
                Until(() => Find("ColocationSessionFailedPage").activeSelf);
                Assert.Equal(Guid.Empty, colocation.ColocationSessionID);

                // Turning colocation off again restores teleporting and the world, and the page
                // stack closes.
                Click("ColocationSetting/Toggle");
                Assert.False(colocation.IsColocationActive);
                Assert.True(teleport.CanTeleport);
                Assert.True(Find("Worlds/Geo House").activeSelf);
                Until(() => !Find("Stack").activeSelf);
            }
            finally { EngineLoop.Reset(); }
        }

        [Fact]
        public void TheCompassPointsAtTheProjectAndAtAddedPointsOfInterestUntilTheirTargetIsGone()
        {
            try
            {
                Start();
                OpenModel();
                var target = new GameObject("Well");
                // (3,0,4) is five metres from the origin, the distance the pointer's second label
                // shows as "(5.0 m)".
                target.transform.position = new Vector3(3, 0, 4);
                Resolve<ICompassService>().AddPoI(new PointOfInterest("well", target.transform, "Well A", Color.red));
                Frames(2);
                var pointers = Find("UICompass").GetComponentsInChildren<PointOfInterestPointer>();
                // The project's pointer comes first, labelled "Demo" from OpenModel's selection,
                // followed by the added point of interest.
                Assert.Equal(new[] { "Demo", "Well A" }, pointers.Select(p => p.GetComponentsInChildren<TMP_Text>()[0].text));
                Assert.Equal("(5.0 m)", pointers[1].GetComponentsInChildren<TMP_Text>()[1].text);
                Until(() => pointers[1].GetComponent<CanvasGroup>().alpha == 0.5f);

                // Destroy takes effect at the end of a frame, and the destroyed pointer then
                // compares equal to null through Unity's overloaded equality.
                UnityEngine.Object.Destroy(target);
                Until(() => pointers[1] == null);
            }
            finally { EngineLoop.Reset(); }
        }

        [Fact]
        public void EnteringTheRoomPlacesTheSharedSpaceAndTheUIAuraFollowsTheUserAtItsHeight()
        {
            try
            {
                Start();
                // The placement is set before entering the room, so the shared space is placed
                // from it.
                Resolve<PlacementSettings>().placementConfiguration.Space3DPosition_Oculus = new Vector3(0, 1.2f, 1.5f);
                EnterRoom();
                Assert.Equal(new Vector3(0, 1.2f, 1.5f), Find("Space3D").transform.position);
                // The aura's offset equals the space's height of 1.2.
                Assert.Equal(1.2f, Resolve<IUIAuraService>().Offset);
                Assert.Equal(new Vector3(0, 1.2f, 0), Find("UIAura").transform.position);
                Find("XR Origin").transform.position = new Vector3(5, 0, 0);
                Keys(Key.B);
                // After the key press and its frame, the aura takes the rig's x and z at the
                // offset height: the rig at (5,0,0) gives (5,1.2,0).
                Assert.Equal(new Vector3(5, 1.2f, 0), Find("UIAura").transform.position);
                Assert.True(Find("HandControl").activeSelf && Find("HandPanel").activeSelf);
                Assert.False(Find("RepositionRoom").activeSelf);
            }
            finally { EngineLoop.Reset(); }
        }

        [Fact]
        public void TheDesktopStartsWithoutXRAltHFindsNoHeadsetAndTheRoomEnablesTheMousePlayer()
        {
            try
            {
                Start();
                var xr = Resolve<IPCXRService>();
                // The desktop starts with XR disabled and only the head ray shown.
                Assert.Equal(XRMode.Disabled, xr.ActiveXRMode);
                Assert.True(Find("headRay").activeSelf);
                Assert.False(Find("leftController").activeSelf || Find("leftHand").activeSelf || Find("Brareno").activeSelf);

                // Alt+H starts XR: no OpenXR loader starts here, so the mode stays desktop while the controllers show.
                Keys(Key.LeftAlt, Key.H);
                // An extra frame lets the shortcut's effect settle before the checks.
                Frames(1);
                Assert.Equal(XRMode.Disabled, xr.ActiveXRMode);
                Assert.True(Find("leftController").activeSelf && !Find("headRay").activeSelf);

                // Until the room is entered, the start manager reports the login screen and the
                // OpenXR player stays disabled.
                Assert.True(UnityEngine.Object.FindObjectOfType<PCStartManager>().IsInLoginScreen);
                Assert.False(Find("OpenXRPlayer").GetComponent<OpenXRPlayer>().enabled);
                EnterRoom();
                Assert.False(UnityEngine.Object.FindObjectOfType<PCStartManager>().IsInLoginScreen);
                Assert.True(Find("OpenXRPlayer").GetComponent<OpenXRPlayer>().enabled);
                Assert.False(Find("ControllerPlayer").GetComponent<OpenXRPCControllerPlayer>().enabled);
            }
            finally { EngineLoop.Reset(); }
        }

        [Fact]
        public void TheIglooPlayerStaysFrozenUntilTheRoomLoadsAndStereoFollowsTheSettings()
        {
            try
            {
                Start();
                var player = UnityEngine.Object.FindObjectOfType<PlayerManager>();
                var cameras = UnityEngine.Object.FindObjectOfType<IglooCameraManager>();
                // Before the room loads, the player is frozen and the crosshair hidden, and the
                // stereo settings are not shown.
                Assert.True(player.PlayerFrozen && player.crosshair.IsHidden);
                Assert.False(Find("StereoMode").activeSelf || Find("EyeDistance").activeSelf);

                var settings = Resolve<IDeviceSettingsService>().Settings;
                settings.EyeDistance.Value = 0.07f;
                settings.StereoMode.Value = true;
                // Both settings take effect without a frame running in between.
                Assert.True(cameras.Stereo);
                Assert.Equal(0.07f, cameras.IPD);

                EnterRoom();
                Assert.False(player.PlayerFrozen || player.crosshair.IsHidden);
                Assert.True(Find("IglooMenus").activeSelf);
            }
            finally { EngineLoop.Reset(); }
        }
    
        // A left drag on the opened model's target moves the model; with the geomodel settings' lock on, a right drag
        // neither turns nor moves it.
        [Fact]
        public void TheMouseDragsTheOpenedModelAndTheLockHoldsIt()
        {
            // InRoom supplies the room's container, and the project is opened inside it by
            // FacedModel.
            Tests.Projects.OpenProjectTests.InRoom((container, cloud, _) =>
            {
                var model = FacedModel(container);
                var point = Center;

                var start = model.position;
                // The pointer moves to the point with no button held first, so the press that
                // follows starts over the model.
                Mouse(point);
                Mouse(point, 1);
                Frames(2);
                // A 100-pixel drag to the right with the left button held.
                Mouse(point + new Vector2(100, 0), 1);
                // The wait ends once the root has moved more than 1 cm, then the button is
                // released.
                Until(() => Vector3.Distance(model.position, start) > 0.01f);
                Mouse(point + new Vector2(100, 0));

                ToggleLock();
                var (position, rotation) = (model.position, model.rotation);
                Mouse(point);
                // Button mask 2 is the right button. The held drag that follows, with a 30 by 30
                // pixel delta, would turn the model if the lock did not hold it.
                Mouse(point, 2);
                Frames(2);
                Mouse(point, 2, new Vector2(30, 30));
                Frames(5);
                // Tuple equality uses the exact Equals of Vector3 and Quaternion, so any change at
                // all, however small, fails the check.
                Assert.Equal((position, rotation), (model.position, model.rotation));
                Mouse(point);
            });
        }

        // The geomodel settings' lock toggled in the project explorer panel, closed again.
        static void ToggleLock()
        {
            // The toggle is found among the explorer's descendants, inactive ones included. First
            // throws if none is named "LockToggle".
            AppHarness.OpenExplorer().GetComponentsInChildren<Transform>(true).First(t => t.name == "LockToggle").GetComponent<Button>().onClick.Invoke();
            Click("ProjectExplorerPanel/Close");
            Until(() => !Find("ProjectExplorerPanel").activeSelf);
        }

        // The lock set before a project opens holds the opened model against a left drag; opening it and the room's end (its
        // explorer, opened, destroyed) log no exception.
        [Fact]
        public void ALockSetBeforeTheProjectOpensHoldsTheOpenedModel()
        {
            // The collector is declared outside the room's callback, so it can still be read and
            // disposed after InRoom has ended the room.
            AppHarness.LoggedExceptions exceptions = null;
            Tests.Projects.OpenProjectTests.InRoom((container, cloud, _) =>
            {
                // One chained assignment sets external logging and the Unity logger on before the
                // collector is made.
                container.Resolve<Talneto.LanraTix.Platform.Unity.Utils.DebugSettings>().EnableExternalLogging = Debug.unityLogger.logEnabled = true;
                exceptions = new AppHarness.LoggedExceptions();
                ToggleLock();
                var model = FacedModel(container);
                // Toggling the lock and opening the project have logged nothing by this point.
                Assert.Empty(exceptions.Logged);
                var (position, rotation) = (model.position, model.rotation);
                Mouse(Center);
                Mouse(Center, 1);
                Frames(2);
                Mouse(Center + new Vector2(100, 0), 1);
                Frames(5);
                Mouse(Center);
                Assert.Equal((position, rotation), (model.position, model.rotation));
            });
            // Disposing the collector after InRoom returns means the final check also covers the
            // room's end.
            exceptions.Dispose();
            Assert.Empty(exceptions.Logged);
        }

        // A model in front of the camera, grabbable on the desktop as the code's model objects are.
        internal static PCGrabInteractableCustom Model()
        {
            var model = new GameObject("Model");
            // The model is placed 2 m along z.
            model.transform.position = new Vector3(0, 0, 2);
            // A default BoxCollider is a unit cube around the object, enough for a pointer ray to
            // hit it.
            model.AddComponent<BoxCollider>();
            var grab = model.AddComponent<PCGrabInteractableCustom>();
            grab.AllowedManipulations = TransformFlags.Move | TransformFlags.Rotate | TransformFlags.Scale;
            // The transformer list is set to an empty list.
            grab.Transformers = new System.Collections.Generic.List<CustomTransformer>();
            return grab;
        }

        // With the probe on, the probe takes a click and hold on the model's item: a still hold is achieved, a drag then
        // moves the model and the release ends the grab.
        [Fact]
        public void TheMouseGrabsAndDragsTheModelAndAStillHoldOnItIsAchieved()
        {
            Tests.Projects.OpenProjectTests.InRoom((container, cloud, _) =>
            {
                var model = FacedModel(container);
                Click("ProbeButton");
                var holds = new System.Collections.Generic.List<ClickAndHoldType>();
                // Progress events are skipped, so the list records only the changes of the hold's
                // state.
                container.Resolve<IControllerInputService>().ClickAndHoldTypeChanged += (_, e) => { if (e.ClickAndHoldType != ClickAndHoldType.progressed) holds.Add(e.ClickAndHoldType); };
                var ended = false;
                model.GetComponent<ManipulationMediator>().ObjectManipulationEnded += () => ended = true;
                var start = model.position;

                Mouse(Center);
                Mouse(Center, 1);
                // Forty still frames with the left button held are enough for the hold to be
                // reported as started and then achieved.
                Frames(40);
                Assert.Equal(new[] { ClickAndHoldType.started, ClickAndHoldType.achieved }, holds);

                Mouse(Center + new Vector2(300, 0), 1);
                // Dragging 300 pixels to the right moves the root more than 0.1 along x.
                Until(() => model.position.x > start.x + 0.1f);
                Mouse(Center + new Vector2(300, 0));
                Assert.True(ended);
                // Releasing after an achieved hold reports releaseAfterAchieved as the last
                // change.
                Assert.Equal(ClickAndHoldType.releaseAfterAchieved, holds.Last());
            });
        }
    
        // In Brareno mode, held Ctrl turns the view by the local mouse's movement, 0.25 degrees a pixel, once.
        [Fact]
        public void InBrarenoModeHeldCtrlTurnsTheViewOnceByTheMouseMovement()
        {
            try
            {
                Start();
                Resolve<IPCXRService>().ActiveXRMode = XRMode.Brareno;
                var player = Find("OpenXRBrarenoPlayer").transform;
                // The mouse is placed first and two frames run, so the next moves are measured
                // from the centre.
                Mouse(Center);
                Frames(2);
                // Ctrl stays held from here on, since no other keyboard state is queued after it.
                Keys(Key.LeftCtrl);
                var yaw = player.localEulerAngles.y;
                Mouse(Center + new Vector2(40, 0));
                Mouse(Center + new Vector2(80, 0));
                Frames(1);
                // The two moves total 80 pixels, and 80 × 0.25 = 20 degrees. The check allows
                // three decimal places.
                Assert.Equal(yaw + 20f, player.localEulerAngles.y, 3);
            }
            finally { EngineLoop.Reset(); }
        }

        /// <summary>
        /// seq is used both as the frame's sequence and as its timestamp. u is written in the
        /// invariant culture so it always has a decimal point, and v is fixed at 0.5. For example,
        /// Frame(3, 0.7, 1) places the pointer at (0.7, 0.5) with button mask 1.
        /// </summary>
        static string Frame(int seq, double u, int buttons) => "{\"payloadType\":\"WindowInputFrame\",\"payload\":{\"seq\":" + seq + ",\"timestampNs\":" + seq +
            ",\"pointer\":{\"u\":" + u.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",\"v\":0.5,\"buttons\":" + buttons + "}}}";

        [Fact]
        public void InBrarenoModeTheStreamedWindowInputAimsClicksAndDragsTheModel()
        {
            var url = Tests.WindowInput.StreamTests.FreeUrl();
            var server = new WindowInputServer.StreamServer();
            // The async start runs on the thread pool, and the test blocks until it completes.
            System.Threading.Tasks.Task.Run(() => server.StartAsync(url)).GetAwaiter().GetResult();
            try
            {
                Tests.Projects.OpenProjectTests.InRoom((container, cloud, _) =>
                {
                    var model = FacedModel(container);
                    var receiver = Find("Brareno").GetComponent<WindowInputReceiver>();
                    // The receiver is pointed at this test's server before the mode switch
                    // activates it.
                    Scenes.Set(receiver, "serverUrl", url);
                    container.Resolve<IPCXRService>().ActiveXRMode = XRMode.Brareno;
                    Assert.True(Find("Brareno").activeSelf);
                    Until(() => receiver.IsConnected && server.SubscriberCount(WindowInputContract.StreamNameForIndex(0)) == 1); // the stream has the receiver
                    var grab = model.GetComponent<ManipulationMediator>();
                    var (started, ended, start) = (false, false, model.position);
                    grab.ObjectManipulationStarted += () => started = true;
                    grab.ObjectManipulationEnded += () => ended = true;
                    void Publish(int seq, double u, int buttons) =>
                        System.Threading.Tasks.Task.Run(() => server.PublishAsync(WindowInputContract.StreamNameForIndex(0), Frame(seq, u, buttons))).GetAwaiter().GetResult();

                    // The first frame only aims: the pointer moves to the centre with no button
                    // down, and the wait ends once the routed mouse has a position.
                    Publish(1, 0.5, 0);
                    Until(() => receiver.RoutedMouse.position.ReadValue() != Vector2.zero);
                    Frames(1);
                    // A press at the same point starts the manipulation.
                    Publish(2, 0.5, 1);
                    Until(() => started);
                    // Moving to u 0.7 with the button held drags the model to the right.
                    Publish(3, 0.7, 1);
                    Until(() => model.position.x > start.x + 0.1f);
                    // A release ends the manipulation.
                    Publish(4, 0.7, 0);
                    Until(() => ended);
                });
            }
            finally { System.Threading.Tasks.Task.Run(() => server.StopAsync()).GetAwaiter().GetResult(); }
        }
    
        [Fact]
        public void TheVRFrontStartsTheOculusAppManagerInItsSignInScene()
        {
            try
            {
                // "--front vr" starts the VR front instead of the default one.
                Start("--front", "vr");
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<Talneto.LanraTix.Apps.GeologyApp.Oculus.Scripts.AppManager>());
                Assert.Null(UnityEngine.Object.FindObjectOfType<Talneto.LanraTix.Apps.GeologyApp.MRTK.Scripts.AppManager>());
                // The active scene and the application's sign-in scene constant both name the VR
                // sign-in scene.
                Assert.Equal(Scenes.VRSignInScene, SceneManager.GetActiveScene().name);
                Assert.Equal(Scenes.VRSignInScene, Talneto.LanraTix.Platform.Unity.Application.ApplicationConstants.SignInScene);
                // Which panel the sign-in scene shows first differs between runs, so either one
                // passes.
                Until(() => Find("TermsPanel").activeSelf || Find("WelcomePanel").activeSelf);
            }
            finally { EngineLoop.Reset(); }
        }
    }
}
