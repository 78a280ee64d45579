// Stand-in for Photon.Realtime.ReceiverGroup (Photon Realtime).
namespace Photon.Realtime
{
    public enum ReceiverGroup : byte { Others = 0, All = 1, MasterClient = 2 }
}
