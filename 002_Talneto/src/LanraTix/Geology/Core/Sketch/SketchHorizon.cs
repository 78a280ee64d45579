/*
 * A serializable SketchSurface subtype that only forwards its name and color to the base.
 */
using Talneto.LanraTix.Platform.Core.Graphics;

namespace Talneto.LanraTix.Geology.Core.Sketch
{
    [System.Serializable]
    public class SketchHorizon : SketchSurface
    {
        public SketchHorizon(string name, Color color) : base(name, color)
        {
        }
    }
}
