// The geology viewing parts of the scenes: the settings the geomodel's placement and the items' default visibility read,
// their [Serializable] class fields made as Unity deserializes them (never null; plain field defaults), the colour sets
// and their importer, and the geology prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Talneto.LanraTix.Geology.MRTK;
using Talneto.LanraTix.Geology.Unity.Application;
using Talneto.LanraTix.Geology.Unity.Configurations;
using Talneto.LanraTix.Geology.Unity.Importers;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using UnityEngine;
using Zenject;

namespace Player
{
    public static partial class Scenes
    {
        private static void GeologyParts(BaseInstaller baseInstaller)
        {
            var scriptables = baseInstaller.Scriptables;
            foreach (var asset in scriptables.scriptableObjects.Where(s => s is PlacementSettings || s is DefaultVisibilitySettings))
                Deserialized(asset);
            // The shaders and materials the items are drawn with, blank as the missing art is.
            foreach (var config in scriptables.scriptableObjects.OfType<ShaderConfig>())
                foreach (var f in typeof(ShaderConfig).GetFields(BindingFlags.Instance | BindingFlags.Public))
                    if (f.GetValue(config) == null && f.FieldType == typeof(Shader)) f.SetValue(config, Shader.Find(f.Name));
                    else if (f.GetValue(config) == null && f.FieldType == typeof(Material)) f.SetValue(config, new Material(Shader.Find(f.Name)) { name = f.Name });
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
                prefab.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
                f.SetValue(prefabs, f.FieldType == typeof(GameObject) ? prefab : prefab.AddComponent(f.FieldType));
            }
            // The well bore, injected on waking as its factory instantiates it plainly: its line and mesh, the folders of its
            // logs, cores and targets, and its drilling animation with a drill bit (a spinning child) and a clipping sphere.
            var well = prefabs.WellBorePrefab;
            well.AddComponent<ZenAutoInjecter>();
            var wellParts = well.AddComponent<WellBoreBehaviour>();
            wellParts.lineRend = new GameObject("Line").AddComponent<LineRenderer>();
            wellParts.lineRend.transform.SetParent(well.transform, false);
            wellParts.meshRend = well.GetComponent<MeshRenderer>();
            foreach (var folder in new[] { "Cores", "Logs", "Targets" })
            {
                var t = new GameObject(folder).transform;
                t.SetParent(well.transform, false);
                typeof(WellBoreBehaviour).GetField(folder).SetValue(wellParts, t);
            }
            var bit = new GameObject("DrillBit");
            bit.AddComponent<FixedScale>();
            bit.transform.SetParent(well.transform, false);
            new GameObject("Bit").AddComponent<RotateObject>().transform.SetParent(bit.transform, false);
            var sphere = new GameObject("ClippingSphere");
            sphere.transform.SetParent(well.transform, false);
            Set(sphere.AddComponent<ManipulationMediator>(), "m_transformers", new List<CustomTransformer>());
            var simulation = well.AddComponent<RealTimeSimulationControl>();
            Set(simulation, "m_drillBit", bit);
            Set(simulation, "m_clippingSphere", sphere.AddComponent<ClippingSphere>());
        }

        private static object Deserialized(object value)
        {
            foreach (var f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (f.GetValue(value) == null && f.FieldType.IsClass && f.FieldType.IsSerializable && !f.FieldType.IsArray && f.FieldType != typeof(string))
                    f.SetValue(value, Deserialized(Activator.CreateInstance(f.FieldType)));
            return value;
        }
    }
}
