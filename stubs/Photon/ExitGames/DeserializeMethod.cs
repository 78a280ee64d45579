// Stand-in for ExitGames.Client.Photon.DeserializeMethod (Photon): reads a registered custom type from bytes.
namespace ExitGames.Client.Photon
{
    public delegate object DeserializeMethod(byte[] serializedCustomObject);
}
