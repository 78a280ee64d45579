// The headset and desktop parts of the sign-in scene (the XR rig with its desktop, Brareno and Igloo players, the hand and
// screen menus, a menu panel, the worlds and their floor grid, black fade, passthrough, colocation menu, compass) and of
// the room scene (the room placement, the model's grab handle on the project's root), as the scenes hold them; and the
// Oculus front end's sign-in scene. Input actions bind to the system mouse and keyboard, as the project's input asset
// does (its composites, WASD and up/down, stay unbound).
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Talneto.LanraTixHead.Scenes.PC.Igloo;
using Brareno.WindowInput;
using Igloo;
using Talneto.LanraTix.HEAD.Systems.ControllerInput;
using Talneto.LanraTix.HEAD.Systems.HoloPlacement.Scripts;
using Talneto.LanraTix.HEAD.UIControls;
using Talneto.LanraTix.HEAD.WorldTransition;
using Talneto.LanraTix.Platform.Unity.Controls;
using Talneto.LanraTix.Platform.Systems.MenuPanels;
using Talneto.LanraTix.Platform.Systems.MenuPanels.ProfilePanel;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixHead.ControllerInput;
using Talneto.LanraTixHead.Scenes.PC.Igloo;
using Talneto.LanraTixHead.Systems.BlackFade;
using Talneto.LanraTixHead.Systems.Colocation;
using Talneto.LanraTixHead.Systems.ControllerInput;
using Talneto.LanraTixHead.Systems.ControllerInput.GrabInteractable;
using Talneto.LanraTixHead.Systems.ControllerInput.Teleportation;
using Talneto.LanraTixHead.Systems.Passthrough;
using Talneto.LanraTixHead.Systems.UIAura;
using Talneto.LanraTixHead.Systems.UIAura.Scripts;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts.ScreenMainMenu;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.Scripts;
using Talneto.LanraTixHead.Systems.WorldTransition.Scripts;
using Talneto.LanraTixHead.Systems.XR.Scripts;
using Talneto.LanraTixPlatform.PC;
using Talneto.LanraTix.Systems.Tooltip;
using Talneto.LanraTixPlatform.Platform.Core.Cloud.Infrastructure;
using Talneto.LanraTixPlatform.Platform.Unity.UIControl.Menus;
using Talneto.LanraTixPlatform.Systems.MenuPanels;
using Talneto.LanraTixPlatform.Systems.MenuPanels.ProfilePanel;
using Talneto.LanraTixPlatform.Systems.MenuPanels.SettingsPanel.Scripts;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using Talneto.LanraTixPlatform.Systems.ProjectExplorer;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;
using Zenject;

namespace Player
{
    public static partial class Scenes
    {
        public const string VRSignInScene = "VRGeology-1-SignIn";

        // The Oculus front end: its sign-in scene holds the same parts, with the Oculus AppManager.
        private static void BuildVRSignIn(List<LanraTixServer> servers) => BuildSignIn(servers, typeof(Talneto.LanraTix.Apps.GeologyApp.Oculus.Scripts.AppManager));

        // The desktop's mouse and keyboard, added once (the devices stay while the app runs).
        private static void DesktopDevices()
        {
            // Only a device whose type is exactly Mouse counts here. When none is found, the mouse
            // and the keyboard are added together, and the keyboard is never checked on its own.
            if (!InputSystem.devices.Any(d => d.GetType() == typeof(Mouse))) { InputSystem.AddDevice<Mouse>("Mouse"); InputSystem.AddDevice<Keyboard>("Keyboard"); }
        }

