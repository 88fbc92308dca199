using UnityEngine;

public class UniClipboard {

	static IBoard _board;

	/// <summary>
	/// Created lazily on first use, so on Android the Java class is looked up on the first clipboard call.
	/// </summary>
	static IBoard board {
		get {
			if (_board == null) {
				_board = Application.platform == RuntimePlatform.Android ? (IBoard) new AndroidBoard () : new EditorBoard ();
			}
			return _board;
		}
	}

	public static void SetText (string str) {
		Debug.Log ("SetText");
		board.SetText (str);
	}

	public static string GetText () {
		return board.GetText ();
	}
}

/// <summary>
/// Uses Unity's system copy buffer.
/// </summary>
class EditorBoard : IBoard {
	public void SetText (string str) {
		GUIUtility.systemCopyBuffer = str;
	}

	public string GetText () {
		return GUIUtility.systemCopyBuffer;
	}
}

class AndroidBoard : IBoard {
	/// <summary>
	/// Calls static Java methods setText and getText on this class.
	/// </summary>
	AndroidJavaClass cb = new AndroidJavaClass ("jp.ne.donuts.uniclipboard.Clipboard");

	public void SetText(string str) {
		Debug.Log ("Set Text At AndroidBoard: " + str);

		cb.CallStatic ("setText", str);
	}

	public string GetText() {
		return cb.CallStatic<string>("getText");
	}
}
