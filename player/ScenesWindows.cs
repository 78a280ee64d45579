// The window parts of the scenes: the room's content filler on Space3D, the window and content container prefabs the
// asset references name, the windows' context menus, the networked window Photon instantiates (Resources
// "Photon/Prefabs/RemoteWindow"), the information point with its panel and content item, the point placement tool in the
// room, and the room's layouts with the layout dropdown of the project explorer panel.
using System.Linq;
using Paroxe.PdfRenderer;
using Photon.Pun;
using Talneto.LanraTix.Platform.Systems.ContextMenus;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.ARRooms.Domain;
using Talneto.LanraTix.Platform.Unity.ARRooms.Room;
using Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Platform.Unity.PDFReader.Scripts;
using Talneto.LanraTix.Platform.Unity.Settings;
using Assets.Talneto.LanraTix.Platform.Unity.Layouts;
using Talneto.LanraTix.Platform.Unity.Configurations;
using Talneto.LanraTix.Platform.Unity.Layouts;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using Talneto.LanraTixPlatform.Systems.ProjectExplorer;
using Talneto.LanraTix.Platform.MRTK.UIControl.ScreenshotTools;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTix.Platform.Unity.InformationPoints;
using Talneto.LanraTix.Platform.Unity.ARRooms.UIControls.Video;
using Talneto.LanraTixPlatform.Platform.Unity.ARRooms.WindowSystem;
using Talneto.LanraTix.Systems.ContextMenus;
using Talneto.LanraTixHead.Systems.ContextMenus;
using Talneto.LanraTixHead.Systems.UIAura.Scripts;
using Talneto.LanraTix.Geology.MRTK.Tools;
using Talneto.LanraTix.Platform.MRTK.UIControl.InformationPoints;
using Talneto.LanraTix.Platform.Unity.UIControl.CanvasUtils;
using TMPro;
using UnityEditor.Events;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        private static void BuildWindows(BaseInstaller baseInstaller, GameObject canvas)
        {
            var (holder, assets) = WindowPrefabs(baseInstaller);
            var menus = baseInstaller.GetComponent<UIAuraInstaller>().Scriptables.scriptableObjects.OfType<ContextMenuHeadPrefabs>().Single();
            foreach (var (container, type) in new (Component, ContextMenuType)[] { (assets.Image2DContainerPrefab, ContextMenuType.Image), (assets.PDFContainerPrefab, ContextMenuType.PDF), (assets.Video2DContainerPrefab, ContextMenuType.Video) })
                container.gameObject.AddComponent<ContextMenuRequester>().MenuType = type;
            menus.ImageMenuPrefab = WindowMenu<ContextMenuHead_HoloWindow>(holder, "ContextMenuHead_HoloWindow");
            // The PDF's menu: its control bar (scroll slider, page up and down, page number) and the page-fitting toggle.
            var pdfMenu = WindowMenu<ContextMenuHead_PDF>(holder, "ContextMenuHead_PDF");
            var pdfBar = pdfMenu.ControlBar = Child(pdfMenu.gameObject, "ControlBar").AddComponent<PDFControlBar>();
            Set(pdfBar, "m_contextMenuHolowindow", pdfMenu);
            (pdfBar.PDFSlider, pdfBar.SliderHelper) = HeldSlider(pdfBar.gameObject, "Scroll");
            pdfBar.PageUpButton = MenuButton(pdfBar.gameObject, "PageUp");
            pdfBar.PageDownButton = MenuButton(pdfBar.gameObject, "PageDown");
            pdfBar.PageText = Child(pdfBar.gameObject, "Page").AddComponent<TextMeshProUGUI>();
            MenuToggle<ContextMenuHead_PDF, ResizePDFButton>(pdfMenu.gameObject, "Resize");
            menus.PDFMenuPrefab = pdfMenu;
            var videoMenu = WindowMenu<ContextMenuHead_Video>(holder, "ContextMenuHead_Video");
            var bar = videoMenu.ControlBar = Child(videoMenu.gameObject, "ControlBar").AddComponent<VideoControlBar>();
            bar.PlayButton = Child(bar.gameObject, "Play").AddComponent<Button>().gameObject.AddComponent<ToggleButtonHelper>();
            bar.LoopButton = Child(bar.gameObject, "Loop").AddComponent<Button>().gameObject.AddComponent<ToggleButtonHelper>();
            bar.VolumeSlider = Child(bar.gameObject, "Volume").AddComponent<Slider>();
            (bar.VideoSlider, bar.SliderHelper) = HeldSlider(bar.gameObject, "Playback");
            bar.PlaybackText = Child(bar.gameObject, "Time").AddComponent<TextMeshProUGUI>();
            menus.VideoMenuPrefab = videoMenu;
            // The room object that links a spawned networked object to its id (PhotonSyncService's spawns).
            var syncObject = Child(holder, "SyncObject");
            syncObject.AddComponent<PhotonView>();
            syncObject.AddComponent<PhotonSyncTransformDataInitializer>();
            Resources.Register("Photon/Prefabs/SyncObject", syncObject);
            var point = Child(holder, "InformationPoint");
            var behaviour = point.AddComponent<InformationPointBehaviour>();
            Set(behaviour, "m_visuals", Child(point, "Visuals"));
            Set(behaviour, "m_labelText", Child(point, "Label").AddComponent<TextMeshProUGUI>());
            Set(behaviour, "m_pointer", Child(point, "Pointer"));
            // The point's panel (head front end): its title, depth, label and editable text, and the list of its attachments.
            var panelGo = Child(point, "Panel");
            var panel = panelGo.AddComponent<InformationPointPanelMRTK>();
            panel.infoPointBehaviour = behaviour;
            foreach (var name in new[] { "m_labelText", "m_titleText", "m_MdText" })
                Set(panel, name, Child(panelGo, name.Substring(2)).AddComponent<TextMeshProUGUI>());
            var ui = Child(panelGo, "UIPanel");
            Set(panel, "m_uiPanelTransform", ui.GetComponent<RectTransform>());
            Set(panel, "m_textPanel", Child(ui, "Text").AddComponent<TMP_InputField>());
            Set(panel, "m_textFitter", ui.AddComponent<ContentSizeFitter>());
            var contents = panelGo.AddComponent<InformationPointPanelContentControllerMRTK>();
            (contents.contentBehaviour, contents.panel, contents.ContentParent) = (behaviour, panel, Child(ui, "Contents").transform);
            Set(panel, "m_contentParent", contents.ContentParent.gameObject);
            // The panel's button that opens the timeline files panel for the point.
            UnityEventTools.AddPersistentListener(Child(ui, "TimelineFiles").AddComponent<Button>().onClick, panel.ShowTimelineItemsPanel);
            assets.InformationPointPrefab = point;
            // The item a point's attachment or a timeline file shows as in the point's panels: its name, thumbnail and button.
            var item = Child(holder, "InfoPointContentItem").AddComponent<InfoPointContentItemPanel>();
            item.text = Child(item.gameObject, "Text").AddComponent<TextMeshProUGUI>();
            item.titleTextGO = item.text.gameObject;
            item.ThumbnailImage = Child(item.gameObject, "Thumbnail").AddComponent<RawImage>();
            item.Fitter = item.ThumbnailImage.gameObject.AddComponent<AspectRatioFitter>();
            item.NoThumbnailImageSlot = Child(item.gameObject, "NoThumbnail").AddComponent<RawImage>();
            item.ContentButton = item.gameObject.AddComponent<Button>();
            assets.InfoPointContentItemPrefab = item.gameObject;
            // The room's layout configuration as shipped: two slots side by side, and three in a row.
            var layouts = Resources.Load<GameObject>("Prefabs/Config/LanraTixLayoutConfiguration").GetComponent<LanraTixLayoutConfiguration>();
            foreach (var (name, xs) in new[] { ("Two side by side", new[] { -0.6f, 0.6f }), ("Three in a row", new[] { -1.2f, 0f, 1.2f }) })
            {
                var layout = Child(holder, name).AddComponent<LayoutHelper>();
                layout.Name = name;
                foreach (var x in xs)
                {
                    var slot = Child(layout.gameObject, "Slot").AddComponent<LayoutSlot>();
                    slot.transform.localPosition = new Vector3(x, 1.5f, 2f);
                    layout.Outlines.Add(slot);
                }
                layouts.ConfigurationOptions.Add(layout.gameObject);
            }
            // The layout choice in the project explorer panel, which opens once the room has its project (and so its layouts).
            var explorer = canvas.transform.Find("ProjectExplorer/ProjectExplorerPanel").gameObject;
            Set(Child(explorer, "LayoutTypes").AddComponent<LayoutTypesDropdown>(), "m_dropdown", Child(explorer, "LayoutTypesDropdown").AddComponent<TMP_Dropdown>());
        }

        // A slider the user holds (its pointer helper tells when it is grabbed and released).
        private static (Slider, CanvasSliderHelper) HeldSlider(GameObject parent, string name)
        {
            var slider = Child(parent, name).AddComponent<Slider>();
            return (slider, slider.gameObject.AddComponent<CanvasSliderHelper>());
        }

        // A context-menu button: a button whose clicks the menu's handlers hear.
        private static ContextMenuButtonUI MenuButton(GameObject parent, string name)
        {
            var go = Child(parent, name);
            go.AddComponent<Button>();
            return go.AddComponent<ContextMenuButtonUI>();
        }

        // The window prefab, its content containers (image, PDF, video, 3D model) and the networked window, as the headset's
        // sign-in scene and the AR base scene hold them; the headset's window is moved by the XR manipulation (its mediator,
        // lock and layout slot connection), which the AR front end has not.
        private static (GameObject, AssetReferencesScriptable) WindowPrefabs(BaseInstaller baseInstaller, bool manipulated = true)
        {
            var holder = new GameObject("WindowPrefabs");
            holder.SetActive(false);
            var assets = baseInstaller.Scriptables.scriptableObjects.OfType<AssetReferencesScriptable>().Single();
            var windowGo = Child(holder, "HoloWindow");
            windowGo.AddComponent<ZenAutoInjecter>();
            var window = windowGo.AddComponent<HoloWindow>();
            var mediator = manipulated ? windowGo.AddComponent<ManipulationMediator>() : null;
            window.gameObject.AddComponent<PhotonLocalTransform>();
            window.gameObject.AddComponent<Talneto.LanraTix.Platform.Unity.Selection.Selectable>();
            windowGo.AddComponent<BoxCollider>(); // the window's body, which the user's ray hits and grabs
            if (manipulated)
            {
                var locking = window.gameObject.AddComponent<LockSelectableHandler>();
                Set(locking, "m_manipulationMediator", mediator);
                locking.ToggleButton = Child(window.gameObject, "Lock").AddComponent<Button>();
                locking.LockedIcon = Child(locking.ToggleButton.gameObject, "Locked");
                locking.UnlockedIcon = Child(locking.ToggleButton.gameObject, "Unlocked");
            }
            window.gameObject.AddComponent<AttachSelectableHandler>();
            window.gameObject.AddComponent<WindowReconnectHandler>();
            Set(window.gameObject.AddComponent<WindowVisibilityHandler>(), "m_window", window);
            Set(window, "m_contentParent", Child(window.gameObject, "Content"));
            window.Title = Child(window.gameObject, "Title").AddComponent<TextMeshProUGUI>();
            if (manipulated)
            {
                var connection = Child(window.gameObject, "LayoutConnection").AddComponent<LayoutConnection>();
                connection.Parent = window.transform;
                Set(connection, "m_manipulationMediator", mediator);
            }
            assets.HoloWindowPrefab = window;
            var image = Child(holder, "Image2D").AddComponent<Image2DContainer>();
            image.MainImage = Child(image.gameObject, "MainImage").AddComponent<Image>();
            Set(image, "m_background", Child(image.gameObject, "Background").GetComponent<RectTransform>());
            assets.Image2DContainerPrefab = image;
            var pdf = Child(holder, "PDF").AddComponent<PDFContainer>();
            pdf.PDFViewer = pdf.gameObject.AddComponent<PDFViewer>();
            var pdfControls = pdf.gameObject.AddComponent<PDFControlHandler>();
            pdfControls.PDFViewer = pdf.PDFViewer;
            pdfControls.PageContainer = Child(pdf.gameObject, "Pages").GetComponent<RectTransform>();
            assets.PDFContainerPrefab = pdf;
            var video = Child(holder, "Video2D").AddComponent<Video2DContainer>();
            var unityPlayer = Child(video.gameObject, "UnityVideo");
            Set(unityPlayer.AddComponent<UnityVideoController>(), "m_videoPlayer", unityPlayer.AddComponent<UnityEngine.Video.VideoPlayer>());
            Set(unityPlayer.GetComponent<UnityVideoController>(), "m_rawImage", unityPlayer.AddComponent<RawImage>());
            var avpro = Child(video.gameObject, "AVProVideo");
            avpro.AddComponent<RenderHeads.Media.AVProVideo.MediaPlayer>();
            Set(video, "m_unityVideoPlayer", unityPlayer.GetComponent<UnityVideoController>());
            Set(video, "m_avproVideoPlayer", avpro.AddComponent<AVPRoVideoController>());
            var videoHandler = Child(video.gameObject, "Controls").AddComponent<VideoPlayerHandler>();
            Set(videoHandler, "m_container", video);
            Set(video, "m_videoPlayerHandler", videoHandler);
            assets.Video2DContainerPrefab = video;
            foreach (var container in new Component[] { image, pdf, video })
                container.gameObject.AddComponent<ZenAutoInjecter>();
            assets.Model3DContainerPrefab = Child(holder, "Model3D").AddComponent<Model3DContainer>();
            var remote = Child(holder, "RemoteWindow");
            // Its controls take the view over before they send (PhotonViewControlsManager.TakeAndWaitForOwnership).
            remote.AddComponent<PhotonView>().OwnershipTransfer = OwnershipOption.Takeover;
            remote.AddComponent<HoloWindowInitializer>();
            remote.AddComponent<PhotonIdMapper>();
            remote.AddComponent<Talneto.LanraTix.Platform.Unity.Photon.PhotonSyncTransform>();
            Resources.Register("Photon/Prefabs/RemoteWindow", remote);
            return (holder, assets);
        }

        // A window's context menu, with the toggle that shows or hides the window.
        private static T WindowMenu<T>(GameObject holder, string name) where T : ContextMenuHead_HoloWindow
        {
            var menu = ContextMenu<T>(holder, name);
            MenuToggle<ContextMenuHead_HoloWindow, WindowVisibilityToggle>(menu.gameObject, "Visibility");
            return menu;
        }

        // A context menu as its prefab holds one: the selection's name, the aura connection and the canvas group.
        public static T ContextMenu<T>(GameObject parent, string name) where T : ContextMenuBase
        {
            var menu = Child(parent, name).AddComponent<T>();
            Set(menu, "m_selectionNameText", Child(menu.gameObject, "Name").AddComponent<TextMeshProUGUI>());
            Set(menu, "m_auraMenuConnection", menu.gameObject.AddComponent<UIAuraMenuConnection>());
            Set(menu, "m_canvasGroup", menu.gameObject.AddComponent<CanvasGroup>());
            return menu;
        }

        // A context-menu toggle as the menu prefab holds one: a button, its tooltip, indicator and the icons of its two states.
        public static T MenuToggle<TMenu, T>(GameObject menu, string name) where TMenu : ContextMenuBase where T : ContextMenuToggleBase<TMenu>
        {
            var go = MenuButton(menu, name).gameObject;
            var toggle = go.AddComponent<T>();
            toggle.Tooltip = Child(go, "Tooltip").AddComponent<Talneto.LanraTix.Systems.Tooltip.Tooltip>();
            Set(toggle.Tooltip, "m_text", Child(go, "TooltipText").AddComponent<TextMeshProUGUI>());
            toggle.ToggledIndicator = Child(go, "Indicator");
            toggle.NotToggledIcon = Child(go, "Off");
            toggle.ToggledIcon = Child(go, "On");
            return toggle;
        }

        // The room's content filler on its Space3D, with the parent of the 3D content (the headset room's and AR viewer's).
        private static void AddRoomFiller(GameObject space) => space.AddComponent<RoomFiller>().Content3DParent = Child(space, ProjectSettings.Content3DName);

        private static void BuildWindowsRoom()
        {
            AddRoomFiller(GameObject.Find(ProjectSettings.Space3DName) ?? new GameObject(ProjectSettings.Space3DName));
            var camera = new GameObject("CameraPanel", typeof(RectTransform));
            var panel = camera.AddComponent<CameraPanel>();
            Set(panel, "m_camera", Child(camera, "PictureCamera").AddComponent<Camera>());
            Set(panel, "m_cameraFeed", Child(camera, "CameraFeed").GetComponent<RectTransform>());
            Set(panel, "m_pictureImage", Child(camera, "Picture").AddComponent<RawImage>());
            foreach (var name in new[] { "TakePicture", "DeletePicture", "SendToProject", "SwitchCameras" })
                Set(panel, "m_" + char.ToLower(name[0]) + name.Substring(1) + "Button", Child(camera, name).AddComponent<Button>());
            Set(panel, "m_fovSlider", Child(camera, "Fov").AddComponent<Slider>());
            Set(panel, "m_timerToggle", Child(camera, "Timer").AddComponent<Button>().gameObject.AddComponent<ToggleButtonHelper>());
            Set(panel, "m_timerText", Child(camera, "TimerText").AddComponent<TextMeshProUGUI>());
            Set(panel, "m_flashImage", Child(camera, "Flash").AddComponent<RawImage>());
            Set(panel, "m_flashAudio", camera.AddComponent<AudioSource>());
            new GameObject("PhotonObjectUpdater").AddComponent<PhotonObjectUpdater>();
            // The information point placement tool (its tool object off until its button toggles it) and the timeline files panel the point's panel opens.
            var placement = new GameObject("InformationPointPlacement");
            placement.SetActive(false);
            var tool = placement.AddComponent<InformationPointPlacementTool>();
            tool.Tool = Child(placement, "Tool");
            tool.Tool.SetActive(false);
            Set(tool, "m_placementTargetVisuals", Child(placement, "PlacementTarget"));
            UnityEventTools.AddPersistentListener(Child(placement, "PlacementButton").AddComponent<Button>().onClick, tool.OnValueButtonChanged);
            placement.SetActive(true);
            new GameObject("InformationPointTimelineFiles").AddComponent<InformationPointTimelineFilesPanel>().gameObject.SetActive(false);
            var fill = new GameObject("LayoutFillSlots");
            Set(fill.AddComponent<LayoutFillSlotsButton>(), "m_fillSlotsButton", fill.AddComponent<Button>());
        }
    }
}
