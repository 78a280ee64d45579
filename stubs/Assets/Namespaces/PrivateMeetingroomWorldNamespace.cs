// Stand-in for the PrivateMeetingroom.Head.Scripts.Systems.World namespace (another project's meeting room), imported but not used by the code: it only has to exist.
namespace PrivateMeetingroom.Head.Scripts.Systems.World
{
    internal static class PrivateMeetingroomWorldNamespace { }
}
