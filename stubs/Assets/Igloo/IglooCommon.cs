// Stand-in for the Igloo.Common namespace (Igloo Toolkit), imported but not used by the code.
namespace Igloo.Common
{
    internal static class IglooCommon { }
}
