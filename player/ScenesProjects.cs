// The room scene's parts for the project jobs: the Photon room that spawns the project's root, the space the project is
// placed in, and the prefabs the room loads from Resources.
using System;
using System.Collections.Generic;
using System.Reflection;
using Photon.Pun;
using Talneto.LanraTix.HEAD.WorldTransition;
using Talneto.LanraTix.Platform.Unity.ARRooms.Domain;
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

            var room = new GameObject("PhotonRoom");
            room.AddComponent<PhotonView>();
            room.AddComponent<PhotonRoom>();
            var shared = new GameObject("SharedProject");
            Child(shared, ProjectSettings.Space3DName);
            shared.AddComponent<SpaceController>();
            var world = new GameObject("World").AddComponent<WorldContainer>();
            Set(world, "m_isVisibleAtStart", true);
            world.GetComponent<SceneContext>().ParentContractNames = new[] { SignInContract };
        }
    }
}
