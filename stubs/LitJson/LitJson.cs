// Stand-in for LitJson: the game's files import the namespace but use nothing from it (the JSON work they do goes
// through MiniJSON and the Toast copy, Toast.Gamebase.LitJson).
namespace LitJson
{
	// A namespace of a referenced assembly exists for `using` only when it holds a type.
	internal static class __NamespaceMarker { }
}