        /// <summary>
        /// Every input action this method makes goes into one map named "PC". Actions can only be
        /// added while that map is disabled, so the Brareno player is the last part that calls Act
        /// before the map is enabled. Everything after that point takes no actions.
        /// </summary>
        private static void BuildHeadset(GameObject canvas)
        {
            DesktopDevices();
            // A fresh in-memory asset holds the map. Its actions are reached only through the
            // references Act hands out.
            var map = ScriptableObject.CreateInstance<InputActionAsset>().AddActionMap("PC");
            // Adds an action with the given name and one binding to the shared map, then wraps it
            // in a reference. A null binding leaves the action without a binding. A name that is
            // already in the map makes AddAction throw, so callers must keep names distinct.
            InputActionReference Act(string name, string binding) => InputActionReference.Create(map.AddAction(name, binding: binding));

            // A network manager left by an earlier scene part is reused, and a new one is made
            // only when the scene has none, so there is never a second.
            if (UnityEngine.Object.FindObjectOfType<GenericNetworkManager>() == null) new GameObject("GenericNetworkManager").AddComponent<GenericNetworkManager>();
            var rig = new GameObject("XR Origin");
            rig.AddComponent<OVRManager>();
            rig.AddComponent<OVRPassthroughLayer>();
            // The head camera sits in the rig (a main camera another part made is moved there).
            var cameraGo = Camera.main != null ? Camera.main.gameObject : Child(rig, "Main Camera");
            // Passing false keeps the camera's local position, rotation and scale. A camera moved
            // here from elsewhere therefore lands at the same offset inside the rig rather than
            // keeping its world pose.
            cameraGo.transform.SetParent(rig.transform, false);
            // The tag lets Camera.main find this object later, including when it was just made as
            // a plain child.
            cameraGo.tag = "MainCamera";
            // A freshly made child has no Camera yet, while a reused main camera already has one.
            // The Igloo camera below reads this component.
            if (cameraGo.GetComponent<Camera>() == null) cameraGo.AddComponent<Camera>();
            // The ray sits two levels under the head camera, so it follows the view wherever the
            // camera turns.
            var ray = Child(Child(cameraGo, "PCRayParent"), "PCRay").AddComponent<XRRayInteractorCustom>();
            Set(ray, "m_lanraTixHandedness", LanraTixHandedness.Middle);
            // The pointer's select action is the left mouse button. The players below bind the
            // same button again under their own action names.
            Set(ray.gameObject.AddComponent<PointerHandler>(), "m_inputActionReference", Act("Select", "<Mouse>/leftButton"));
            Set(ray.gameObject.AddComponent<ClickAndHoldDetector>(), "m_handedness", LanraTixHandedness.Middle);
            rig.AddComponent<WorldTransitionTeleportBackController>();
            // One TeleportationProvider is added to the rig and handed straight to the teleport
            // manager.
            Set(rig.AddComponent<TeleportManager>(), "m_teleportationProvider", rig.AddComponent<TeleportationProvider>());

            // Hands, controllers and head ray; desktop and XR switching.
            var hands = Child(rig, "ControllerHandManager").AddComponent<ControllerHandManager>();
            // Each field name without its "m_" prefix names its child. For example, "m_headRay"
            // gives a child "headRay", so the five children line up with the five fields.
            foreach (var part in new[] { "m_leftHand", "m_rightHand", "m_leftController", "m_rightController", "m_headRay" }) Set(hands, part, Child(hands.gameObject, part.Substring(2)));
            var pc = Child(rig, "PCXR");
            var xr = pc.AddComponent<LanraTixPCXRController>();
            // The desktop/XR switcher is given the sign-in scene as its VR-compatible scene.
            Set(xr, "m_vrCompatibleScene", Startup.SignInScene);
            Set(xr, "m_controllerHandManager", hands);
            // This is the only OpenXRPlayer, so it alone gets the extra mouse-delta action that
            // Player adds for that type.
            var mousePlayer = Player<OpenXRPlayer>(rig, ray, Act);
            var controllerPlayer = Child(rig, "ControllerPlayer").AddComponent<OpenXRPCControllerPlayer>();
            Set(controllerPlayer, "m_xrRayInteractorCustom", ray);
            foreach (var field in new[] { "m_inputActionReference", "m_movementActionReference", "m_uiNavigationActionReference", "m_moveToggle", "m_rotateToggle", "m_scaleToggle", "m_upDownMoveAction", "m_lookAction" })
                Set(controllerPlayer, field, Act(field, "<Gamepad>/" + field));
            // An empty array gives the controller player no pointer colours instead of leaving the
            // field null.
            Set(controllerPlayer, "m_pointerSettings", new ControllerPointerColor[0]);
            Set(pc.AddComponent<PCStartManager>(), "m_openXRPlayer", mousePlayer);
            // GetComponent returns the PCStartManager added just above, the only one on this
            // object.
            Set(pc.GetComponent<PCStartManager>(), "m_sceneName", Startup.RoomScene);
            // The controller manager holds the room scene and both players, the mouse player and
            // the controller player.
            var players = pc.AddComponent<LanraTixPCControllerManager>();
            Set(players, "m_roomScene", Startup.RoomScene);
            Set(players, "m_playerMouseController", mousePlayer);
            Set(players, "m_playerController", controllerPlayer);

            // Brareno-routed play: its player and the window-input receiver, shown in the Brareno XR mode.
            var brareno = Child(rig, "Brareno");
            // The Brareno object is listed for the Brareno XR mode only.
            Set(brareno.AddComponent<ToggleOnPCXR>(), "m_showInXRMode", new List<XRMode> { XRMode.Brareno });
            // The Brareno player and its window-input receiver share the Brareno object, and the
            // receiver is handed to the player through its field.
            Set(Player<OpenXRBrarenoPlayer>(brareno, ray, Act), "m_brarenoReceiver", brareno.AddComponent<WindowInputReceiver>());
            // Adding an action to an enabled map throws, so every Act call has to come before this
            // one.
            map.Enable();

            // Igloo room player, frozen until the room scene loads.
            var igloo = Child(rig, "Igloo");
            // The player, the scene manager, the camera manager, the camera and the menu manager
            // all sit on the one Igloo object.
            var iglooPlayer = igloo.AddComponent<PlayerManager>();
            iglooPlayer.crosshair = igloo.AddComponent<Crosshair>();
            var iglooScene = igloo.AddComponent<IglooSceneManager>();
            Set(iglooScene, "m_sceneToLoadIgloo", Startup.RoomScene);
            Set(iglooScene, "m_playerManager", iglooPlayer);
            Set(iglooScene, "m_cameraManager", igloo.AddComponent<IglooCameraManager>());
            // The Igloo camera is given the same head camera that was found or made for the rig.
            Set(igloo.AddComponent<IglooCamera>(), "m_camera", cameraGo.GetComponent<Camera>());
            var iglooMenus = igloo.AddComponent<IglooMenuManager>();
            Set(iglooMenus, "m_projectRoomScene", Startup.RoomScene);
            // Only the IglooMenus child is listed for activation.
            Set(iglooMenus, "m_menusToActivate", new[] { Child(igloo, "IglooMenus") });
            var stereo = Child(igloo, "StereoMode").AddComponent<StereoModeToggle>();
            Set(stereo, "m_toggleButtonHelper", stereo.gameObject.AddComponent<ToggleButtonHelper>());
            var eyeDistance = Child(igloo, "EyeDistance").AddComponent<EyeDistanceSlider>();
            Set(eyeDistance, "m_slider", eyeDistance.gameObject.AddComponent<Slider>());
            // The stereo toggle takes the whole eye-distance GameObject, while the eye-distance
            // widget holds the Slider on that same object.
            Set(stereo, "EyeSlider", eyeDistance.gameObject);

            // Black fade, worlds and their menu panel with the environment dropdown.
            var fader = Child(cameraGo, "BlackFade").AddComponent<BlackFader>();
            // The black overlay's canvas group sits on a child of the fader, which lives under the
            // head camera.
            fader.canvasGroup = Child(fader.gameObject, "Black").AddComponent<CanvasGroup>();
            fader.fadeDuration = 0.2f;
            var worlds = new GameObject("Worlds");
            // Each tuple is the world id, its UI name and its start visibility. Only "World1" is
            // visible at start, "LoadingSpace" is the one world users cannot pick, and "World2" is
            // the one without a floor.
            foreach (var (id, uiName, atStart) in new[] { ("World1", "Geo House", true), ("World2", "Open Space", false), ("LoadingSpace", "Loading", false) })
            {
                // The child takes the UI name, so "World1" sits under an object named "Geo House",
                // while the id goes into m_worldName.
                var world = Child(worlds, uiName);
                var container = world.AddComponent<WorldContainer>();
                UnityEngine.Object.DestroyImmediate(world.GetComponent<SceneContext>()); // the world is no context of its own: the scene's injects it
                Set(container, "m_worldName", id);
                Set(container, "m_uiWorldName", uiName);
                Set(container, "m_isUserSelectable", id != "LoadingSpace");
                Set(container, "m_isVisibleAtStart", atStart);
                Set(container, "m_hasFloor", id != "World2"); // the open space has no floor of its own: the grid shows there
            }
            // The floor grid under the user, its image faded with the grid setting and the world.
            var grid = Child(worlds, "WorldGrid").AddComponent<WorldGrid>();
            // Each grid gets a new material, so changing it touches no other image.
            var gridImage = Child(grid.gameObject, "GridImage").AddComponent<Image>();
            gridImage.material = new Material(Shader.Find("Unlit/Transparent"));
            Set(grid, "m_gridImage", gridImage);
            // MenuPanel returns the panel's inner canvas object. The environment dropdown and the
            // clipping controls therefore land inside the panel, not on the MenuPanel's own
            // object.
            var panelCanvas = MenuPanel(canvas, "ProjectExplorer", MenuPanelType.ProjectExplorer);
            // The EnvironmentDropdown and its TMP_Dropdown sit on two sibling children of the
            // panel canvas.
            Set(Child(panelCanvas, "Environment").AddComponent<EnvironmentDropdown>(), "m_dropdown", Child(panelCanvas, "EnvironmentDropdown").AddComponent<TMP_Dropdown>());
            ClippingControls(panelCanvas);

            // Hand menu (palm or controller) and the screen main menu, with the buttons that open the panel, the grid,
            // passthrough and the tools' sub-menu.
            var handMenu = Child(rig, "HandMenu");
            var handPanel = Child(handMenu, "HandPanel");
            var handController = handMenu.AddComponent<MainMenuHandController>();
            Set(handController, "m_handPanelParent", handPanel.transform);
            Set(handController, "m_handMenuLeft", Child(handPanel, "Left"));
            Set(handController, "m_handMenuRight", Child(handPanel, "Right"));
            // Only a name is given to the gesture reference made by Asset. No action is assigned
            // to it here.
            var gesture = Asset<InputActionReference>();
            gesture.name = "MenuGesture";
            Set(handController, "m_handGesture", gesture);
            // The visibility controller and the hand controller both point at the same HandPanel
            // object.
            Set(handMenu.AddComponent<HandMenuVisibilityController>(), "m_handMenuPanels", handPanel);
            var collection = Child(handPanel, "HandButtons").AddComponent<HandMenuButtonCollection>();
            Set(HandButton<MenuPanelButton>(collection, "ProjectExplorerButton"), "m_menuPanelType", MenuPanelType.ProjectExplorer);
            // The grid and passthrough toggles get identical settings, limited to the PCVR and
            // OCULUS application types.
            foreach (var toggle in new MonoBehaviour[] { HandButton<GridButton>(collection, "GridButton"), HandButton<PassthroughToggle>(collection, "PassthroughButton") })
            {
                Set(toggle, "m_applicableApplicationTypes", new List<ApplicationType> { ApplicationType.PCVR, ApplicationType.OCULUS });
                // For these two drivers HandButton adds a ToggleButtonHelper on the "Toggle" child
                // without setting it, so it is fetched here from the children.
                Set(toggle, "m_toggleButtonHelper", toggle.GetComponentInChildren<ToggleButtonHelper>());
            }
            HandToolButtons(collection);
            HeadsetToolMenus(canvas, collection);
            // Save and exit are plain entries, with their action component added beside the
            // HandMenuButton rather than going through HandButton.
            var save = HandMenuEntry(collection, "SaveButton").gameObject.AddComponent<HandMenuSaveButton>();
            var exit = HandMenuEntry(collection, "ExitButton");
            var exitAction = exit.gameObject.AddComponent<HandMenuExitButton>();
            foreach (var action in new MonoBehaviour[] { save, exitAction })
                Set(action, "m_button", Child(action.gameObject, "Toggle").AddComponent<Button>());
            Set(exitAction, "m_tooltip", Child(exit.gameObject, "Tooltip").AddComponent<TooltipOnObject>());
            Set(exit, "m_isActive", true); // always shown (its own code never toggles it)
            var screenMenu = Child(canvas, "ScreenMainMenu");
            var screenButtons = Child(screenMenu, "ScreenButtons").AddComponent<ScreenMainMenuButtonCollection>();
            // The collection's button container is its own transform, so the screen buttons made
            // as its children are the ones it holds.
            Set(screenButtons, "m_buttonCollection", screenButtons.transform);
            var screenButton = Child(screenButtons.gameObject, "ScreenProjectExplorerButton");
            Set(screenButton.AddComponent<ScreenMainMenuButton>(), "m_buttonCollection", screenButtons);
            var screenPanelButton = screenButton.AddComponent<MenuPanelButton>();
            // The panel button finds its screen main menu button on the same object.
            Set(screenPanelButton, "m_mainMenuButton", screenButton.GetComponent<ScreenMainMenuButton>());
            Set(screenPanelButton, "m_toggleButtonHelper", screenButton.AddComponent<ToggleButtonHelper>());
            Set(screenPanelButton, "m_menuPanelType", MenuPanelType.ProjectExplorer);
            // The profile button: the account's picture or initials, opening the profile page of its menu.
            var profilePage = canvas.GetComponentInChildren<ProfilePanel>(true).GetComponent<RectTransform>();
            var profileButton = Child(screenButtons.gameObject, "ScreenProfileButton");
            Set(profileButton.AddComponent<ScreenMainMenuButton>(), "m_buttonCollection", screenButtons);
            var profileOpener = profileButton.AddComponent<MenuStackControllerPanelButton>();
            Set(profileOpener, "m_button", profileButton.AddComponent<ToggleButtonHelper>());
            Set(profileOpener, "m_menuPage", profilePage);
            Set(profileOpener, "m_menuStackController", profilePage.parent.GetComponent<MenuStackController>());
            // The profile look switches among the Empty, Initials and Picture children. The
            // picture child carries the Image and the initials child carries the text.
            var looks = profileButton.AddComponent<ProfileButton>();
            var (picture, initials) = (Child(profileButton, "Picture"), Child(profileButton, "Initials"));
            Set(looks, "m_emptyProfileObject", Child(profileButton, "Empty"));
            Set(looks, "m_nameInitialsObject", initials);
            Set(looks, "m_profilePictureObject", picture);
            Set(looks, "m_profileImage", picture.AddComponent<Image>());
            Set(looks, "m_nameInitialsText", initials.AddComponent<TextMeshProUGUI>());
            // The open button targets the RectTransform of the same screen button collection that
            // the two screen buttons join.
            var open = Child(screenMenu, "OpenMenu").AddComponent<OpenScreenMainMenuButton>();
            Set(open, "m_toggleButtonHelper", open.gameObject.AddComponent<ToggleButtonHelper>());
            Set(open, "m_mainMenu", screenButtons.GetComponent<RectTransform>());

            // Passthrough manager (its layer is the rig's), colocation (settings toggle, menu pages, host and guest managers) and the compass.
            new GameObject("Passthrough").AddComponent<PassthroughManager>();
            BuildColocation(canvas);
            var compass = Child(rig, "UICompass").AddComponent<UICompass>();
            // Compass pointers are parented to the compass itself.
            compass.PointersParent = compass.transform;
            var pointer = Child(Child(rig, "Prefabs"), "PointOfInterestPointer").AddComponent<PointOfInterestPointer>();
            // Deactivating the Prefabs parent makes the pointer, and the cameras put under it
            // later, inactive in the hierarchy, so none of them runs or renders in place.
            pointer.transform.parent.gameObject.SetActive(false);
            var pointerRenderer = pointer.gameObject.AddComponent<MeshRenderer>();
            pointerRenderer.sharedMaterial = new Material(Shader.Find("Unlit/Color"));
            Set(pointer, "m_pointerMeshRenderer", pointerRenderer);
            Set(pointer, "m_pointerVisual", Child(pointer.gameObject, "Visual").transform);
            Set(pointer, "m_canvasGroup", pointer.gameObject.AddComponent<CanvasGroup>());
            Set(pointer, "m_pointerText", Child(pointer.gameObject, "Name").AddComponent<TextMeshProUGUI>());
            Set(pointer, "m_distanceText", Child(pointer.gameObject, "Distance").AddComponent<TextMeshProUGUI>());
            compass.CompassPointerPrefab = pointer;

            // The UI aura, which keeps the menus connected to it near the user.
            var aura = new GameObject("UIAura");
            var auraMenus = aura.AddComponent<UIAura>();
            // Both cameras sit under the same inactive Prefabs parent as the pointer.
            Set(auraMenus, "m_cameraPrefab", Child(pointer.transform.parent.gameObject, "UICamera").AddComponent<Camera>());
            Set(auraMenus, "m_screenshotCameraPrefab", Child(pointer.transform.parent.gameObject, "ScreenshotCamera").AddComponent<Camera>());
            Set(auraMenus, "m_uiConnectionParent", Child(aura, "Connections").transform);
            // The aura's box collider sits on its "Cube" child, and the connections parent on
            // "Connections".
            Set(auraMenus, "m_boxCollider", Child(aura, "Cube").AddComponent<BoxCollider>());
            aura.AddComponent<UIAuraCameraFollower>();
        }

