// The scenes of the AR (phone/tablet) front end, chosen with --front ar: the intro, the base scene with the installers
// and ARGeologyInitialize, the menu (ARGeology-2-Startup), the project viewer and the sketch scene, as their builders
// make them. Each menu screen is a hidden object of ARGeologyMenuNavigation's state list; multilayout fields hold
// their portrait element only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Talneto.LanraTixPlatform.Installers;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Microphone;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTixPlatform.Platform.Unity.Settings;
using Talneto.LanraTixPlatform.Systems.MenuPanels.SettingsPanel.Scripts;
using Talneto.LanraTixPlatform.Systems.Pointers.PointerVisual;
using Talneto.LanraTixHead.Systems.UIAura.Scripts;
using Talneto.LanraTix.Apps.GeologyApp.AR.Scripts;
using Talneto.LanraTix.Apps.GeologyApp.AR.UI;
using Talneto.LanraTix.Geology.Unity.Application;
using Talneto.LanraTix.Geology.Unity.Configurations;
using Talneto.LanraTix.HEAD.Systems.FirstTimeUser;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.Configurations;
using Talneto.LanraTix.Platform.Unity.Layouts;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTixPlatform.Platform.Core.Cloud.Infrastructure;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Zenject;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Accounts;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTix.Geology.AR.Sketch;
using Talneto.LanraTix.Geology.AR.Controls;
using Talneto.LanraTix.Geology.AR.Controls.UI;
using Talneto.LanraTix.Geology.Unity.Viewer.Controls;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels.ConfigHelpers;
using Talneto.LanraTix.Platform.AR.UIControl;
using Talneto.LanraTix.Platform.AR.UIControl.CloudItemPanel;
using Talneto.LanraTix.Platform.Unity.UIControl.CloudItems;
using Talneto.LanraTix.Platform.AR.PlacementIndicator;
using Unity.XR.CoreUtils;
using UnityEngine.XR.ARFoundation;
using Assets.Talneto.LanraTixHead.Systems.SignIn.Scripts;
using Talneto.LanraTix.Platform.MRTK.UIControl.SignIn;
using Talneto.LanraTixAR.Systems.WebView;
using Talneto.LanraTixPlatform.Systems.MenuPanels.General;
using Vuplex.WebView;

namespace Player
{
    public static partial class Scenes
    {
        public const string ARIntro = "ARGeology-0-IntroVideo", ARBase = "ARGeology-1-Base", ARStartup = "ARGeology-2-Startup",
            ARViewer = "ARGeology-6-ProjectViewer", ARSketch = "ARGeology-7-Sketch";
        private const string ARBaseContract = "ARBase";

        public static void StartAR(List<LanraTixServer> servers)
        {
            SceneManager.RegisterSceneBuilder(ARIntro, BuildARIntro);
            SceneManager.RegisterSceneBuilder(ARBase, () => BuildARBase(servers));
            SceneManager.RegisterSceneBuilder(ARStartup, BuildARStartup);
            SceneManager.RegisterSceneBuilder(ARViewer, BuildARViewer);
            SceneManager.RegisterSceneBuilder(ARSketch, BuildARSketch);
            SceneManager.LoadScene(ARIntro);
        }

