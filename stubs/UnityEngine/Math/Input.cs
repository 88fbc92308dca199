// Stand-in for the Unity engine (UnityEngine): Input fed by the host (one pointer, standing for
// the mouse and a single touch, and key presses), Touch, Event (the key of the current frame),
// GUIUtility (an in-memory clipboard) and LayerMask (a fixed layer table).
// Host events queue up and are applied one per frame, so a press and its release are seen on
// different frames: GetMouseButtonDown/GetKeyDown hold on the frame of the press, GetMouseButtonUp
// /GetKeyUp on the frame of the release; a key fed by HostKey is held for one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		struct HostEvent { public bool isKey; public KeyCode key; public Vector3 pos; public bool down; }

		static readonly object gate = new object();
		static readonly Queue<HostEvent> queue = new Queue<HostEvent>();
		static bool appliedThisFrame;
		static bool endedThisFrame;
		static Vector3 pointer, pointerLastFrame;
		static bool pressed, pressedDown, pressedUp;
		static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		internal static KeyCode frameKey = KeyCode.None;

		static Input()
		{
			EngineHost.FrameStarted += () => { lock (gate) endedThisFrame = false; };
			EngineHost.FrameEnded += EndFrame;
		}

		// ---- host API (the start program and tests) ----
		public static void HostPointer(Vector3 screenPos, bool down) => Feed(new HostEvent { pos = screenPos, down = down });
		public static void HostKey(KeyCode key)
		{
			// A native view over the game (an SDK's web view) takes the back key while it is open.
			if (key == KeyCode.Escape && NativeBack != null) NativeBack();
			else Feed(new HostEvent { isKey = true, key = key });
		}
		internal static Action NativeBack;

		static void Feed(HostEvent e)
		{
			lock (gate)
			{
				if (!appliedThisFrame && queue.Count == 0) Apply(e);
				else queue.Enqueue(e);
			}
		}

		static void Apply(HostEvent e)
		{
			appliedThisFrame = true;
			if (e.isKey)
			{
				keysDown.Add(e.key); keysHeld.Add(e.key); frameKey = e.key;
				return;
			}
			if (e.down && !pressed) { pressed = true; pressedDown = true; pointerLastFrame = e.pos; }
			else if (!e.down && pressed) { pressed = false; pressedUp = true; }
			pointer = e.pos;
		}

		// Called at the end of every frame (subscribed to the player loop's FrameEnded); a second
		// call before the next frame starts does nothing.
		internal static void EndFrame()
		{
			lock (gate)
			{
				if (endedThisFrame) return;
				endedThisFrame = true;
				pressedDown = pressedUp = false;
				pointerLastFrame = pointer;
				keysDown.Clear();
				keysUp.Clear();
				keysUp.UnionWith(keysHeld);
				keysHeld.Clear();
				frameKey = KeyCode.None;
				appliedThisFrame = false;
				if (queue.Count > 0) Apply(queue.Dequeue());
			}
		}

		internal static void Reset()
		{
			lock (gate)
			{
				queue.Clear();
				appliedThisFrame = false; endedThisFrame = false;
				pointer = pointerLastFrame = Vector3.zero;
				pressed = pressedDown = pressedUp = false;
				keysHeld.Clear(); keysDown.Clear(); keysUp.Clear();
				frameKey = KeyCode.None;
				multiTouchEnabled = true;
				NativeBack = null;
			}
		}

		// ---- Unity API ----
		public static Vector3 mousePosition { get { lock (gate) return pointer; } }
		public static bool mousePresent => true;
		public static bool touchSupported => true;
		public static bool multiTouchEnabled { get; set; } = true;

		public static bool GetMouseButton(int button) { lock (gate) return button == 0 && (pressed || pressedDown); }
		public static bool GetMouseButtonDown(int button) { lock (gate) return button == 0 && pressedDown; }
		public static bool GetMouseButtonUp(int button) { lock (gate) return button == 0 && pressedUp; }

		public static bool GetKey(KeyCode key) { lock (gate) return keysHeld.Contains(key) || MouseKey(key, pressed); }
		public static bool GetKeyDown(KeyCode key) { lock (gate) return keysDown.Contains(key) || MouseKey(key, pressedDown); }
		public static bool GetKeyUp(KeyCode key) { lock (gate) return keysUp.Contains(key) || MouseKey(key, pressedUp); }
		public static bool anyKey { get { lock (gate) return keysHeld.Count > 0 || pressed; } }
		public static bool anyKeyDown { get { lock (gate) return keysDown.Count > 0 || pressedDown; } }
		static bool MouseKey(KeyCode key, bool state) => key == KeyCode.Mouse0 && state;

		// The pointer is also one touch while pressed and on the frame of its release.
		public static int touchCount { get { lock (gate) return pressed || pressedUp ? 1 : 0; } }
		public static Touch GetTouch(int index)
		{
			lock (gate)
			{
				if (index != 0 || !(pressed || pressedUp)) throw new ArgumentException("Index out of bounds.");
				TouchPhase phase = pressedDown ? TouchPhase.Began : pressedUp ? TouchPhase.Ended
					: pointer != pointerLastFrame ? TouchPhase.Moved : TouchPhase.Stationary;
				Vector2 pos = pointer, last = pointerLastFrame;
				return new Touch { fingerId = 0, position = pos, rawPosition = pos, deltaPosition = pos - last,
					deltaTime = Time.deltaTime, tapCount = 1, phase = phase };
			}
		}
		public static Touch[] touches => touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) };
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8, Ignore = 11, Used = 12 }

	// The GUI event of the current frame: a key down when the host pressed a key this frame,
	// otherwise a mouse event for the pointer's press or release, otherwise a repaint.
	public sealed class Event
	{
		public EventType type { get; set; }
		public KeyCode keyCode { get; set; }
		public char character { get; set; }
		public Vector2 mousePosition { get; set; }
		public int button { get; set; }
		public int clickCount { get; set; }
		public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
		public bool isMouse => type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag;
		public void Use() { type = EventType.Used; }

		public static Event current
		{
			get
			{
				var pos = Input.mousePosition;
				var e = new Event { mousePosition = new Vector2(pos.x, Screen.height - pos.y) };
				KeyCode k = Input.frameKey;
				if (k != KeyCode.None)
				{
					e.type = EventType.KeyDown; e.keyCode = k;
					e.character = (int)k >= 32 && (int)k < 127 ? (char)k : '\0';
				}
				else if (Input.GetMouseButtonDown(0)) { e.type = EventType.MouseDown; e.clickCount = 1; }
				else if (Input.GetMouseButtonUp(0)) { e.type = EventType.MouseUp; e.clickCount = 1; }
				else e.type = EventType.Repaint;
				return e;
			}
		}
	}

	public class GUIUtility
	{
		static string copyBuffer = "";
		public static string systemCopyBuffer { get => copyBuffer; set => copyBuffer = value ?? ""; }
	}

	[Serializable]
	public struct LayerMask
	{
		[SerializeField] int m_Mask;

		// Unity's built-in layers and the project's named layers the game asks for.
		static readonly string[] names = BuildNames();
		static string[] BuildNames()
		{
			var n = new string[32];
			n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
			n[8] = "GamePopup"; n[9] = "Loading";
			return n;
		}

		public int value { get => m_Mask; set => m_Mask = value; }
		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

		public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] ?? "" : "";
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < 32; i++) if (names[i] != null && names[i] == layerName) return i;
			return -1;
		}
		public static int GetMask(params string[] layerNames)
		{
			if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
			int mask = 0;
			foreach (var name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
