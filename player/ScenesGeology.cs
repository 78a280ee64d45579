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
using Assets.Talneto.LanraTixPlatform.Installers;
using Talneto.LanraTix.Platform.Unity.UIControl;
using Talneto.LanraTix.Platform.Unity.UIControl.CanvasUtils;
using Talneto.LanraTix.Systems.ContextMenus;
using Talneto.LanraTixHead.Systems.ContextMenus;
using Talneto.LanraTixHead.Systems.UIAura.Scripts;
using Talneto.LanraTixPlatform.Systems.MenuPanels.GeoModelSettingsPanel;
using Talneto.LanraTixPlatform.Systems.ProjectExplorer;
using Talneto.LanraTixPlatform.Systems.ProjectExplorer.Inspector;
using Talneto.LanraTixPlatform.Systems.InputSystem;
using Talneto.LanraTixPlatform.Systems.InputSystem.ColorPicker;
using Talneto.LanraTixPlatform.Systems.InputSystem.CustomDropdown;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnlimitedScrollUI;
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
            // The geology prefabs, blank but for the mesh parts the item views fill (the mesh, its renderer and the collider the
            // user's ray picks the item by); kept under an inactive holder as assets are.
            var holder = new GameObject("GeologyPrefabs");
            holder.SetActive(false);
            var prefabs = scriptables.scriptableObjects.OfType<GeologyPrefabsConfiguration>().Single();
            foreach (var f in typeof(GeologyPrefabsConfiguration).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                var prefab = new GameObject(f.Name);
                prefab.transform.SetParent(holder.transform, false);
                prefab.AddComponent<MeshFilter>();
                prefab.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
                prefab.AddComponent<MeshCollider>();
                f.SetValue(prefabs, f.FieldType == typeof(GameObject) ? prefab : prefab.AddComponent(f.FieldType));
            }
            // The 3D grid: its full volume, slices, fences and faults, each a mesh and collider of its own, shown and hidden by
            // its transitioner as the grid's visibility flags say.
            var grid = prefabs.Grid3DPrefab.AddComponent<Grid3DGameComponent>();
            foreach (var f in typeof(Grid3DGameComponent).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                var part = new GameObject(f.Name);
                part.transform.SetParent(grid.transform, false);
                part.AddComponent<MeshFilter>();
                part.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
                part.AddComponent<MeshCollider>();
                part.AddComponent<GameObjectTransitioner>();
                f.SetValue(grid, part);
            }
            // The well's derrick keeps the scale its updater hands it.
            prefabs.DerrickPrefab.AddComponent<FixedScale>();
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
            // The well bore, injected on waking as its factory instantiates it plainly: its line and mesh, its name label, the
            // folders of its logs, cores and targets, and its drilling animation with a drill bit (a spinning child) and a
            // clipping sphere.
            var well = prefabs.WellBorePrefab;
            well.AddComponent<ZenAutoInjecter>();
            var wellParts = well.AddComponent<WellBoreBehaviour>();
            wellParts.lineRend = new GameObject("Line").AddComponent<LineRenderer>();
            wellParts.lineRend.transform.SetParent(well.transform, false);
            var wellName = Part<Talneto.LanraTixPlatform.Platform.Unity.UIControl.UIText.WellNameController>(well.transform, "Name");
            Set(wellName, "m_nameText", wellName.gameObject.AddComponent<TextMeshPro>());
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

        // The geology viewing parts of the sign-in scene: the item and grid context menus the menu service opens, the
        // project explorer (groups, their rows, the cloud-files lists) with the inspector's widgets for the selected item and
        // the geomodel settings, inside the project explorer panel.
        private static void BuildGeology(GameObject canvas, BaseInstaller baseInstaller)
        {
            var holder = new GameObject("GeologyUIPrefabs");
            holder.SetActive(false);
            var menus = baseInstaller.GetComponent<UIAuraInstaller>().Scriptables.scriptableObjects.OfType<ContextMenuHeadPrefabs>().Single();
            var item = ContextMenu<ContextMenuHead_GeoModelItem>(holder, "ContextMenuHead_GeoModelItem");
            MenuToggle<ContextMenuHead_GeoModelItem, GeoModelItemVisibilityToggle>(item.gameObject, "Visibility");
            MenuToggle<ContextMenuHead_GeoModelItem, GeoModelItemTransparencyToggle>(item.gameObject, "Transparency");
            MenuToggle<ContextMenuHead_GeoModelItem, GeoModelItemMeshToggle>(item.gameObject, "Mesh");
            SelectionPanel(MenuToggle<ContextMenuHead_GeoModelItem, GeoModelItemPropertyToggle>(item.gameObject, "Property"), holder);
            SelectionPanel(MenuToggle<ContextMenuHead_GeoModelItem, GeoModelWellBoreLogToggle>(item.gameObject, "WellBoreLogs"), holder);
            SelectionPanel(MenuToggle<ContextMenuHead_GeoModelItem, GeoModelLogLogToggle>(item.gameObject, "Logs"), holder);
            // The drilling animation of a well: play and clipping-sphere toggles, the MD and speed sliders and the MD text.
            var bar = Child(item.gameObject, "WellAnimation").AddComponent<WellAnimationControlBar>();
            Set(bar, "m_contextMenu", item);
            Set(bar, "m_playButton", ToggleButton(bar.gameObject, "Play"));
            Set(bar, "m_clippingSphereButton", ToggleButton(bar.gameObject, "ClippingSphere"));
            var md = Child(bar.gameObject, "MD").AddComponent<Slider>();
            md.gameObject.AddComponent<CanvasSliderHelper>();
            Set(bar, "m_playbackSlider", md);
            Set(bar, "m_speedSlider", Child(bar.gameObject, "Speed").AddComponent<Slider>());
            Set(bar, "m_nameTransform", item.transform.Find("Name").GetComponent<RectTransform>());
            Set(bar, "m_sliderValueText", Child(bar.gameObject, "MDText").AddComponent<TextMeshProUGUI>());
            menus.GeoModelBasicPrefab = item;

            // The grid's menu: the slice slider, the filter button with its panel (property and class rows made from row
            // prefabs, the filter switch, apply button and loading icon), the slice visibility and time-step animation toggles.
            var grid = ContextMenu<ContextMenuHead_Grid3D>(holder, "ContextMenuHead_Grid3D");
            grid.SliceSlider = Child(grid.gameObject, "Slider").AddComponent<Grid3DSliceSlider>();
            Set(grid.SliceSlider, "m_slider", grid.SliceSlider.gameObject.AddComponent<Slider>());
            var propertyRow = Child(holder, "GridFilterPropertyRow").AddComponent<GridFilterPropertyItem>();
            var classRow = Child(holder, "GridFilterClassRow").AddComponent<GridFilterPropertyClassItem>();
            foreach (var row in new MonoBehaviour[] { propertyRow, classRow })
            {
                Set(row, "m_divider", Child(row.gameObject, "Divider"));
                Set(row, "m_buttonText", Child(row.gameObject, "Text").AddComponent<TextMeshProUGUI>());
                Set(row, "m_propertyToggle", ToggleButton(row.gameObject, row == propertyRow ? "Filter" : "Toggle"));
                Set(row, "m_toggledImage", Child(row.gameObject, "Image").AddComponent<Image>());
            }
            Set(propertyRow, "m_propertySettingsToggle", ToggleButton(propertyRow.gameObject, "Classes"));
            Set(classRow, "m_colorIndicator", Child(classRow.gameObject, "Color").AddComponent<Image>());
            var filterPanel = Child(grid.gameObject, "FilterPanel");
            var filters = filterPanel.AddComponent<Grid3DFilteringMenu>();
            Set(filters, "m_gridFilterPropertyItem", propertyRow);
            Set(filters, "m_gridFilterPropertyClassItem", classRow);
            Set(filters, "m_propertyList", Child(filterPanel, "Properties").transform);
            Set(filters, "m_classesList", Child(filterPanel, "Classes").transform);
            Set(filters, "m_divider", Child(filterPanel, "Divider"));
            Set(filters, "m_enableFilterToggle", ToggleButton(filterPanel, "Enable"));
            Set(filters, "m_applyFilterBuytton", Child(filterPanel, "Apply").AddComponent<Button>());
            var loading = Child(filterPanel, "Loading");
            loading.SetActive(false);
            Set(filters, "m_loadingIcon", loading);
            var filterButton = MenuToggle<ContextMenuHead_Grid3D, Grid3DFilteringButton>(grid.gameObject, "Filter");
            Set(filterButton, "m_filteringMenu", filters);
            Set(filterButton, "m_canvasGroup", filterPanel.AddComponent<CanvasGroup>());
            Set(filterButton, "m_parent", filterButton.gameObject);
            MenuToggle<ContextMenuHead_Grid3D, Grid3DSliceVisibilityToggle>(grid.gameObject, "Visibility");
            MenuToggle<ContextMenuHead_Grid3D, TimeStepAnimationToolToggle>(grid.gameObject, "TimeStepAnimation");
            menus.Grid3DPrefab = grid;

            var panel = canvas.transform.Find("ProjectExplorer/ProjectExplorerPanel").gameObject;
            BuildExplorer(panel, holder, baseInstaller.GetComponent<FactoryInstaller>());
            BuildInspector(Child(panel, "Inspector"), canvas, holder);
            // The geomodel settings: vertical exaggeration (a dropdown, +/- 0.5 buttons and reset), the model's reset
            // buttons, and the lock and free-rotation toggles.
            var settings = Child(panel, "GeoModelSettingsPanel");
            var scale = Child(settings, "VerticalScale").AddComponent<VerticalScaleSetting>();
            Set(scale, "m_dropdown", Child(scale.gameObject, "Dropdown").AddComponent<TMP_Dropdown>());
            var value = Child(scale.gameObject, "Value").AddComponent<TextMeshProUGUI>();
            value.text = "1";
            Set(scale, "m_valueText", value);
            Set(scale, "m_valueCorrectionButtons", new[] { "0.5", "-0.5" }.Select(step =>
            {
                var button = Child(scale.gameObject, step).AddComponent<Button>();
                Child(button.gameObject, "Label").AddComponent<TextMeshProUGUI>().text = step;
                return button;
            }).ToList());
            Set(scale, "m_dropdownValues", new List<float> { 1, 2, 5 });
            Set(scale, "m_resetButton", Child(scale.gameObject, "ResetScale").AddComponent<Button>());
            var reset = Child(settings, "Reset").AddComponent<ResetGeomodelButtons>();
            foreach (var (field, name) in new[] { ("m_resetLocation", "ResetLocation"), ("m_resetRotation", "ResetRotation"), ("m_resetScale", "ResetModelScale") })
                Set(reset, field, Child(reset.gameObject, name).AddComponent<Button>());
            Set(Child(settings, "Lock").AddComponent<LockModelButton>(), "m_toggleButtonHelper", ToggleButton(settings, "LockToggle"));
            Set(Child(settings, "FreeRotate").AddComponent<FreeRotateButton>(), "m_toggleButtonHelper", ToggleButton(settings, "FreeRotateToggle"));
        }

        // A menu toggle's list to pick from (property or log names) made from a row prefab, and the button that expands it.
        private static void SelectionPanel(Component toggle, GameObject holder)
        {
            var row = Child(holder, toggle.name + "Row").AddComponent<ItemSelectionPanelItem>();
            Set(row, "m_textObject", Child(row.gameObject, "Text").AddComponent<TextMeshProUGUI>());
            Set(row, "m_button", row.gameObject.AddComponent<Button>());
            Set(row, "m_selectionIndicator", Child(row.gameObject, "Selected"));
            Set(row, "m_divider", Child(row.gameObject, "Divider"));
            var list = Child(toggle.gameObject, "Selection");
            var panel = list.AddComponent<ItemSelectionPanel>();
            Set(panel, "m_itemPrefab", row);
            Set(panel, "m_itemsParent", Child(list, "Items").transform);
            Set(toggle, "m_propertySelectionPanel", panel);
            var expand = toggle.gameObject.AddComponent<ExpandPanelButton>();
            var button = Child(toggle.gameObject, "Expand");
            button.AddComponent<Button>();
            Set(expand, "m_expandButton", button.AddComponent<ContextMenuButtonUI>());
            Set(expand, "m_expandIcon", Child(button, "Icon").GetComponent<RectTransform>());
            Set(expand, "m_panelToExpand", list);
            var hover = toggle.gameObject.AddComponent<HoverTargetHandler>();
            Set(hover, "m_hoverTarget", toggle.gameObject);
            Set(expand, "m_hoverTargetHandler", hover);
            Set(toggle, "m_expandPanelButton", expand);
        }

        // The explorer: its groups (an admin row each, its items' list with a row prefab), the cloud-files groups and their
        // lists of files, the refresh toggle and the search bar; the factories' prefabs are the scene's factory installer's.
        private static void BuildExplorer(GameObject panel, GameObject holder, FactoryInstaller factories)
        {
            var explorerGo = Child(panel, "Explorer");
            var explorer = explorerGo.AddComponent<Explorer>();
            Set(explorer, "m_toggleButtonHelper", ToggleButton(explorerGo, "Refresh"));
            Set(explorer, "m_adminParent", Child(Child(explorerGo, "Groups"), "Content").transform);
            Set(explorer, "m_fileAdminParent", Child(Child(explorerGo, "Files"), "Content").transform);
            Set(explorer, "m_viewModelCollectionParent", Child(explorerGo, "Lists").transform);
            Set(explorer, "m_noItemsText", Child(explorerGo, "NoItems").AddComponent<TextMeshProUGUI>().transform);
            Set(Child(explorerGo, "Search").AddComponent<ExplorerSearchBar>(), "m_inputField", Child(explorerGo, "SearchInput").AddComponent<TMP_InputField>());

            void Row(MonoBehaviour row)
            {
                Set(row, "m_adminName", Child(row.gameObject, "Name").AddComponent<TextMeshProUGUI>());
                Set(row, "m_visibilityToggle", ToggleButton(row.gameObject, "Visibility"));
                Set(row, "m_itemToggle", ToggleButton(row.gameObject, "Item"));
            }
            var admin = Child(holder, "CollapsableAdmin").AddComponent<CollapsableAdmin>();
            Row(admin);
            Set(admin, "m_viewModelParent", Child(admin.gameObject, "ViewModels").transform);
            Set(admin, "m_list", Child(admin.gameObject, "List"));
            Set(factories, "m_collapsableAdmin", admin);
            var viewModel = Child(holder, "CollapsableViewModel").AddComponent<CollapsableViewModel>();
            Row(viewModel);
            Set(viewModel, "m_viewModelParent", Child(viewModel.gameObject, "ViewModels").transform);
            Set(viewModel, "m_expandButton", Child(viewModel.gameObject, "Expand"));
            Set(factories, "m_collapsableViewModel", viewModel);
            var cell = Child(holder, "ViewModelExplorerItem").AddComponent<ViewModelExplorerItem>();
            Row(cell);
            Set(cell, "m_colorImage", Child(cell.gameObject, "Color").AddComponent<Image>());
            Set(factories, "m_viewModelItem", cell);
            var collection = Child(holder, "ViewModelCollection").AddComponent<ViewModelCollection>();
            Set(collection, "m_gridUnlimitedScroller", Child(collection.gameObject, "Grid").AddComponent<GridUnlimitedScroller>());
            Set(collection, "m_cellPrefab", cell.gameObject);
            Set(collection, "m_showAllButton", Child(collection.gameObject, "ShowAll").AddComponent<Button>());
            Set(collection, "m_hideAllButton", Child(collection.gameObject, "HideAll").AddComponent<Button>());
            Set(factories, "m_viewModelCollection", collection);

            var entry = Child(holder, "FileAdminEntry").AddComponent<FileAdminEntry>();
            Set(entry, "m_titleText", Child(entry.gameObject, "Title").AddComponent<TextMeshProUGUI>());
            Set(entry, "m_toggleButtonHelper", ToggleButton(entry.gameObject, "Item"));
            Set(entry, "m_contentParent", Child(entry.gameObject, "Content").transform);
            Set(entry, "m_toggleButton", Child(entry.gameObject, "Expand"));
            Set(factories, "m_fileAdminEntry", entry);
            var file = Child(holder, "CloudFileExplorerItem");
            file.AddComponent<Button>();
            Set(file.AddComponent<ToggleButtonHelper>().gameObject.AddComponent<CloudFileExplorerItem>(), "m_toggleButtonHelper", file.GetComponent<ToggleButtonHelper>());
            Set(file.GetComponent<CloudFileExplorerItem>(), "m_itemToggle", ToggleButton(file, "Open"));
            Set(file.GetComponent<CloudFileExplorerItem>(), "m_titleText", Child(file, "Title").AddComponent<TextMeshProUGUI>());
            var files = Child(holder, "CloudItemCollection").AddComponent<CloudItemCollection>();
            Set(files, "m_gridUnlimitedScroller", Child(files.gameObject, "Grid").AddComponent<GridUnlimitedScroller>());
            Set(files, "m_cellPrefab", file);
            Set(factories, "m_cloudItemCollection", files);
        }

        // The inspector's widgets for the item selected in the explorer: its colour (a swatch and the button that opens the
        // colour picker on it), its property, the colour set of the property or of a log set (each with the button that opens
        // the colour-set dropdown on its row), a log set's display range fields (minimum and maximum, each with its reset
        // button and the set's own bound), contours and contour steps, a seismic cube's inline, crossline and time slices
        // and a grid's I, J and K slices (a toggle, and the slider in a row of its own); and the floating colour picker and
        // dropdown panels those buttons open, on the canvas.
        private static void BuildInspector(GameObject inspector, GameObject canvas, GameObject holder)
        {
            var color = Child(inspector, "Color").AddComponent<InspectorColor>();
            var swatch = Child(color.gameObject, "ColorImage").AddComponent<Image>();
            Set(color, "m_colorImage", swatch);
            var picker = color.gameObject.AddComponent<ColorPickerRequester>();
            Set(picker, "m_button", Child(color.gameObject, "ColorButton").AddComponent<Button>());
            Set(picker, "m_colorImage", swatch);
            Set(Child(inspector, "Property").AddComponent<InspectorProperty>(), "m_dropdown", Child(inspector, "PropertyDropdown").AddComponent<TMP_Dropdown>());
            ColorSetDropdown(Child(inspector, "ColorSet").AddComponent<InspectorColorSet>(), Child(inspector, "ColorSetImage").AddComponent<Image>());
            var setsColorSet = Child(inspector, "SetsColorSet").AddComponent<InspectorSetsColorSet>();
            ColorSetDropdown(setsColorSet, Child(inspector, "SetsColorSetImage").AddComponent<Image>());
            var setsRange = Child(inspector, "SetsDisplayRange").AddComponent<InspectorSetsColorSetDisplayRangeInputs>();
            foreach (var end in new[] { "Min", "Max" })
            {
                Set(setsRange, $"m_{end.ToLower()}InputField", Child(setsRange.gameObject, end + "Input").AddComponent<TMP_InputField>());
                Set(setsRange, $"m_{end.ToLower()}InputFieldReset", Child(setsRange.gameObject, end + "Reset").AddComponent<Button>());
                Set(setsRange, $"m_{end.ToLower()}PropTag", Child(setsRange.gameObject, end + "Tag").AddComponent<TextMeshProUGUI>());
            }
            var contours = Child(inspector, "Contours").AddComponent<InspectorPropertyToggle>();
            Set(contours, "m_propertyName", "Contours");
            Set(contours, "m_toggleButtonHelper", ToggleButton(inspector, "ContoursToggle"));
            Set(Child(inspector, "ContouringSteps").AddComponent<InspectorContouringSteps>(), "m_tmpInputField", Child(inspector, "StepsInput").AddComponent<TMP_InputField>());
            foreach (var (type, name, axis) in new[] { (typeof(SeismicValueWithToggle), "Inline", "I"), (typeof(SeismicValueWithToggle), "Crossline", "J"), (typeof(SeismicValueWithToggle), "Timeslice", "K"),
                         (typeof(GridSliderWithToggle), "GridI", "I"), (typeof(GridSliderWithToggle), "GridJ", "J"), (typeof(GridSliderWithToggle), "GridK", "K") })
            {
                var row = Child(inspector, name).AddComponent(type);
                Set(row, "m_sliderPropertyName", axis);
                Set(row, "m_togglePropertyName", "Show" + axis);
                Set(row, "m_toggleButtonHelper", ToggleButton(row.gameObject, "Toggle"));
                Set(row, "m_slider", Child(Child(row.gameObject, "SliderRow"), "Slider").AddComponent<Slider>());
                Set(row, "m_sliderMinText", Child(row.gameObject, "Min").AddComponent<TextMeshProUGUI>());
                Set(row, "m_sliderMaxText", Child(row.gameObject, "Max").AddComponent<TextMeshProUGUI>());
            }

            var colorPicker = FloatingPanel<ColorPickerPanel>(canvas, "ColorPickerPanel");
            Set(colorPicker, "m_colorPicker", Child(colorPicker.gameObject, "Picker").AddComponent<HSVPicker.ColorPicker>());
            var dropdown = FloatingPanel<DropdownInputPanel>(canvas, "DropdownInputPanel");
            Set(dropdown, "m_parent", Child(dropdown.gameObject, "Options").transform);
            var option = Child(holder, "CustomDropdownButton").AddComponent<CustomDropdownButton>();
            Set(option, "m_image", Child(option.gameObject, "Image").AddComponent<Image>());
            Set(option, "m_title", Child(option.gameObject, "Title").AddComponent<TextMeshProUGUI>());
            Set(option, "m_toggleButtonHelper", ToggleButton(option.gameObject, "Toggle"));
            Set(dropdown, "m_buttonPrefab", option);
        }

        // A colour-set row's preview image and the button that opens the colour-set dropdown, the row its options' source.
        private static void ColorSetDropdown(MonoBehaviour row, Image image)
        {
            Set(row, "m_colorSetImage", image);
            var requester = row.gameObject.AddComponent<ButtonFloatingPanelRequester>();
            Set(requester, "m_panelType", FloatingPanelType.CustomDropdown);
            Set(requester, "m_button", Child(row.gameObject, "ColorSetButton").AddComponent<Button>());
            Set(requester, "m_transformToActOn", row.GetComponent<RectTransform>());
        }

        // A floating input panel, hidden until requested: its size follows its requester's, its panel hangs from it.
        private static T FloatingPanel<T>(GameObject canvas, string name) where T : FloatingInputPanel
        {
            var panel = Child(canvas, name).AddComponent<T>();
            Set(panel, "m_canvas", panel.GetComponent<RectTransform>());
            Set(panel, "m_panelCanvas", Child(panel.gameObject, "Panel").GetComponent<RectTransform>());
            Set(panel, "m_closeButton", Child(panel.gameObject, "Close").AddComponent<Button>());
            return panel;
        }

        private static T Part<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }
    }
}
