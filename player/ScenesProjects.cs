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
using Talneto.LanraTixPlatform.Systems.MenuPanels.ProjectsPanel.Scripts.Filters;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Assets.Talneto.LanraTixPlatform.Installers;
using UnityEngine.UI;
using Talneto.LanraTix.Platform.Unity.ARRooms.UIControls;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Platform.Unity.Project;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTixPlatform.Platform.Unity.Settings;
using Talneto.LanraTixPlatform.Platform.Unity.UIControl.Menus;
using UnityEngine;
using Zenject;

namespace Player
{
    public static partial class Scenes
    {
        // An asset's prefab references whose art is missing: each a blank prefab named after its field.
        private static T BlankPrefabs<T>(T asset) where T : ScriptableObject
        {
            // Walks every instance field of T, public or not, through reflection. Only fields
            // whose declared type is exactly GameObject are checked, so a field typed as a
            // component is left alone. Only fields holding null are filled, so references already
            // set keep their value, and a second call on the same asset adds nothing.
            foreach (var f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (f.FieldType == typeof(GameObject) && f.GetValue(asset) == null)
                {
                    // The blank object takes the field's own name, so a field m_prefab gets a
                    // GameObject named "m_prefab". This lets a blank reference be traced back to
                    // the field it fills.
                    var prefab = new GameObject(f.Name);
                    // Passed to Resources.MakeAsset before the field takes it, as every prefab
                    // built in these scenes is.
                    Resources.MakeAsset(prefab);
                    f.SetValue(asset, prefab);
                }
            // Returns the same instance it was given, changed in place, so a call can wrap the
            // asset inline.
            return asset;
        }

        // The projects panel (ProjectsPanel and its menu stack of two pages). The list page: the lists (cloud projects, local
        // demos, cloud demos with their refresh buttons) with their thumbnail prefab and each its category tab, the search bar
        // and the filters. The details page: the description, files, content and general sections, and the open button.
        private static void ProjectsList(GameObject canvas)
        {
            // The thumbnail prefab is built first and apart from the canvas, since all three lists
            // below take this one ProjectThumbnail as their m_projectThumbnailPrefab.
            var cell = new GameObject("ProjectThumbnail", typeof(RectTransform));
            var thumbnail = cell.AddComponent<ProjectThumbnail>();
            Set(thumbnail, "m_button", cell.AddComponent<Button>());
            Set(thumbnail, "m_projectTitle", Child(cell, "Title").AddComponent<TextMeshProUGUI>());
            Set(thumbnail, "m_projectImage", Child(cell, "Image").AddComponent<Image>());
            // These four fields take bare GameObjects, not components, and each child carries the
            // same name as its field.
            foreach (var name in new[] { "m_selectionOutline", "m_disableWhenInvisible", "m_loadingStuff", "m_projectStuff" })
                Set(thumbnail, name, Child(cell, name));
            // The icon manager sits on its own Icons child, with one Image per icon field on
            // children named after those fields. It is handed to the thumbnail only after its
            // icons are set.
            var icons = Child(cell, "Icons").AddComponent<ProjectThumbnailIconManager>();
            foreach (var name in new[] { "m_adminIcon", "m_collaborationIcon", "m_individualIcon", "m_privateIcon", "m_storyIcon" })
                Set(icons, name, Child(icons.gameObject, name).AddComponent<Image>());
            Set(thumbnail, "m_iconManager", icons);
            // The cell goes to MakeAsset only once the whole tile is wired. The lists then receive
            // the ProjectThumbnail component rather than the GameObject.
            Resources.MakeAsset(cell);

            var panel = Child(canvas, "ProjectsPanel");
            var messages = panel.AddComponent<MonoBehaviourMessages>();
            var page = Child(panel, "Projects");
            var details = Child(panel, "ProjectDetails");
            // Only the details page is switched off here. The list page stays on and is named as
            // m_startingMenu below.
            details.SetActive(false);
            var stack = panel.AddComponent<MenuStackControllerWithFade>();
            Set(stack, "m_canvasGroup", panel.AddComponent<CanvasGroup>());
            // The menu container is the panel's own RectTransform, the parent both pages sit
            // under.
            Set(stack, "m_menuContainer", panel.GetComponent<RectTransform>());
            Set(stack, "m_startingMenu", page.GetComponent<RectTransform>());
            Set(stack, "m_backButton", Child(panel, "Back").AddComponent<Button>());
            // An empty list, not null, so the stack has no icon groups.
            Set(stack, "m_menuIconGroups", new List<MenuIconGroup>());
            // ProjectsPanel is added after the stack controller and the page objects exist,
            // because its fields point at them.
            var projectsPanel = panel.AddComponent<ProjectsPanel>();
            foreach (var (field, value) in new (string, object)[] { ("m_projectDetails", details.GetComponent<RectTransform>()),
                ("m_projectsPanel", page.GetComponent<RectTransform>()), ("m_menuStackController", stack), ("m_panelMonobehaviourMessages", messages) })
                Set(projectsPanel, field, value);

            var tabs = Child(page, "Categories");
            var list = Child(page, "CloudProjects").AddComponent<CloudProjectsList>();
            var demos = Child(page, "CloudDemos").AddComponent<CloudDemoProjectList>();
            // The three lists are handled through their common ProjectsList base. The local demos
            // list is kept in no variable, since only this loop needs it.
            foreach (var projects in new ProjectsList[] { list, demos, Child(page, "LocalDemos").AddComponent<LocalDemoProjectsList>() })
            {
                Set(projects, "m_projectThumbnailPrefab", thumbnail);
                Set(projects, "m_loadingProjectsIndicator", Child(projects.gameObject, "Loading"));
                Set(projects, "m_gridUnlimitedScroller", Child(projects.gameObject, "Grid").AddComponent<UnlimitedScrollUI.GridUnlimitedScroller>());
                // Each tab is a child of Categories named after its list's GameObject, so the
                // CloudProjects list gets the tab Categories/CloudProjects. The tab points back to
                // that list through m_connectedList.
                var tab = Child(tabs, projects.name).AddComponent<ProjectCategoryToggle>();
                Set(tab, "m_toggle", tab.gameObject.AddComponent<ToggleButtonHelper>());
                Set(tab, "m_connectedList", projects);
            }
            // Only the two cloud lists get a refresh button. The cloud projects' button sits on
            // the page itself, the cloud demos' button inside the demos list's own object, and the
            // local demos get none.
            foreach (var (parent, projects) in new (GameObject, ProjectsList)[] { (page, list), (demos.gameObject, demos) })
            {
                var refresh = Child(parent, "Refresh").AddComponent<RefreshProjectsButton>();
                Set(refresh, "m_projectsList", projects);
                Set(refresh, "m_button", refresh.gameObject.AddComponent<Button>());
                Set(refresh, "m_loadingIcon", Child(refresh.gameObject, "Loading"));
                Set(refresh, "m_buttonIcon", Child(refresh.gameObject, "Icon"));
            }
            ProjectFilters(Child(page, "Filters"));
            // The search bar component and the input field it reads sit on two sibling children of
            // the page.
            Set(Child(page, "Search").AddComponent<ProjectsSearchBar>(), "m_inputField", Child(page, "SearchField").AddComponent<TMP_InputField>());
            Set(Child(details, "Description").AddComponent<ProjectDescriptionSection>(), "m_contentBodyText", Child(details, "DescriptionText").AddComponent<TextMeshProUGUI>());
            // One info row prefab, made an asset once and shared by all three table sections
            // below.
            var item = new GameObject("ProjectInfoItem", typeof(RectTransform)).AddComponent<ProjectInfoItem>();
            Set(item, "m_itemName", Child(item.gameObject, "Name").AddComponent<TextMeshProUGUI>());
            Set(item, "m_itemValue", Child(item.gameObject, "Value").AddComponent<TextMeshProUGUI>());
            Resources.MakeAsset(item.gameObject);
            // Each name picks both the section's object and its table, so "Files" gives the Files
            // section with its rows parented under FilesTable.
            foreach (var (name, section) in new (string, ProjectTableInfoSection)[] { ("Files", Child(details, "Files").AddComponent<ProjectFilesInfoSection>()),
                ("Content", Child(details, "Content").AddComponent<ProjectContentInfoSection>()), ("General", Child(details, "General").AddComponent<ProjectGeneralInfoSection>()) })
            {
                Set(section, "m_projectInfoItemPrefab", item);
                Set(section, "m_parent", Child(details, name + "Table").transform);
            }
            // The StartProject component sits on its own object, with its button and label on
            // children of it.
            var open = Child(details, "StartProject").AddComponent<StartProjectButton>();
            Set(open, "m_button", Child(open.gameObject, "Button").AddComponent<Button>());
            Set(open, "m_text", Child(open.gameObject, "Text").AddComponent<TextMeshProUGUI>());
        }

        // The filter bar: story, admin and PC filters, the state options behind one toggle, and the active filters' chips.
        private static void ProjectFilters(GameObject bar)
        {
            // T picks the concrete filter type. The name serves both as the child's name and as
            // m_filterName.
            void Filter<T>(GameObject parent, string name, ProjectState? state = null) where T : ProjectFilterButton
            {
                var filter = Child(parent, name).AddComponent<T>();
                Set(filter, "m_filterName", name);
                Set(filter, "m_toggleButtonHelper", filter.gameObject.AddComponent<ToggleButtonHelper>());
                // Only the state filters pass a state. The other filters never have
                // m_applicableProjectState set.
                if (state != null) Set(filter, "m_applicableProjectState", state.Value);
            }
            Filter<StoryProjectFilterButton>(bar, "Stories");
            Filter<AdminProjectFilterButton>(bar, "Admin");
            Filter<PCProjectFilterButton>(bar, "PC");
            // The State toggle opens a group of options. Their objects hang under Options, whose
            // transform becomes m_buttonParent.
            var states = Child(bar, "State").AddComponent<FilterButtonWithOptions>();
            Set(states, "m_button", states.gameObject.AddComponent<ToggleButtonHelper>());
            var options = Child(states.gameObject, "Options");
            Set(states, "m_buttonParent", options.transform);
            // Exactly these three values get a filter, each named by its enum name. For example,
            // ProjectState1 gives the child "ProjectState1" with m_applicableProjectState set to
            // ProjectState1.
            foreach (var state in new[] { ProjectState.ProjectState0, ProjectState.ProjectState1, ProjectState.ProjectState2 })
                Filter<ProjectStateFilterButton>(options, state.ToString(), state);
            // The active filter manager has no references set here.
            Child(bar, "ActiveFilters").AddComponent<ActiveFilterManager>();
        }

        // The chip an active filter shows (the factory installer's prefab).
        private static void ProjectFilterChip(FactoryInstaller installer)
        {
            // The chip is a root object of its own, not placed under the filter bar.
            var chip = new GameObject("ActiveFilterButton", typeof(RectTransform)).AddComponent<ActiveFilterButton>();
            Set(chip, "m_button", chip.gameObject.AddComponent<Button>());
            Set(chip, "m_text", Child(chip.gameObject, "Text").AddComponent<TextMeshProUGUI>());
            Resources.MakeAsset(chip.gameObject);
            // The installer holds the ActiveFilterButton component, not its GameObject.
            Set(installer, "m_activeFilterButton", chip);
        }

        /// <summary>
        /// Builds the project room in order: the project root goes to ModelGrab, then the room
        /// canvas takes the close button, the projects panel and the generic popup. The popup
        /// button prefab must exist before the popup's button collection can take it.
        /// </summary>
        private static void BuildProjectsRoom()
        {
            ModelGrab(ProjectRoot());
            var canvas = new GameObject("RoomCanvas");
            canvas.AddComponent<Canvas>();
            // The CloseProjectButton component and the Button it uses sit on two sibling children
            // of the canvas.
            Set(Child(canvas, "CloseProject").AddComponent<CloseProjectButton>(), "m_closeProjectButton", Child(canvas, "CloseProjectButton").AddComponent<Button>());
            ProjectsList(canvas);
            // The popup button is a root object passed to MakeAsset. The button collection then
            // takes it as the prefab behind each popup's buttons.
            var button = new GameObject("PopupButton");
            var popupButton = button.AddComponent<GenericPopupButton>();
            Set(popupButton, "m_title", Child(button, "Title").AddComponent<TextMeshProUGUI>());
            Set(popupButton, "m_button", button.AddComponent<Button>());
            // The Button and its Image share the prefab's root object.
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
            // An empty array, not null, so the controller starts with no popup builders.
            Set(controller, "popups", new GenericPopupBuilder[0]);
            Set(controller, "canvasGroup", popup.AddComponent<CanvasGroup>());
        }

        // The Photon room that spawns the project's root (its prefabs registered) and the space controller.
        private static GameObject ProjectRoot()
        {
            var collection = new GameObject("ProjectCollection");
            collection.AddComponent<ProjectCollection>();
            // Each object is registered under a path in Photon/Prefabs ending in its own name.
            Resources.Register("Photon/Prefabs/ProjectCollection", collection);
            var sync = new GameObject("ProjectSyncCollection");
            sync.AddComponent<PhotonView>();
            Resources.Register("Photon/Prefabs/ProjectSyncCollection", sync);

            // The PhotonView and PhotonRoom share the room's object. The room itself is a scene
            // object and is never registered.
            var room = new GameObject("PhotonRoom");
            room.AddComponent<PhotonView>();
            room.AddComponent<PhotonRoom>();
            // The space controller is a standalone scene object with no references set.
            new GameObject("SpaceController").AddComponent<SpaceController>();
            // Returns the collection GameObject, not the room, and BuildProjectsRoom passes it on
            // to ModelGrab.
            return collection;
        }
    }
}
