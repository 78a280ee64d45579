// Stand-in for Photon.Voice.OpusCodec (Photon Voice 2): the codec's frame durations.
namespace Photon.Voice
{
    public static class OpusCodec
    {
        public enum FrameDuration { Frame2dot5ms = 2500, Frame5ms = 5000, Frame10ms = 10000, Frame20ms = 20000, Frame40ms = 40000, Frame60ms = 60000 }
    }
}