        private static void BuildARIntro()
        {
            var canvas = new GameObject("IntroCanvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<ScreenLog>();
            var intro = canvas.AddComponent<IntroSceneManager>();
            intro.videoTime = 1;
            intro.AnimSizeX = intro.AnimSizeY = 256;
            intro.videoPlayer = canvas.AddComponent<VideoPlayer>();
            intro.videoImage = Child(canvas, "Video").AddComponent<RawImage>();
            intro.fadeIn = Child(canvas, "Logo").AddComponent<CanvasGroup>();
            intro.fadeOut = Child(canvas, "VideoGroup").AddComponent<CanvasGroup>();
            intro.lanraTixIcon = Child(canvas, "Icon").GetComponent<RectTransform>();
            intro.DontRemoveInstantly = new GameObject("IntroOverlay", typeof(RectTransform)).AddComponent<Canvas>();
        }

        private static void BuildARBase(List<LanraTixServer> servers)
        {
            var contextGo = new GameObject("SceneContext");
            var context = contextGo.AddComponent<SceneContext>();
            context.ContractNames = new[] { ARBaseContract };
            // The AR lists: cloud projects under Projects; local and cloud demos under Demos.
            var projectLists = Asset<ProjectListSettings>();
            Set(projectLists, "cloudProjectLocation", ProjectListCategory.Projects);
            var (baseInstaller, configurations) = AddBaseInstaller(contextGo, servers, Asset<GeologyPrefabsConfiguration>(), projectLists);
            GeologyParts(baseInstaller);
            // The login messages (one per result) and the licence configurations, as the headset's sign-in scene sets them.
            var assets = baseInstaller.Scriptables.scriptableObjects;
            Set(assets.OfType<LoginSettings>().First(), "m_connectionCases", Enum.GetValues<ConnectResult>().Select(r => new ServerConnectionCase<ConnectResult> { Result = r, Message = r.ToString() }).ToList());
            Set(assets.OfType<LoginSettings>().First(), "m_signInResultCases", Enum.GetValues<SignInResult>().Select(r => new ServerConnectionCase<SignInResult> { Result = r, Message = r.ToString() }).ToList());
            Set(assets.OfType<LicenseSettings>().First(), "LicenseConfigurations", Enum.GetValues<LicenseType>().Select(t => new LicenseSettings.LicenseConfiguration { LicenseType = t }).ToList());
            var geologyInstaller = contextGo.AddComponent<GeologyInstaller>();
            Set(geologyInstaller, "geologyLoadConfiguration", configurations.AddComponent<GeologyLoadConfiguration>());
            var factoryInstaller = contextGo.AddComponent<FactoryInstaller>();
            Set(factoryInstaller, "m_gameObjectFactoryAssets", Asset<GameObjectFactoryAssets>());
            context.Installers = new MonoInstaller[] { baseInstaller, contextGo.AddComponent<ARInstaller>(), factoryInstaller, geologyInstaller };
            new GameObject("ARGeologyInitialize").AddComponent<ARGeologyInitialize>();
            ARRoomAssets();
            PlayerPrefabs();
            // The base scene's avatar generator (its context injects it; the start and the player service find it), whose
            // prefab is also the avatar settings' one.
            var generator = Resources.Load<Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Generating.AvatarGeneratorService>(@"Prefabs\AvatarGenerator");
            UnityEngine.Object.Instantiate(generator).name = "AvatarGenerator";
            Set(assets.OfType<AvatarSettings>().First(), "m_avatarGeneratorPrefab", generator);
            WindowPrefabs(baseInstaller, false);
        }

        private static void BuildARStartup()
        {
            var contextGo = new GameObject("SceneContext");
            var context = contextGo.AddComponent<SceneContext>();
            context.ParentContractNames = new[] { ARBaseContract };
            context.Installers = new MonoInstaller[] { contextGo.AddComponent<StartupInstaller>() };

            var canvas = new GameObject("MenuCanvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var screens = new Dictionary<MenuNavigationStateEnum, GameObject>();
            GameObject Screen(MenuNavigationStateEnum state)
            {
                var go = Panel(canvas, state.ToString()).gameObject;
                Set(go.AddComponent<UIGenericTransitionAnimationHandler>(), "PanelCanvas", go);
                return screens[state] = go;
            }

            var terms = canvas.AddComponent<TermsPanelController>();
            terms.PanelCanvas = Screen(MenuNavigationStateEnum.TermsOfService).GetComponent<CanvasGroup>();
            terms.ConfirmationWindow = Child(terms.PanelCanvas.gameObject, "Confirmation");
            terms.TermsTextWindow = Child(terms.PanelCanvas.gameObject, "TermsText");
            terms.ContinueButton = Child(terms.ConfirmationWindow, "Continue").AddComponent<Button>();
            terms.TermsButton = Child(terms.ConfirmationWindow, "Terms").AddComponent<Button>();
            terms.TermsBackButton = Child(terms.TermsTextWindow, "Back").AddComponent<Button>();
            var welcome = canvas.AddComponent<WelcomePanelController>();
            welcome.PanelCanvas = Screen(MenuNavigationStateEnum.Welcome).GetComponent<CanvasGroup>();
            welcome.TakeTourButton = Child(welcome.PanelCanvas.gameObject, "TakeTour").AddComponent<Button>();
            welcome.SkipButton = Child(welcome.PanelCanvas.gameObject, "Skip").AddComponent<Button>();

            var signIn = Screen(MenuNavigationStateEnum.SignIn);
            var signInScreen = Layouts<UISignIn>(signIn);
            var servers = Child(signIn, "ServerSelection");
            var dropdown = servers.AddComponent<Talneto.LanraTixPlatform.Platform.Unity.SignIn.ServerSelectionDropdown>();
            Set(dropdown, "m_dropdown", servers.AddComponent<TMPro.TMP_Dropdown>());
            Set(dropdown, "m_content", servers.transform);
            Set(dropdown, "m_loadingIcon", Child(servers, "Loading"));
            Set(signInScreen, "m_serverSelection", dropdown);
            Set(signInScreen, "m_webViewSignIn", signIn.AddComponent<WebViewSignInAR>());
            var page = Child(signIn, "DeviceCodePage").AddComponent<MovingPage>();
            Set(page, "m_rectTransform", page.GetComponent<RectTransform>());
            var deviceCode = signIn.AddComponent<DeviceCodeFlowScreenControllerAR>();
            Set(deviceCode, "m_page", page);
            Set(deviceCode, "m_codeText", Child(page.gameObject, "Code").AddComponent<TMPro.TextMeshProUGUI>());
            Set(deviceCode, "m_loadingIndicator", Child(page.gameObject, "Loading"));
            Set(signInScreen, "m_deviceCodeFlow", deviceCode);
            var typeSelection = Layouts<UIProjectTypeSelection>(Screen(MenuNavigationStateEnum.ProjectTypeSelection));
            typeSelection.animHandler = Child(typeSelection.gameObject, "Animation").AddComponent<UIMenuScreenAnimationHandler>();
            // The chosen button's CanvasGroup follows the retarget source's alpha.
            foreach (var button in new[] { typeSelection.btnProjects, typeSelection.btnResumeSession, typeSelection.btnDemos, typeSelection.btnSketch })
                button.PortraitObject.gameObject.AddComponent<CanvasGroup>();
            var list = Layouts<UIProjectListView>(Screen(MenuNavigationStateEnum.ProjectList));
            list.ListItemPrefab = ListItem(list.gameObject);
            // The list content sits three levels below its layout container (container, scroll view, viewport).
            var viewport = Child(Child(Child(list.gameObject, "Layout"), "Scroll"), "Viewport");
            list.ListContentParent.GetActive().SetParent(viewport.transform, false);
            list.noProjectsMessage = Child(list.gameObject, "NoProjects");
            list.noProjectsMessage.AddComponent<CanvasGroup>();
            list.noInternetMessage = Child(list.gameObject, "NoInternet");
            list.noInternetMessage.AddComponent<CanvasGroup>();
            list.ActiveProjectItems = new List<UIProjectListElement>();
            Layouts<UIProjectDetails>(Screen(MenuNavigationStateEnum.ProjectDetails));
            var register = Layouts<UIRegisterServer>(Screen(MenuNavigationStateEnum.AddServer));
            Set(register, "m_allowAllCertsButton", Child(register.gameObject, "AllowAllCerts").AddComponent<ToggleButtonHelper>());

            var profile = Layouts<UIProfilePanel>(Panel(canvas, "ProfilePanel").gameObject);
            profile.director = profile.gameObject.AddComponent<UnityEngine.Playables.PlayableDirector>();
            var details = Layouts<UIAppDetailsPanel>(Panel(canvas, "AppDetailsPanel").gameObject);
            details.m_animHandler = details.gameObject.AddComponent<UIMenuScreenAnimationHandler>();
            WebViewPanel(canvas);
            var navigation = canvas.AddComponent<ARGeologyMenuNavigation>();
            navigation.UIProfilePanel = profile;
            navigation.UIAppDetailsPanel = details;
            navigation.MenuStateUIObjects = screens.Select(s => new ARGeologyMenuNavigation.MenuStateUIObjectPair { NavState = s.Key, UIObject = s.Value }).ToList();
            canvas.AddComponent<ZenjectBinding>().Components = new Component[] { navigation };
            canvas.GetComponent<ZenjectBinding>().BindType = ZenjectBinding.BindTypes.AllInterfacesAndSelf;
            canvas.AddComponent<ARUIMenuController>().ProfilePanel = profile;
        }

        // The project viewer: the project's container, the AR session (camera, plane detection, ray casts, the placement
        // handler with its canvas, indicators, wall and lock-Y button) and Space3D, hidden until placed.
        private static void BuildARViewer()
        {
            var contextGo = new GameObject("SceneContext");
            var context = contextGo.AddComponent<SceneContext>();
            context.ParentContractNames = new[] { ARBaseContract };
            context.Installers = new MonoInstaller[] { contextGo.AddComponent<ProjectInstaller>() };
            ProjectRoot();

            var session = new GameObject("ARSession");
            var origin = session.AddComponent<XROrigin>();
            origin.Camera = new GameObject("ARCamera") { tag = "MainCamera" }.AddComponent<Camera>();
            origin.Camera.transform.SetParent(session.transform, false);
            // The camera's screen ray, turned through the touch (the mouse on a desktop); its pointer handler makes a tap a
            // click on what the ray hits.
            DesktopDevices();
            var touch = ScriptableObject.CreateInstance<UnityEngine.InputSystem.InputActionAsset>().AddActionMap("Touch");
            var ray = Child(origin.Camera.gameObject, "ScreenSpaceRay").AddComponent<Talneto.LanraTixHead.Systems.ControllerInput.GrabInteractable.XRRayInteractorCustom>();
            Set(ray, "m_lanraTixHandedness", Talneto.LanraTix.Platform.Unity.Services.LanraTixHandedness.Middle);
            var aim = ray.gameObject.AddComponent<UnityEngine.XR.Interaction.Toolkit.XRScreenSpaceController>();
            (aim.controllerCamera, aim.dragCurrentPositionAction) = (origin.Camera, new UnityEngine.InputSystem.InputActionProperty(touch.AddAction("Position", binding: "<Mouse>/position")));
            Set(ray.gameObject.AddComponent<Talneto.LanraTixPlatform.Systems.ObjectManipulation.PointerHandler>(), "m_inputActionReference",
                UnityEngine.InputSystem.InputActionReference.Create(touch.AddAction("Tap", binding: "<Mouse>/leftButton")));
            touch.Enable();
            session.AddComponent<ARRaycastManager>();
            session.AddComponent<ARPlaneManager>();
            var placement = session.AddComponent<ARPlacementHandler>();
            placement.sessionOrigin = origin;
            placement.space3D = new GameObject("Space3D");
            placement.space3D.SetActive(false);
            AddRoomFiller(placement.space3D);
            new GameObject("PhotonObjectUpdater").AddComponent<Talneto.LanraTix.Platform.Unity.Networking.PhotonObjectUpdater>();

            var canvas = new GameObject("PlacementCanvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            placement.placementCanvas = Child(canvas, "Placement").AddComponent<ARPlacementCanvas>();
            placement.placementCanvas.backgroundText = Child(placement.placementCanvas.gameObject, "Background").AddComponent<Image>();
            placement.placementCanvas.userGuidanceText = Child(placement.placementCanvas.gameObject, "Guidance").AddComponent<TMPro.TextMeshProUGUI>();
            placement.placementCanvas.placementButton = Child(placement.placementCanvas.gameObject, "Place").AddComponent<Button>();
            Label(placement.placementCanvas.placementButton);
            Child(placement.placementCanvas.gameObject, "TapArea").AddComponent<ARPlacementTrigger>();
            placement.lockYButton = Child(canvas, "LockY").AddComponent<LockYButton>();
            placement.lockYButton.lockButton = Child(placement.lockYButton.gameObject, "Lock").AddComponent<Button>();
            placement.lockYButton.unlockButton = Child(placement.lockYButton.gameObject, "Unlock").AddComponent<Button>();
            placement.lockYButton.circleOutline = Child(placement.lockYButton.gameObject, "Outline").AddComponent<Image>();
            placement.wallVisualization = Child(canvas, "Wall").AddComponent<WallVisualization>();
            placement.wallVisualization.canvas = placement.wallVisualization.gameObject.AddComponent<CanvasGroup>();
            placement.wallVisualization.maskRect = Child(placement.wallVisualization.gameObject, "Mask").GetComponent<RectTransform>();
            var indicators = placement.indicatorHandler = new GameObject("PlacementIndicators").AddComponent<ARPlacementIndicatorHandler>();
            ARPlacementIndicator Indicator(string name)
            {
                var indicator = Child(indicators.gameObject, name).AddComponent<ARPlacementIndicator>();
                indicator.canvas = Child(indicator.gameObject, "Canvas").AddComponent<CanvasGroup>();
                indicator.icon = Child(indicator.canvas.gameObject, "Icon").transform;
                return indicator;
            }
            indicators.horizontalIndicator = Indicator("Horizontal");
            indicators.verticalIndicator = Indicator("Vertical");
            indicators.horizontalFloorSelectIndicator = Indicator("HorizontalFloorSelect");
            indicators.verticalFloorSelectIndicator = Indicator("VerticalFloorSelect");
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            placement.infinitePlanePrefab = Child(prefabs, "InfinitePlane");

            // The control bar: one button a panel (same index), the panels hidden under it.
            var bar = Parts(Child(canvas, "ControlBar").AddComponent<ARControlPanel>());
            Set(bar, "m_viewControls", Child(bar.gameObject, "ViewControls").AddComponent<ViewControls>());
            bar.ProjectName.AddComponent<TMPro.TextMeshProUGUI>();
            // The colour picker the inspector's colour row opens, hidden until then.
            bar.ColorPickerPanel.AddComponent<HSVPicker.ColorPicker>().gameObject.SetActive(false);
            bar.OnlineStatusDotLandscape = Parts(Child(bar.gameObject, "OnlineLandscape").AddComponent<UIOnlineStatusDot>());
            bar.OnlineStatusDotPortrait = Parts(Child(bar.gameObject, "OnlinePortrait").AddComponent<UIOnlineStatusDot>());
            var explorer = Parts(Child(bar.gameObject, "Explorer").AddComponent<ARExplorerPanel>());
            var back = explorer.BackButton.AddComponent<Button>();
            Label(back);
            back.onClick.AddListener(explorer.OnBackButton);
            bar.Panels = new List<ARPanelBase> { Parts(Child(bar.gameObject, "Tools").AddComponent<ARToolsPanel>()), Parts(Child(bar.gameObject, "ViewControlsPanel").AddComponent<ARViewControlsPanel>()),
                explorer, Parts(Child(bar.gameObject, "Inspector").AddComponent<ARInspectorManager>()), Parts(CloudItemTabs(Child(bar.gameObject, "CloudItems").AddComponent<ARCloudItemsPanel>())),
                Parts(Child(bar.gameObject, "Collaboration").AddComponent<ARCollaborationPanel>()), Parts(Child(bar.gameObject, "Profile").AddComponent<ARProfilePanel>()) };
            bar.PanelButtons = bar.Panels.Select(panel => Child(bar.gameObject, panel.name + "Button").AddComponent<Button>()).ToList();
            CollaborationToggles(bar.GetComponentInChildren<ARCollaborationPanel>(true));
            ARViewerRoom(bar);
            ARViewerTools();
            ARInspectorRows();
        }

        // The inspector's rows as the build's Resources hold them, one per asset its row factories load: a blank row with
        // the part its factory reads, that part's controls filled (the range row also has its range input).
        private static void ARInspectorRows()
        {
            GameObject Row(string asset, Type part)
            {
                var row = new GameObject("ARInspector" + asset + "Asset", typeof(RectTransform));
                Parts(row.AddComponent(part));
                Resources.Register(@"Prefabs\UIControls\" + row.name, row);
                return row;
            }
            foreach (var (asset, part) in new[] { ("Toggle", typeof(ARModelConnectionBool)), ("Label", typeof(ARInspectorLabelItemConfigHelper)),
                ("String", typeof(ARInspectorStringItemConfigHelper)), ("Dropdown", typeof(ARInspectorDropdownItemConfigHelper)),
                ("DropdownWithImage", typeof(ARInspectorDropdownItemConfigHelper)), ("IntLabel", typeof(ARInspectorIntLabelConfigHelper)),
                ("FloatLabel", typeof(ARInspectorFloatLabelConfigHelper)), ("Slider", typeof(ARInspectorSliderConfigHelper)),
                ("VisibleSlider", typeof(ARInspectorVisibleSliderConfigHelper)), ("DiscreteVisibleSlider", typeof(ARInspectorDiscreteVisibleSliderConfigHelper)),
                ("Color", typeof(Talneto.LanraTix.Platform.AR.UiControls.ARInspectorColorItemConfigHelper)) })
                Row(asset, part);
            PropertyRange(Row("PropertyRange", typeof(Talneto.LanraTix.Platform.MRTK.UIControl.ProjectPanels.Helpers.MRTKModelConnectionVector2ColorSet)));
        }

        // The collaboration panel's toggles, each joined to the panel's method that flips its setting.
        private static void CollaborationToggles(ARCollaborationPanel panel)
        {
            foreach (var (toggle, flip) in new (GameObject, UnityAction)[] { (panel.VoiceToggle, panel.ToggleMicrophone), (panel.LaserToggle, panel.ToggleLaser),
                (panel.BodyToggle, panel.ToggleBody), (panel.HeadToggle, panel.ToggleFaces), (panel.NamesToggle, panel.ToggleNames) })
                toggle.GetComponent<Toggle>().onValueChanged.AddListener(_ => flip());
        }

        // The room's shared assets as the build's Resources hold them: the object a networked spawn links to its id
        // (PhotonSyncService) and the layout configuration's layout of two slots.
        private static void ARRoomAssets()
        {
            var holder = new GameObject("RoomPrefabs");
            holder.SetActive(false);
            var syncObject = Child(holder, "SyncObject");
            syncObject.AddComponent<Photon.Pun.PhotonView>();
            syncObject.AddComponent<PhotonSyncTransformDataInitializer>();
            Resources.Register("Photon/Prefabs/SyncObject", syncObject);
            var layout = Child(holder, "TwoSideBySide").AddComponent<LayoutHelper>();
            foreach (var x in new[] { -0.6f, 0.6f })
                layout.Outlines.Add(Child(layout.gameObject, "Slot").AddComponent<LayoutSlot>());
            Resources.Load<GameObject>("Prefabs/Config/LanraTixLayoutConfiguration").GetComponent<LanraTixLayoutConfiguration>().ConfigurationOptions.Add(layout.gameObject);
        }

        // The viewer's room beside its Photon room: the view controls' rotation sync, the network manager they ask for
        // ownership and the shared space the placement service anchors.
        private static void ARViewerRoom(ARControlPanel bar)
        {
            var controls = bar.GetComponentInChildren<ViewControls>(true);
            Set(controls, "m_SyncProjectCollectionRotation", controls.GetComponent<SyncProjectCollectionRotation>());
            new GameObject("GenericNetworkManager").AddComponent<GenericNetworkManager>();
            Child(new GameObject("SharedViewer"), "SharedProject");
        }

        // The cloud items panel's tab helper (a tab holds a button grid; a tab and its tab button are made per content type)
        // and its item button prefab (the AR button helper, with an icon named after each content type), kept inactive.
        private static ARCloudItemsPanel CloudItemTabs(ARCloudItemsPanel panel)
        {
            var prefabs = Child(panel.gameObject, "Prefabs");
            prefabs.SetActive(false);
            var tabs = panel.TabHelper = Child(panel.gameObject, "Tabs").AddComponent<ARTabHelperDynamic>();
            (tabs.TabButtons, tabs.CorrespondingTabs) = (new List<Button>(), new List<GameObject>());
            tabs.TabPrefab = Child(prefabs, "Tab");
            Child(tabs.TabPrefab, "Grid").AddComponent<GridLayoutGroup>();
            tabs.ButtonPrefab = Child(prefabs, "TabButton");
            Label(tabs.ButtonPrefab.AddComponent<Button>());
            (tabs.TabsParent, tabs.ButtonsParent) = (Child(tabs.gameObject, "TabsParent").transform, Child(tabs.gameObject, "TabButtons").transform);
            panel.CloudItemButtonPrefab = Child(prefabs, "CloudItemButton");
            panel.CloudItemButtonPrefab.AddComponent<Button>();
            var icon = new Texture2D(1, 1);
            Parts(panel.CloudItemButtonPrefab.AddComponent<CloudItemARButtonHelper>()).ButtonIcons = CloudItemType.EnumNames.Values
                .Select(name => { var sprite = Sprite.Create(icon, new Rect(0, 0, 1, 1), Vector2.zero); sprite.name = name; return sprite; }).ToList();
            return panel;
        }

        // The sketch scene: the orthographic sketch camera, the SketchManager with its line prefabs and background, the
        // sketch panel's buttons and the "view in AR" button.
        private static void BuildARSketch()
        {
            var contextGo = new GameObject("SceneContext");
            var context = contextGo.AddComponent<SceneContext>();
            context.ParentContractNames = new[] { ARBaseContract };
            context.Installers = new MonoInstaller[] { contextGo.AddComponent<SketchInstaller>() };
            var camera = new GameObject("SketchCamera") { tag = "MainCamera" }.AddComponent<Camera>();
            camera.orthographic = true;
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();

            var manager = new GameObject("SketchManager").AddComponent<SketchManager>();
            var prefabs = Child(manager.gameObject, "Prefabs");
            prefabs.SetActive(false);
            manager.LineItemPrefab = Child(prefabs, "LineItem");
            Child(manager.LineItemPrefab, "Lines");
            Child(manager.LineItemPrefab, "Text").AddComponent<LineItemSetName>().Name = Child(manager.LineItemPrefab.transform.Find("Text").gameObject, "Name").AddComponent<TMPro.TextMeshPro>();
            manager.LinePrefab = Child(prefabs, "Line");
            manager.LinePrefab.AddComponent<LineRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
            manager.LinePrefab.AddComponent<EdgeCollider2D>();
            manager.BackgroundImage = Child(manager.gameObject, "Background");
            manager.BackgroundImage.AddComponent<SpriteRenderer>();
            manager.BackgroundImage.AddComponent<BackgroundRenderHelper>();

            var canvas = new GameObject("SketchCanvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var panel = Parts(Child(canvas, "SketchPanel").AddComponent<ARSketchPanel>());
            // Each mode object's button sets its mode; the others, and the save, load, undo and reset buttons, call their handler.
            foreach (var (button, click) in new (GameObject, UnityAction)[] { (panel.NoneButton, () => panel.SetSketchMode("None")),
                (panel.HorizonButton, () => panel.SetSketchMode("Horizon")), (panel.FaultButton, () => panel.SetSketchMode("Fault")),
                (panel.WellButton, () => panel.SetSketchMode("Well")), (panel.TextButton, panel.OnText), (panel.SnapButton, panel.OnSnap),
                (panel.ResetCameraButton, panel.OnResetCamera), (Child(panel.gameObject, "Save"), panel.OnSave), (Child(panel.gameObject, "Load"), panel.OnLoad),
                (Child(panel.gameObject, "Undo"), panel.OnUndo), (Child(panel.gameObject, "Reset"), panel.OnReset) })
            {
                var control = button.AddComponent<Button>();
                Label(control);
                control.onClick.AddListener(click);
            }
            Parts(Child(canvas, "ViewInAR").AddComponent<UIARSketch>());
        }

        // A component's serialized references as the scene holds them: each empty one gets a child of its name with that
        // engine component (a GameObject named *Toggle or *Text carries a Toggle or a Text; controls carry an image and a label); lists
        // and arrays are empty.
        private static T Parts<T>(T component) where T : Component
        {
            for (var t = component.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(component) != null) continue;
                    var type = f.FieldType;
                    if (type.IsArray) f.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(component, Activator.CreateInstance(type));
                    else if (type == typeof(GameObject))
                    {
                        var child = Child(component.gameObject, f.Name);
                        if (f.Name.EndsWith("Toggle")) Label(child.AddComponent<Toggle>());
                        else if (f.Name.EndsWith("Text")) child.AddComponent<Text>();
                        f.SetValue(component, child);
                    }
                    else if (typeof(Component).IsAssignableFrom(type) && ((type.Namespace ?? "").StartsWith("UnityEngine") || type.Namespace == "TMPro"))
                    {
                        var child = Child(component.gameObject, f.Name);
                        var part = typeof(Transform).IsAssignableFrom(type) ? child.transform : child.AddComponent(type == typeof(TMPro.TMP_Text) ? typeof(TMPro.TextMeshProUGUI) : type);
                        if (part is UnityEngine.UI.Selectable selectable) Label(selectable);
                        f.SetValue(component, part);
                    }
                }
            return component;
        }

        private static void Label(Component control)
        {
            control.gameObject.AddComponent<Image>();
            Child(control.gameObject, "Text").AddComponent<Text>();
            Child(control.gameObject, "Label").AddComponent<TMPro.TextMeshProUGUI>();
        }

        // The list's item prefab, kept under an inactive holder as assets are: the element with its texts and open button.
        private static GameObject ListItem(GameObject parent)
        {
            var holder = Child(parent, "Prefabs");
            holder.SetActive(false);
            var item = Child(holder, "ProjectListItem");
            item.AddComponent<CanvasGroup>();
            var element = item.AddComponent<UIProjectListElement>();
            element.txtProjectTitle = Child(item, "Title").AddComponent<TMPro.TextMeshProUGUI>();
            element.txtProjectLastOpenTime = Child(item, "LastOpened").AddComponent<TMPro.TextMeshProUGUI>();
            element.btnOpenProject = Child(item, "Open").AddComponent<Button>();
            element.btnOpenProject.image = element.btnOpenProject.gameObject.AddComponent<Image>();
            return item;
        }

        // A multilayout screen controller on a hidden screen: its LayoutSignal as serialized, then the controller, whose
        // multilayout fields each get one portrait element (a child named after the field; buttons carry a label).
        private static T Layouts<T>(GameObject screen) where T : MultilayoutController
        {
            var signal = screen.AddComponent<LayoutSignal>();
            signal.OnLayout = new UnityEvent<LayoutSignal.Layout>();
            signal.layoutEventProviders = Array.Empty<RectTransformChangeSignal>();
            var controller = screen.AddComponent<T>();
            for (var t = typeof(T); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var element = ElementType(f.FieldType);
                    if (element == null) continue;
                    var child = Child(screen, f.Name);
                    var component = element == typeof(Transform) || element == typeof(RectTransform) ? child.transform : child.AddComponent(element);
                    if (component is UnityEngine.UI.Selectable) Child(child, "Label").AddComponent<TMPro.TextMeshProUGUI>();
                    var layouts = Activator.CreateInstance(f.FieldType);
                    f.FieldType.GetField("PortraitObject").SetValue(layouts, component);
                    f.SetValue(controller, layouts);
                }
            return controller;
        }

        private static Type ElementType(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(MultilayoutUIObject<>)) return t.GetGenericArguments()[0];
            return null;
        }
    }
}
