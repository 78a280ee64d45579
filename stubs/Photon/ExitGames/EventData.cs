// Stand-in for ExitGames.Client.Photon.EventData (Photon): a received event.
namespace ExitGames.Client.Photon
{
    public class EventData
    {
        public byte Code;
        public object CustomData;
    }
}