        // A menu panel the menu panels service opens in front of the user: its hidden canvas with a close button.
        private static GameObject MenuPanel(GameObject canvas, string name, MenuPanelType type)
        {
            // The MenuPanel sits on the named child, and its canvas on a grandchild named after it
            // plus "Panel", for example "ProjectExplorerPanel". Callers get that grandchild's
            // object.
            var panel = Child(canvas, name).AddComponent<MenuPanel>();
            var panelCanvas = Panel(panel.gameObject, name + "Panel");
            Set(panel, "m_menuPanelType", type);
            Set(panel, "m_canvasGroup", panelCanvas);
            Set(panel, "m_closeButton", Child(panelCanvas.gameObject, "Close").AddComponent<Button>());
            Set(panel, "m_whereToOpenPanel", WhereToOpenPanel.InFrontOfUser);
            return panelCanvas.gameObject;
        }

        /// <summary>
        /// Puts a player of type T on a child named after the type and binds the shared actions.
        /// Each action name is the type name plus the field, for example
        /// "OpenXRBrarenoPlayerm_wasdReference", so two player types can share one map.
        /// </summary>
        private static T Player<T>(GameObject parent, XRRayInteractorCustom ray, Func<string, string, InputActionReference> act) where T : MonoBehaviour
        {
            var player = Child(parent, typeof(T).Name).AddComponent<T>();
            Set(player, "m_xrRayInteractorCustom", ray);
            // Middle mouse is the object-movement button, left Ctrl the player-movement button,
            // and scroll reads only the wheel's y axis.
            foreach (var (field, binding) in new[] { ("m_objectMovementButtonReference", "<Mouse>/middleButton"), ("m_playerMovementButtonReference", "<Keyboard>/leftCtrl"),
                ("m_leftMouseButtonReference", "<Mouse>/leftButton"), ("m_rightMouseButtonReference", "<Mouse>/rightButton"), ("m_scrollWheelReference", "<Mouse>/scroll/y"),
                ("m_upDownMoveReference", null), ("m_wasdReference", null), ("m_mousePositionReference", "<Mouse>/position"), ("m_zoomButtonReference", "<Keyboard>/f") })
                Set(player, field, act(typeof(T).Name + field, binding));
            // The delta action's name "delta" has no type prefix. A second OpenXRPlayer built into
            // the same map would make AddAction throw.
            if (typeof(T) == typeof(OpenXRPlayer)) Set(player, "m_mouseDeltaPositionReference", act("delta", "<Mouse>/delta"));
            return player;
        }

