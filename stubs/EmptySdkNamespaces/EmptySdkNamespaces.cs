// Stand-in for third-party asset namespaces (SRDebugger's SRF, GameDataEditor, Easy File Save) that the game's files
// import without using anything from them. A namespace of a
// referenced assembly exists for `using` only when it holds a type, hence the internal marker in each.
namespace SRF.Collections { internal static class __NamespaceMarker { } }
namespace GameDataEditor { internal static class __NamespaceMarker { } }
namespace EasyFileSave { internal static class __NamespaceMarker { } }
