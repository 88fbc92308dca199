// Stand-in for the Unity engine: namespaces the game's files import but use nothing from. A namespace
// of a referenced assembly only exists for `using` when it holds a type, so each holds one internal
// marker (UnityEditor is in stubs/Empty).
namespace UnityEngine.UI { internal static class __EngineNamespaceMarker { } }
namespace UnityEngine.Assertions { internal static class __EngineNamespaceMarker { } }
namespace UnityEngine.Serialization { internal static class __EngineNamespaceMarker { } }
namespace UnityEngine.Profiling { internal static class __EngineNamespaceMarker { } }
namespace UnityEngine.EventSystems { internal static class __EngineNamespaceMarker { } }
namespace UnityEngine.SocialPlatforms.GameCenter { internal static class __EngineNamespaceMarker { } }