        // A hand menu button: its HandMenuButton and the component that drives it, with a clickable toggle.
        private static T HandButton<T>(HandMenuButtonCollection collection, string name) where T : MonoBehaviour
        {
            // The entry comes from HandMenuEntry, and the driver T is added beside its
            // HandMenuButton and linked to it.
            var button = HandMenuEntry(collection, name);
            var go = button.gameObject;
            var driver = go.AddComponent<T>();
            Set(driver, "m_mainMenuButton", button);
            // Every driver gets a "Toggle" child with a ToggleButtonHelper, but only a
            // ShowOnProjectModelButton has the helper written into its field. Other callers fetch
            // it from the children.
            if (driver is ShowOnProjectModelButton) Set(driver, "m_toggleButtonHelper", Child(go, "Toggle").AddComponent<ToggleButtonHelper>());
            else Child(go, "Toggle").AddComponent<ToggleButtonHelper>();
            return driver;
        }

        // A hand menu entry: its background, its divider and the content it hides while off.
        private static HandMenuButton HandMenuEntry(HandMenuButtonCollection collection, string name)
        {
            var go = Child(collection.gameObject, name);
            var button = go.AddComponent<HandMenuButton>();
            Set(button, "m_handMenuButtonCollection", collection);
            Set(button, "m_gameObjectToDisable", Child(go, "Content"));
            Set(button, "m_divider", Child(go, "Divider"));
            // The background image and canvas group sit on the entry's own object, while the
            // hidden content and the divider are its children.
            Set(button, "m_backGroundImage", go.AddComponent<Image>());
            Set(button, "m_canvasGroup", go.AddComponent<CanvasGroup>());
            return button;
        }

