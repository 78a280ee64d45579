// The geology viewing parts of the scenes: the settings the geomodel's placement and the items' default visibility read,
// their [Serializable] class fields made as Unity deserializes them (never null; plain field defaults), and the geology prefabs.
using System;
using System.Linq;
using System.Reflection;
using Talneto.LanraTix.Geology.Unity.Configurations;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Platform.Unity.Settings;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        private static void GeologyParts(BaseInstaller baseInstaller)
        {
            var scriptables = baseInstaller.Scriptables;
            scriptables.scriptableObjects = scriptables.scriptableObjects.Append(Asset<DisplaySettings>()).ToArray();
            foreach (var asset in scriptables.scriptableObjects.Where(s => s is PlacementSettings || s is DefaultVisibilitySettings))
                Deserialized(asset);
            // The geology prefabs, blank but for the mesh parts the item views fill; kept under an inactive holder as assets are.
            var holder = new GameObject("GeologyPrefabs");
            holder.SetActive(false);
            var prefabs = scriptables.scriptableObjects.OfType<GeologyPrefabsConfiguration>().Single();
            foreach (var f in typeof(GeologyPrefabsConfiguration).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                var prefab = new GameObject(f.Name);
                prefab.transform.SetParent(holder.transform, false);
                prefab.AddComponent<MeshFilter>();
                prefab.AddComponent<MeshRenderer>();
                f.SetValue(prefabs, f.FieldType == typeof(GameObject) ? prefab : prefab.AddComponent(f.FieldType));
            }
        }

        // The room's network manager the geomodel's transforms ask for ownership.
        private static void GeologyRoomParts() => new GameObject("GenericNetworkManager").AddComponent<GenericNetworkManager>();

        private static object Deserialized(object value)
        {
            foreach (var f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (f.GetValue(value) == null && f.FieldType.IsClass && f.FieldType.IsSerializable && !f.FieldType.IsArray && f.FieldType != typeof(string))
                    f.SetValue(value, Deserialized(Activator.CreateInstance(f.FieldType)));
            return value;
        }
    }
}
