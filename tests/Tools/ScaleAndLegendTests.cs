using System.Collections.Generic;
using System.Linq;
using Assets.Talneto.LanraTix.Platform.Unity.UIControl.Tools;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.MRTK.Tools;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Objects.Accessors;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts;
using Talneto.LanraTixPlatform.Geology.Unity.Tools.ColorsetLegend;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static global::Player.Scenes;

namespace Tests.Tools
{
    public class ScaleAndLegendTests
    {
        static ColorsetLegendTick Tick(Transform parent)
        {
            var go = new GameObject("Tick");
            go.transform.SetParent(parent);
            var tick = go.AddComponent<ColorsetLegendTick>();
            Set(tick, "m_valueText", go.AddComponent<TextMeshProUGUI>());
            return tick;
        }

        static string Text(Component c) => c.GetComponent<TMP_Text>().text;

        [Fact]
        public void TheScaleBarShowsOneToTheRealWorldLengthOfAUnit()
        {
            using var scene = new ToolScene();
            scene.Collection(Vector3.one * 0.001f);
            var ticks = new List<ColorsetLegendTick>();
            TMP_Text label = null;
            var tool = scene.Make("ScaleTool", go =>
            {
                var toolObject = new GameObject("Bar");
                toolObject.transform.SetParent(go.transform);
                toolObject.transform.position = new Vector3(0, 1, 0);
                toolObject.SetActive(false);
                var scale = go.AddComponent<ScaleTool>();
                Set(scale, "m_toolObject", toolObject);
                Set(scale, "m_anchor", go.transform);
                Set(scale, "m_scaleText", label = toolObject.AddComponent<TextMeshProUGUI>());
                for (var i = 0; i < 3; i++) ticks.Add(Tick(toolObject.transform));
                Set(scale, "m_ticks", ticks);
            });
            scene.HandMenuToggle<ScaleToolButton>().onClick.Invoke();
            EngineLoop.RunFrame();

            var units = scene.Resolve<IUnitSystemService>();
            Assert.True(tool.GetComponent<ScaleTool>().ToolObject.activeSelf);
            Assert.Equal($"{units.ToDisplayString(1, "Depth")} : {units.ToDisplayString(1000, "Depth")}", label.text);
            Assert.Equal(new[] { 0f, 500f, 1000f }.Select(v => units.ToDisplayString(v, "Depth", v < 100 ? 2 : 0)), ticks.Select(Text));
        }

        [Fact]
        public void TheLegendShowsTheRangeOfTheSelectedItemsProperty()
        {
            using var scene = new ToolScene();
            var collection = scene.Collection(Vector3.one);
            var horizon = new Horizon(new ItemId("H1")) { Name = "Top Reservoir" };
            horizon.AddProperty(new Property(new ItemId("H1/P"), new ValuesPropertyAccessor(new[] { 100f, 250f, 300f }), JewelPropertyTemplate.Depth) { Name = "Depth" });
            var connection = scene.Item<HorizonViewModelConnection>(horizon, collection.transform);
            connection.ViewModel.SetSelectedProperty("Depth");

            var ticks = new GameObject("Ticks", typeof(RectTransform));
            Tick(ticks.transform);
            GameObject legendObject = null;
            scene.Make("Legend", go =>
            {
                legendObject = new GameObject("LegendPanel");
                legendObject.transform.SetParent(go.transform);
                var legend = go.AddComponent<ColorsetLegend>();
                Set(legend, "m_itemName", new GameObject("Item").AddComponent<TextMeshProUGUI>());
                Set(legend, "m_propertyName", new GameObject("Property").AddComponent<TextMeshProUGUI>());
                Set(legend, "m_closeButton", new GameObject("Close").AddComponent<Button>());
                Set(legend, "m_legendCanvasGroup", go.AddComponent<CanvasGroup>());
                Set(legend, "m_legendLayoutElement", go.AddComponent<LayoutElement>());
                var bar = new GameObject("Bar", typeof(RectTransform)).AddComponent<NonDiscreteLegend>();
                bar.transform.SetParent(go.transform);
                bar.RectTransform = bar.GetComponent<RectTransform>();
                Set(bar, "m_rawImage", bar.gameObject.AddComponent<RawImage>());
                Set(bar, "m_floatingTick", Tick(bar.transform));
                Set(bar, "m_tickPrefab", Tick(go.transform).transform);
                Set(bar, "m_tickCollection", ticks.GetComponent<RectTransform>());
                Set(legend, "m_nonDiscreteLegend", bar);
                var tool = go.AddComponent<ColorsetLegendTool>();
                Set(tool, "m_colorSetLegendTool", legendObject);
                Set(tool, "m_colorSetLegend", legend);
            });
            scene.HandMenuToggle<LegendToolButton>().onClick.Invoke();
            Assert.True(scene.Resolve<ILegendService>().LegendVisible && legendObject.activeSelf);

            scene.Resolve<ISelectHoverService>().SetSelection(connection.GetComponent<Talneto.LanraTix.Platform.Unity.Selection.Selectable>());
            EngineLoop.Run(60);

            var units = scene.Resolve<IUnitSystemService>();
            Assert.Equal("H1", scene.Resolve<ILegendService>().ItemViewModel);
            Assert.Equal("Depth", GameObject.Find("Property").GetComponent<TMP_Text>().text);
            var values = ticks.GetComponentsInChildren<ColorsetLegendTick>().Select(Text).ToList();
            Assert.Equal(6, values.Count);
            Assert.Equal(units.ToDisplayString(300f, "Depth"), values[0]);
            Assert.Equal(units.ToDisplayString(100f, "Depth"), values[5]);
        }
    }
}
