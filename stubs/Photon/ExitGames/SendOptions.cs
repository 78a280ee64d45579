// Stand-in for ExitGames.Client.Photon.SendOptions (Photon): how an event is sent.
namespace ExitGames.Client.Photon
{
    public struct SendOptions
    {
        public static readonly SendOptions SendReliable = new SendOptions { Reliability = true };
        public bool Reliability;
    }
}
