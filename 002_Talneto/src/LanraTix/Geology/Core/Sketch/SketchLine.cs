/*
 * A named polyline of Unity Vector3 nodes; the constructor starts Nodes as an empty list rather
 * than null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Sketch
{
    [System.Serializable]
    public class SketchLine
    {
        public string Name { get; set; }

        public List<Vector3> Nodes { get; set; }

        public SketchLine(string name)
        {
            Name = name;
            Nodes = new List<Vector3>();
        }
    }
}
