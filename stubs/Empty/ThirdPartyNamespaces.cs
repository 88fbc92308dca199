// Stand-in for third-party namespaces that the game's files import but use nothing from (DOTween,
// I2 Localization, Fabric, ClockStone, LiteDB's Unity part, the Unity editor): a namespace of a
// referenced assembly only exists for `using` when it holds a type, so each holds one internal marker
// (named apart from the other stand-ins' markers, so two declarations of a namespace don't clash).
// Keep them otherwise empty: a type here (Sequence, Logger, Localization...) would clash with the game's own.
// SRF.Collections, GameDataEditor and EasyFileSave are in EmptySdkNamespaces/, Toast.Billing in Gamebase/.
namespace DG.Tweening { internal static class __ThirdPartyNamespaceMarker { } }
namespace I2 { internal static class __ThirdPartyNamespaceMarker { } }
namespace I2.Loc { internal static class __ThirdPartyNamespaceMarker { } }
namespace Fabric { internal static class __ThirdPartyNamespaceMarker { } }
namespace ClockStone { internal static class __ThirdPartyNamespaceMarker { } }
namespace LiteDB.Unity { internal static class __ThirdPartyNamespaceMarker { } }
namespace UnityEditor { internal static class __ThirdPartyNamespaceMarker { } }
