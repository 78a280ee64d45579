// The room scene's parts for the project jobs: the Photon room that spawns the project's root, the space the project is
// placed in, and the prefabs the room loads from Resources.
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts;
using Photon.Pun;
using Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel;
using TMPro;
using UnityEngine.UI;
using Talneto.LanraTix.HEAD.WorldTransition;
using Talneto.LanraTix.Platform.Unity.ARRooms.Domain;
using Talneto.LanraTix.Platform.Unity.ARRooms.UIControls;
using Talneto.LanraTix.Platform.Unity.Configurations;
using Talneto.LanraTix.Platform.Unity.Layouts;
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
        // The placement asset as serialized: its configuration (default positions) present.
        private static PlacementSettings Placement()
        {
            var placement = Asset<PlacementSettings>();
            placement.placementConfiguration = new PlacementConfiguration();
            return placement;
        }

        // The default visibilities as serialized: one setting, each item kind's visibility present with its defaults.
        private static DefaultVisibilitySettings Visibilities()
        {
            var settings = Asset<DefaultVisibilitySettings>();
            settings.Default = new VisibilitySettings();
            foreach (var f in typeof(VisibilitySettings).GetFields())
                if (f.FieldType == typeof(Visibility)) f.SetValue(settings.Default, new Visibility());
            return settings;
        }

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

        // The device settings asset as serialized: its default settings present (no per-platform entries).
        private static DefaultDeviceSettings DeviceDefaults()
        {
            var settings = Asset<DefaultDeviceSettings>();
            var defaults = new Talneto.LanraTix.Platform.Unity.Services.Settings();
            foreach (var f in defaults.GetType().GetFields())
                if (f.FieldType.BaseType is { IsGenericType: true } b && b.GetGenericArguments()[0] is { IsGenericType: true } list && list.GetGenericTypeDefinition() == typeof(List<>))
                    Set(f.GetValue(defaults), "m_defaultValue", Activator.CreateInstance(list));
            Set(settings, "m_defaultSettings", defaults);
            return settings;
        }

        private static void BuildProjectsRoom()
        {
            var collection = new GameObject("ProjectCollection");
            collection.AddComponent<ProjectCollection>();
            Resources.Register("Photon/Prefabs/ProjectCollection", collection);
            var sync = new GameObject("ProjectSyncCollection");
            sync.AddComponent<PhotonView>();
            Resources.Register("Photon/Prefabs/ProjectSyncCollection", sync);

            var layout = new GameObject("Layout");
            var helper = layout.AddComponent<LayoutHelper>();
            for (var i = 0; i < 2; i++)
            {
                var slot = Child(layout, "Slot" + i).AddComponent<LayoutSlot>();
                Set(slot, "m_outline", Child(slot.gameObject, "Outline"));
                Set(slot, "m_hoverHighlight", Child(slot.gameObject, "Hover"));
                helper.Outlines.Add(slot);
            }
            Resources.MakeAsset(layout);
            var layouts = new GameObject("LanraTixLayoutConfiguration");
            layouts.AddComponent<LanraTixLayoutConfiguration>().ConfigurationOptions = new List<GameObject> { layout };
            Resources.Register("Prefabs/Config/LanraTixLayoutConfiguration", layouts);
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();

            var room = new GameObject("PhotonRoom");
            room.AddComponent<PhotonView>();
            room.AddComponent<PhotonRoom>();
            var shared = new GameObject("SharedProject");
            Child(shared, ProjectSettings.Space3DName);
            shared.AddComponent<SpaceController>();
            var world = new GameObject("World").AddComponent<WorldContainer>();
            Set(world, "m_isVisibleAtStart", true);
            world.GetComponent<SceneContext>().ParentContractNames = new[] { SignInContract };

            var canvas = new GameObject("RoomCanvas");
            canvas.AddComponent<Canvas>();
            Set(Child(canvas, "CloseProject").AddComponent<CloseProjectButton>(), "m_closeProjectButton", Child(canvas, "CloseProjectButton").AddComponent<Button>());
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
