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
using Talneto.LanraTix.Geology.Unity.Enums;
using Talneto.LanraTix.Geology.Unity.Importers;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.Label;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTix.Platform.Unity.UIControl.PopUpPanels;
using Talneto.LanraTix.Platform.MRTK.UIControl.PopUpPanels.Textures;
using Talneto.LanraTixPlatform.Systems.Utilities.Collections;
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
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
            // The 3D grid: its full volume, slices, fences and faults, each a mesh of its own.
            var grid = prefabs.Grid3DPrefab.AddComponent<Grid3DGameComponent>();
            foreach (var f in typeof(Grid3DGameComponent).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                var part = new GameObject(f.Name);
                part.transform.SetParent(grid.transform, false);
                part.AddComponent<MeshFilter>();
                part.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
                f.SetValue(grid, part);
            }
            // The grid's time-step animation player, injected on waking as the grid's factory instantiates it plainly.
            prefabs.Grid3DPrefab.AddComponent<ZenAutoInjecter>();
            prefabs.Grid3DPrefab.AddComponent<Talneto.LanraTix.Platform.Systems.TimeAnimations.Grid3DPropertyTimeStepAnimationProvider>();
            // A core's label, injected on waking as the core's updater instantiates it plainly: its header and depth texts,
            // and the info part whose toggle opens the core's pop-up.
            var coreLabel = prefabs.WellCorePrefab;
            coreLabel.gameObject.AddComponent<ZenAutoInjecter>();
            coreLabel.HeaderText = Part<TMPro.TextMeshPro>(coreLabel, "Header");
            coreLabel.SubHeaderText = Part<TMPro.TextMeshPro>(coreLabel, "SubHeader");
            var info = coreLabel.LabelInfo = Part<WellCoreLabelInfoHelper>(coreLabel, "Info");
            info.Line = info.gameObject.AddComponent<LineRenderer>();
            info.DefaultPos = Part<Transform>(info, "DefaultPos").gameObject;
            info.LabelPos = Part<Transform>(info, "LabelPos").gameObject;
            info.m_wellCoreLabelHelper = coreLabel;
            Set(info, "m_originalParent", coreLabel.transform);
            Set(info, "m_popUpSpawnLocation", Part<Transform>(info, "PopUpSpawn"));
            var toggle = Part<UnityEngine.UI.Button>(info, "Toggle").gameObject.AddComponent<ToggleButtonHelper>();
            Set(info, "m_toggle", toggle);
            // The shared object that opens a core's pop-up on every client, the pop-up (title, depths, header buttons and the
            // grid of photos) and one photo part per image format (its mesh shows the photo).
            var popUpHolder = new GameObject("PopUpPrefabs");
            popUpHolder.SetActive(false);
            var synced = new GameObject("SyncedPopUp");
            synced.transform.SetParent(popUpHolder.transform, false);
            synced.AddComponent<Photon.Pun.PhotonView>();
            synced.AddComponent<PopUpNetDataInitializer>();
            Resources.Register("Photon/Prefabs/SyncedPopUp", synced);
            var popUp = new GameObject("WellCorePopUp");
            popUp.transform.SetParent(popUpHolder.transform, false);
            var popUpHelper = popUp.AddComponent<WellCorePopUpHelper>();
            popUpHelper.Background = Part<Transform>(popUpHelper, "Background").gameObject;
            popUpHelper.TitleText = Part<RectTransform>(popUpHelper, "Title").gameObject.AddComponent<TMPro.TextMeshPro>();
            popUpHelper.SubTitleText = Part<RectTransform>(popUpHelper, "SubTitle").gameObject.AddComponent<TMPro.TextMeshPro>();
            popUpHelper.HeaderButtons = Part<Transform>(popUpHelper, "HeaderButtons");
            popUpHelper.GridCollection = Part<LanraTixGridObjectCollection>(popUpHelper, "Grid");
            Set(popUpHelper, "m_faceTheCamera", popUp.AddComponent<FaceTheCamera>());
            Resources.Register(@"Prefabs\PopUps\WellCorePopUp", popUp);
            var assets = scriptables.scriptableObjects.OfType<AssetReferencesScriptable>().Single();
            assets.PopUpWellCoreAssets = Enum.GetValues<WellCoreImageFormat>().Select(format =>
            {
                var photo = new GameObject("PopUpCore" + format);
                photo.transform.SetParent(popUpHolder.transform, false);
                var photoHelper = photo.AddComponent<WellCoreTextureHelper>();
                photoHelper.MeshRenderer = Part<MeshRenderer>(Part<Transform>(photoHelper, "Mesh"), "Photo");
                photoHelper.MeshRenderer.sharedMaterial = new Material(Shader.Find("Standard"));
                photoHelper.MeshRenderer.gameObject.AddComponent<MeshFilter>();
                photoHelper.label = Part<TMPro.TextMeshPro>(photoHelper, "Label");
                var mediator = Part<ManipulationMediator>(photoHelper, "Manipulation");
                Set(mediator, "m_transformers", new List<CustomTransformer>());
                Set(photoHelper, "m_manipulationMediator", mediator);
                Set(photoHelper, "m_returnCoreButton", Part<UnityEngine.UI.Button>(photoHelper, "Return"));
                return new WellCoreAsset { WellCoreImageFormat = format, PopUpWellCoreAsset = photo };
            }).ToList();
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

        private static T Part<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }
    }
}
