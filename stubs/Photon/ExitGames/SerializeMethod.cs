// Stand-in for ExitGames.Client.Photon.SerializeMethod (Photon): writes a registered custom type to bytes.
namespace ExitGames.Client.Photon
{
    public delegate byte[] SerializeMethod(object customObject);
}
