// The geology viewing parts of the scenes: the settings the geomodel's placement and the items' default visibility read,
// their [Serializable] class fields made as Unity deserializes them (never null; plain field defaults), the colour sets
// and their importer, and the geology prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Talneto.LanraTix.Geology.Unity.Configurations;
using Talneto.LanraTix.Geology.Unity.Importers;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.ARRooms.UIControls;
using Talneto.LanraTix.Platform.Unity.Settings;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        private static void GeologyParts(BaseInstaller baseInstaller)
        {
            var scriptables = baseInstaller.Scriptables;
            foreach (var asset in scriptables.scriptableObjects.Where(s => s is PlacementSettings || s is DefaultVisibilitySettings))
                Deserialized(asset);
            // The colour sets the scene's importer loads at start (Resources "Graphics/ColorSets/...").
            var colorSets = Path.Combine(AppContext.BaseDirectory, "Resources", "Graphics", "ColorSets");
            foreach (var file in Directory.EnumerateFiles(colorSets, "*", SearchOption.AllDirectories))
                Resources.Register(Path.ChangeExtension(Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "Resources"), file), null),
                    new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) });
            new GameObject("ImportColorSets").AddComponent<ImportColorSets>().ImportedColorsetNames = new List<string> { "Depth", "Property" };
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

        // The room's space controller, which hands the project root the shared space.
        private static void GeologyRoomParts() => new GameObject("SpaceController").AddComponent<SpaceController>();

        private static object Deserialized(object value)
        {
            foreach (var f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (f.GetValue(value) == null && f.FieldType.IsClass && f.FieldType.IsSerializable && !f.FieldType.IsArray && f.FieldType != typeof(string))
                    f.SetValue(value, Deserialized(Activator.CreateInstance(f.FieldType)));
            return value;
        }
    }
}
