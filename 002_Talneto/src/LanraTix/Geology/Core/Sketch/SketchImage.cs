/*
 * Holds image bytes with a scale, and a fixed 100 pixels per unit; Clear resets scale to 1 and
 * drops the bytes, while SetImage replaces both together.
 */
namespace Talneto.LanraTix.Geology.Core.Sketch
{
    [System.Serializable]
    public class SketchImage
    {
        public float Scale { get; set; } = 1;
        public float PixelsPerUnit => 100;

        public byte[] Image { get; set; }

        public void Clear()
        {
            Scale = 1;
            Image = null;
        }

        public void SetImage(byte[] encodeToPng, float scale)
        {
            Image = encodeToPng;
            Scale = scale;
        }
    }
}
