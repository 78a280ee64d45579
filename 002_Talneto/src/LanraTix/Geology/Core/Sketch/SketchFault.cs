/*
 * A serializable SketchSurface subtype that only passes its name and color on.
 */
using Talneto.LanraTix.Platform.Core.Graphics;

namespace Talneto.LanraTix.Geology.Core.Sketch
{
    [System.Serializable]
    public class SketchFault : SketchSurface
    {
        public SketchFault(string name, Color color) : base(name, color)
        {
        }
    }
}
