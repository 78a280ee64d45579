// The room scene's parts for the project jobs: the Photon room that spawns the project's root, the space the project is
// placed in, and the prefabs the room loads from Resources.
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts;
using Photon.Pun;
using Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel;
using TMPro;
using Talneto.LanraTixPlatform.Systems.MenuPanels.ProjectsPanel.Scripts;
using UnityEngine.UI;
using Talneto.LanraTix.Platform.Unity.ARRooms.UIControls;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Platform.Unity.Project;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTixPlatform.Platform.Unity.Settings;
using UnityEngine;
using Zenject;

namespace Player
{
    public static partial class Scenes
    {
        // An asset's prefab references whose art is missing: each a blank prefab named after its field.
        private static T BlankPrefabs<T>(T asset) where T : ScriptableObject
        {
            foreach (var f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (f.FieldType == typeof(GameObject) && f.GetValue(asset) == null)
                {
                    var prefab = new GameObject(f.Name);
                    Resources.MakeAsset(prefab);
                    f.SetValue(asset, prefab);
                }
            return asset;
        }

        // The projects panel's cloud list with its thumbnail prefab, the search bar, and the open button.
        private static void ProjectsList(GameObject canvas)
        {
            var cell = new GameObject("ProjectThumbnail", typeof(RectTransform));
            var thumbnail = cell.AddComponent<ProjectThumbnail>();
            Set(thumbnail, "m_button", cell.AddComponent<Button>());
            Set(thumbnail, "m_projectTitle", Child(cell, "Title").AddComponent<TextMeshProUGUI>());
            Set(thumbnail, "m_projectImage", Child(cell, "Image").AddComponent<Image>());
            foreach (var name in new[] { "m_selectionOutline", "m_disableWhenInvisible", "m_loadingStuff", "m_projectStuff" })
                Set(thumbnail, name, Child(cell, name));
            var icons = Child(cell, "Icons").AddComponent<ProjectThumbnailIconManager>();
            foreach (var name in new[] { "m_adminIcon", "m_collaborationIcon", "m_individualIcon", "m_privateIcon", "m_storyIcon" })
                Set(icons, name, Child(icons.gameObject, name).AddComponent<Image>());
            Set(thumbnail, "m_iconManager", icons);
            Resources.MakeAsset(cell);

            var list = Child(canvas, "CloudProjects").AddComponent<CloudProjectsList>();
            foreach (var projects in new ProjectsList[] { list, Child(canvas, "LocalDemos").AddComponent<LocalDemoProjectsList>() })
            {
                Set(projects, "m_projectThumbnailPrefab", thumbnail);
                Set(projects, "m_loadingProjectsIndicator", Child(projects.gameObject, "Loading"));
                Set(projects, "m_gridUnlimitedScroller", Child(projects.gameObject, "Grid").AddComponent<UnlimitedScrollUI.GridUnlimitedScroller>());
            }
            var refresh = Child(canvas, "Refresh").AddComponent<RefreshProjectsButton>();
            Set(refresh, "m_projectsList", list);
            Set(refresh, "m_button", refresh.gameObject.AddComponent<Button>());
            Set(refresh, "m_loadingIcon", Child(refresh.gameObject, "Loading"));
            Set(refresh, "m_buttonIcon", Child(refresh.gameObject, "Icon"));
            Set(Child(canvas, "Search").AddComponent<ProjectsSearchBar>(), "m_inputField", Child(canvas, "SearchField").AddComponent<TMP_InputField>());
            var details = Child(canvas, "ProjectDetails");
            Set(Child(details, "Description").AddComponent<ProjectDescriptionSection>(), "m_contentBodyText", Child(details, "DescriptionText").AddComponent<TextMeshProUGUI>());
            var item = new GameObject("ProjectInfoItem", typeof(RectTransform)).AddComponent<ProjectInfoItem>();
            Set(item, "m_itemName", Child(item.gameObject, "Name").AddComponent<TextMeshProUGUI>());
            Set(item, "m_itemValue", Child(item.gameObject, "Value").AddComponent<TextMeshProUGUI>());
            Resources.MakeAsset(item.gameObject);
            var files = Child(details, "Files").AddComponent<ProjectFilesInfoSection>();
            Set(files, "m_projectInfoItemPrefab", item);
            Set(files, "m_parent", Child(details, "FilesTable").transform);
            var open = Child(canvas, "StartProject").AddComponent<StartProjectButton>();
            Set(open, "m_button", Child(open.gameObject, "Button").AddComponent<Button>());
            Set(open, "m_text", Child(open.gameObject, "Text").AddComponent<TextMeshProUGUI>());
        }

        private static void BuildProjectsRoom()
        {
            var collection = new GameObject("ProjectCollection");
            collection.AddComponent<ProjectCollection>();
            Resources.Register("Photon/Prefabs/ProjectCollection", collection);
            var sync = new GameObject("ProjectSyncCollection");
            sync.AddComponent<PhotonView>();
            Resources.Register("Photon/Prefabs/ProjectSyncCollection", sync);

            var room = new GameObject("PhotonRoom");
            room.AddComponent<PhotonView>();
            room.AddComponent<PhotonRoom>();
            new GameObject("SpaceController").AddComponent<SpaceController>();

            var canvas = new GameObject("RoomCanvas");
            canvas.AddComponent<Canvas>();
            Set(Child(canvas, "CloseProject").AddComponent<CloseProjectButton>(), "m_closeProjectButton", Child(canvas, "CloseProjectButton").AddComponent<Button>());
            ProjectsList(canvas);
            var button = new GameObject("PopupButton");
            var popupButton = button.AddComponent<GenericPopupButton>();
            Set(popupButton, "m_title", Child(button, "Title").AddComponent<TextMeshProUGUI>());
            Set(popupButton, "m_button", button.AddComponent<Button>());
            Set(popupButton, "m_buttonImage", button.AddComponent<Image>());
            Set(popupButton, "m_fill", Child(button, "Fill"));
            Set(popupButton, "m_loader", Child(button, "Loader"));
            Resources.MakeAsset(button);
            var popup = Child(canvas, "GenericPopup");
            var composition = popup.AddComponent<GenericPopupComposition>();
            Set(composition, "m_title", Child(popup, "Title").AddComponent<TextMeshProUGUI>());
            Set(composition, "m_content", Child(popup, "Content").AddComponent<TextMeshProUGUI>());
            var buttons = Child(popup, "Buttons").AddComponent<GenericPopupButtonCollection>();
            Set(buttons, "m_genericPopupButtonPrefab", popupButton);
            Set(composition, "m_genericPopupButtonCollection", buttons);
            var controller = popup.AddComponent<GenericPopupController>();
            Set(controller, "m_genericPopupComposition", composition);
            Set(controller, "popups", new GenericPopupBuilder[0]);
            Set(controller, "canvasGroup", popup.AddComponent<CanvasGroup>());
        }
    }
}
