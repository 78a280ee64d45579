/*
 * A serializable sketch item that adds DX and DY values, both 10 by default.
 */
using Talneto.LanraTix.Platform.Core.Graphics;

namespace Talneto.LanraTix.Geology.Core.Sketch
{
    [System.Serializable]
    public class SketchArea : SketchItem
    {
        public double DX = 10;
        public double DY = 10;//y값

        public SketchArea(string name, Color color) : base(name, color)
        {
        }
    }
}