        private static void BuildColocation(GameObject canvas)
        {
            // The host and discovery managers share one AlignmentManager on a new root named
            // "Colocation". Only the host gets the placement visual.
            var managers = new GameObject("Colocation");
            var alignment = managers.AddComponent<AlignmentManager>();
            var visual = Child(managers, "PlacementVisual").AddComponent<ColocationPlacementVisual>();
            var host = managers.AddComponent<ColocationHostManager>();
            Set(host, "m_alignmentManager", alignment);
            Set(host, "m_placementVisual", visual);
            var discovery = managers.AddComponent<ColocationDiscoveryManager>();
            Set(discovery, "m_alignmentManager", alignment);

            // The colocation toggle sits on a canvas child with its toggle helper, Host button and
            // Join button on its own children.
            var settings = Child(canvas, "ColocationSetting").AddComponent<ColocationToggle>();
            Set(settings, "m_toggleButtonHelper", Child(settings.gameObject, "Toggle").AddComponent<ToggleButtonHelper>());
            Set(settings, "m_hostButton", Child(settings.gameObject, "Host").AddComponent<Button>());
            Set(settings, "m_joinButton", Child(settings.gameObject, "Join").AddComponent<Button>());

            var menuGo = Child(canvas, "ColocationMenu");
            var stack = Child(menuGo, "Stack");
            var menuController = MenuStack(stack);
            // Each page is a panel under the shared Stack object, returned as its RectTransform.
            RectTransform Page(string name) { var page = Panel(stack, name).GetComponent<RectTransform>(); return page; }
            var start = Page("ColocationStartPage");
            var found = Page("ColocationSessionFoundPage");
            var notFound = Page("ColocationSessionNotFoundPage");
            var hostPage = Page("ColocationHostSessionPage");
            var createAnchor = Page("ColocationCreateAnchorPage");
            var failed = Page("ColocationSessionFailedPage");
            // The menu opens on the start page and uses the same menu controller as the pages.
            var menu = menuGo.AddComponent<ColocationMenu>();
            Set(menu, "m_menuController", menuController);
            Set(menu, "m_startMenu", start);
            Set(menu, "m_canvasGroup", menuGo.AddComponent<CanvasGroup>());
            Set(menu, "m_closeButton", Child(menuGo, "Close").AddComponent<Button>());
            // The start page links to the found, not-found and host pages, uses the discovery
            // manager, and gets a SkipAndHost button on its own child.
            var startPage = start.gameObject.AddComponent<ColocationStartPage>();
            foreach (var (field, value) in new (string, object)[] { ("m_menuController", menuController), ("m_sessionFoundPage", found), ("m_sessionNotFoundPage", notFound),
                ("m_hostPage", hostPage), ("m_colocationDiscoveryManager", discovery), ("m_skipAndHostButton", Child(start.gameObject, "SkipAndHost").AddComponent<Button>()) })
                Set(startPage, field, value);
            // The host page uses the host manager and links to the create-anchor page and the
            // failed page.
            var hostSession = hostPage.gameObject.AddComponent<ColocationHostSessionPage>();
            foreach (var (field, value) in new (string, object)[] { ("m_menuController", menuController), ("m_colocationHostManager", host), ("m_createAnchorMenu", createAnchor), ("m_sessionFailedMenu", failed) })
                Set(hostSession, field, value);
        }

