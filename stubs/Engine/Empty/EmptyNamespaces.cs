// Stand-in for packages that the game's scripts name only in `using` lines (DOTween, SuperScrollView, Simple Waypoint
// System, MiniJSON, SQLite4Unity3d, Unity's 2D sprite package). A namespace exists in an assembly only through a type,
// so each holds one internal marker type.
namespace DG.Tweening { internal static class NamespaceMarker { } }
namespace SuperScrollView { internal static class NamespaceMarker { } }
namespace SWS { internal static class NamespaceMarker { } }
namespace MiniJSON { internal static class NamespaceMarker { } }
namespace SQLite4Unity3d { internal static class NamespaceMarker { } }
namespace UnityEngine.U2D { internal static class NamespaceMarker { } }
