// Stand-in for ExitGames.Client.Photon.DebugLevel (Photon): log levels.
namespace ExitGames.Client.Photon
{
    public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }
}