        // The model's grab handle on the project's root: its manipulation mediator with the rotation lock transformer, and
        // the handler that joins them to the geomodel settings' lock and free-rotate toggles.
        private static void ModelGrab(GameObject projectRoot)
        {
            // The mediator's only transformer is the rotation lock. The lock handler is given that
            // same instance, so its toggles act on the transformer the mediator holds.
            var rotationLock = projectRoot.AddComponent<GrabRotationLockTransformer>();
            var mediator = projectRoot.AddComponent<ManipulationMediator>();
            Set(mediator, "m_transformers", new List<CustomTransformer> { rotationLock });
            var lockHandler = projectRoot.AddComponent<LockGeoModelHandler>();
            Set(lockHandler, "m_manipulationMediator", mediator);
            Set(lockHandler, "m_grabRotationLockTransformer", rotationLock);
        }

        // The room's placement: the shared space the placement service anchors, and the handler that places it.
        private static void BuildRoomPlacement()
        {
            // Space3D and SharedViewer are separate roots. Only Space3D is handed to the placement
            // handler here.
            var space3D = new GameObject("Space3D");
            var viewer = new GameObject("SharedViewer");
            Child(viewer, "SharedProject");
            var handler = new GameObject("HoloPlacement").AddComponent<HoloPlacementHandler>();
            handler.space3D = space3D;
            handler.wallVisualization = Child(handler.gameObject, "WallVisualization").AddComponent<WallVisualization>();
            handler.wallVisualization.canvas = handler.wallVisualization.gameObject.AddComponent<CanvasGroup>();
            handler.wallVisualization.maskRect = handler.wallVisualization.GetComponent<RectTransform>();
            // The wall and floor tap-to-place components sit on the handler's own object, beside
            // it.
            handler.holoTapToPlaceWall = handler.gameObject.AddComponent<HoloTapToPlaceWall>();
            handler.holoTapToPlaceFloor = handler.gameObject.AddComponent<HoloTapToPlaceFloor>();
            handler.guidanceText = Child(handler.gameObject, "GuidanceText");
            handler.HandControl = Child(handler.gameObject, "HandControl");
            // The hand control object starts inactive.
            handler.HandControl.SetActive(false);
            // The reposition child carries both a Button and a RepositionRoomButton.
            Child(handler.gameObject, "RepositionRoom").AddComponent<Button>().gameObject.AddComponent<RepositionRoomButton>();
        }
    }
}
