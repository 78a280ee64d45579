// Stand-in for the namespaces UnityEngine.AI, UnityEngine.Assertions, UnityEngine.PlayerLoop and UnityEngine.Serialization
// (Unity engine), which the code imports but whose types it doesn't use.
namespace UnityEngine.AI { internal static class Marker { } }
namespace UnityEngine.Assertions { internal static class Marker { } }
namespace UnityEngine.PlayerLoop { internal static class Marker { } }
namespace UnityEngine.Serialization { internal static class Marker { } }
