/*
 * A named, colored sketch entry that owns a list of SketchLine polylines. Both AddLine overloads
 * name the line after the item plus the current line count before adding, so the first line added
 * to item "F" is "F 0" and the next "F 1". CreateLine builds a detached line called "new line"
 * that is not added to Lines.
 */
using Talneto.LanraTix.Platform.Core.Graphics;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Color = Talneto.LanraTix.Platform.Core.Graphics.Color;

namespace Talneto.LanraTix.Geology.Core.Sketch
{
    [System.Serializable]
    public class SketchItem
    {
        public string Name { get; set; }
        public Color Color { get; set; }

        public List<SketchLine> Lines { get; set; }

        public SketchItem(string name, Color color)
        {
            Name = name;
            Color = color;
            Lines = new List<SketchLine>();
        }

        public SketchLine AddLine(List<Vector3> nodes)
        {
            int i = Lines.Count;
            // The node list is copied with ToList, so later changes to the caller's list do not
            // reach the line.
            var line = new SketchLine(Name + " " + i)
            {
                Nodes = nodes.ToList()
            };
            Lines.Add(line);

            return line;
        }

        public SketchLine AddLine(SketchLine line)
        {
            int i = Lines.Count;
            // The passed line is renamed in place, so the caller's reference sees the new name.
            line.Name = Name + " " + i;
            Lines.Add(line);

            return line;
        }

        public SketchLine CreateLine(List<Vector3> nodes)
        {
            return new SketchLine("new line")
            {
                Nodes = nodes.ToList()
            };
        }
    }
}
