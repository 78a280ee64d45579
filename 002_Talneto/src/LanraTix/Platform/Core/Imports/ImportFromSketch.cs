using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Talneto.LanraTix.Geology.AR.Sketch;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Sketch;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Data;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Controllers;

namespace Talneto.LanraTix.Platform.Core.Imports
{
    /// <summary>
    /// Opens the sketch project: the sketch saved on this device is loaded into the sketch model, and its horizons,
    /// faults and wells are imported into the project as the ASCII text their importers read. The sketch's x stays x,
    /// its y becomes the depth (z); surfaces stand SketchManager.Width deep along y, wells in the middle of that width.
    /// </summary>
    public sealed class ImportFromSketch
    {
        private readonly ImportService m_importService;

        public ImportFromSketch(ImportService importService)
        {
            m_importService = importService;
        }

        public async Task<bool> ImportAsync(ProjectViewModel projectViewModel)
        {
            if (SketchModel.Instance == null)
            {
                new SketchModel(projectViewModel?.Name);
            }

            SketchModel.Instance.OnLoad();
            var model = SketchModel.Instance;
            var kinds = new (string Name, Type DataType, List<SketchItem> Items, Func<SketchItem, string> Text)[]
            {
                ("Horizons", typeof(Horizon), model.Horizons, SurfaceText),
                ("Faults", typeof(Fault), model.Faults, SurfaceText),
                ("Wells", typeof(WellBore), model.Wellbores, WellText),
            };
            foreach (var kind in kinds.Where(k => k.Items.Count > 0))
            {
                var content = string.Concat(kind.Items.Select(kind.Text));
                DataItem dataItem = new DataItem()
                {
                    Model = new ItemModel() { Id = (string)ItemId.NewItemId(), Name = kind.Name },
                    GetContentAsync = () => Task.FromResult(content),
                    DataType = kind.DataType
                };
                await m_importService.ImportItemsAsync(dataItem, projectViewModel.Item);
            }
            return true;
        }

        // One surface a sketch item: each of its lines a strip of two triangles a segment.
        private static string SurfaceText(SketchItem item)
        {
            var text = new StringBuilder($"OBJECT TSURFACE {item.Name}\n{ColorText("COLOR", item)}\nNODES\n");
            var triangles = new StringBuilder("TRIANGLES\n");
            var vertex = 0;
            foreach (var line in item.Lines)
            {
                for (var i = 0; i < line.Nodes.Count; i++, vertex += 2)
                {
                    text.Append(Invariant($"VRTX {line.Nodes[i].x} 0 {line.Nodes[i].y}\nVRTX {line.Nodes[i].x} {SketchManager.Width} {line.Nodes[i].y}\n"));
                    if (i > 0)
                        triangles.Append($"{vertex - 2} {vertex - 1} {vertex}\n{vertex - 1} {vertex + 1} {vertex}\n");
                }
            }
            return text.Append(triangles).ToString();
        }

        private static string WellText(SketchItem item)
        {
            var text = new StringBuilder($"OBJECT WELL {item.Name}\nTYPE XYZ\n{ColorText("COLORWB", item)} 255\n");
            foreach (var node in item.Lines.SelectMany(line => line.Nodes))
                text.Append(Invariant($"{node.x} {SketchManager.Width / 2} {node.y}\n"));
            return text.ToString();
        }

        private static string ColorText(string key, SketchItem item) => $"{key} {(int)(item.Color.Red * 255)} {(int)(item.Color.Green * 255)} {(int)(item.Color.Blue * 255)}";

        private static string Invariant(FormattableString text) => text.ToString(CultureInfo.InvariantCulture);
    }
}
