// The typed lines of the start, which stand for the device (see README): click NAME, drag NAME1 NAME2,
// type NAME TEXT, back, wait SECONDS, dump, console LINE, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Player
{
	public class Device
	{
		public void Run(string line)
		{
			string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			string rest = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "wait":
					Wait(float.Parse(rest, CultureInfo.InvariantCulture));
					break;
				case "click":
					// A tap on the object. A button (what the dump marks [NAME]) takes the touch, as its collider does on
					// a device: NGUI sends it its press and click, tk2d its click, and the board below sees no release
					// after the click. Anything else is a tap of the screen there: the pointer goes down on it and comes
					// up a frame later (what the scripts that read the touch see), and NGUI sends the object its click.
					var target = Find(rest);
					if (!Clickable(target))
					{
						var at = ScreenOf(target);
						Input.HostPointer(at, true);
						Input.HostPointer(at, false);
					}
					UICamera.HostClick(target);
					target.GetComponent<tk2dUIItem>()?.SimulateClick();
					break;
				case "drag":
					string[] names = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					Drag(Find(names[0]), Find(names[1]));
					break;
				case "type":
					string[] parts = rest.Split(' ', 2);
					UIInput.HostType(Find(parts[0]), parts.Length > 1 ? parts[1] : "");
					break;
				case "back":
					Input.HostKey(KeyCode.Escape);
					EngineHost.Step();
					break;
				case "dump":
					Console.Write(Dump());
					break;
				case "console":
					Console.WriteLine(Consoles.Run(rest));
					break;
				default:
					Console.WriteLine("player: unknown line: " + line);
					break;
			}
		}

		// Frames at the device's pace: a frame takes its step of real time, so that the server's answers arrive
		// within the game's own timeouts as they would on a device.
		public static void Wait(float seconds)
		{
			var clock = System.Diagnostics.Stopwatch.StartNew();
			int frames = (int)Math.Ceiling(seconds / EngineHost.FrameStep - 1e-4);
			for (int i = 1; i <= frames && !EngineHost.HasQuit; i++)
			{
				EngineHost.Step();
				int ahead = (int)(i * EngineHost.FrameStep * 1000 - clock.ElapsedMilliseconds);
				if (ahead > 0)
					System.Threading.Thread.Sleep(ahead);
			}
		}

		// NAME or PATH, or NAME#N: the n-th active object of that name or path, in the order dump lists them.
		static GameObject Find(string name)
		{
			var nth = System.Text.RegularExpressions.Regex.Match(name, @"^(.+)#(\d+)$");
			var path = nth.Groups[1].Value.Trim('/').Split('/');
			var go = !nth.Success ? GameObject.Find(name) : Roots().SelectMany(Active).Select(t => t.gameObject)
				.Where(g => Enumerable.Range(0, path.Length).All(i => Up(g.transform, i)?.name == path[path.Length - 1 - i]))
				.ElementAtOrDefault(int.Parse(nth.Groups[2].Value) - 1);
			if (go == null)
				throw new ArgumentException("no active object named " + name);
			return go;
		}

		// Pointer down on the first object's screen position, moved to and released on the second's, a frame a step.
		static void Drag(GameObject from, GameObject to)
		{
			Vector3 a = ScreenOf(from), b = ScreenOf(to);
			Input.HostPointer(a, true);
			EngineHost.Step();
			for (int i = 1; i <= 4; i++)
			{
				Input.HostPointer(Vector3.Lerp(a, b, i / 4f), true);
				EngineHost.Step();
			}
			Input.HostPointer(b, false);
			EngineHost.Step();
		}

		static Vector3 ScreenOf(GameObject go)
		{
			var cameras = UnityEngine.Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToList();
			var camera = cameras.FirstOrDefault(c => (c.cullingMask & (1 << go.layer)) != 0 && c.cullingMask != -1)
				?? Camera.main ?? cameras.FirstOrDefault();
			return camera != null ? camera.WorldToScreenPoint(go.transform.position) : go.transform.position;
		}

		// The stand-in's screen: the loaded scenes, then the active objects in hierarchy order, each with the text of
		// its label and a mark on what can be clicked.
		public static string Dump()
		{
			var text = new StringBuilder();
			text.Append("scenes:");
			for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
				text.Append(' ').Append(UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name);
			text.AppendLine();
			foreach (var root in Roots())
				Dump(root, 0, text);
			Board.Dump(text);
			return text.ToString();
		}

		static IEnumerable<Transform> Roots() => UnityEngine.Object.FindObjectsOfType<GameObject>().Select(g => g.transform).Where(t => t.parent == null).OrderBy(t => t.name);

		static IEnumerable<Transform> Active(Transform t) => t.gameObject.activeInHierarchy ? t.Cast<Transform>().SelectMany(Active).Prepend(t) : Enumerable.Empty<Transform>();

		static Transform Up(Transform t, int steps) => steps == 0 || t == null ? t : Up(t.parent, steps - 1);

		static bool Clickable(GameObject go) => go.GetComponent<UIButton>() != null || go.GetComponent<UIToggle>() != null
			|| go.GetComponent<UIEventListener>() != null || go.GetComponent<tk2dUIItem>() != null;

		static void Dump(Transform t, int depth, StringBuilder text)
		{
			var go = t.gameObject;
			if (!go.activeInHierarchy)
				return;
			string label = go.GetComponent<UILabel>()?.text ?? go.GetComponent<tk2dTextMesh>()?.text ?? go.GetComponent<UIInput>()?.value;
			// An image shows as the name of the texture the game put there.
			var image = go.GetComponent<UITexture>()?.mainTexture ?? go.GetComponent<tk2dSpriteFromTexture>()?.texture;
			if (label == null && image != null)
				label = "<" + image.name + ">";
			bool clickable = Clickable(go);
			if (label != null || clickable || depth == 0)
			{
				text.Append(' ', depth * 2).Append(clickable ? "[" + go.name + "]" : go.name);
				if (!string.IsNullOrEmpty(label))
					text.Append(": ").Append(label.Replace("\n", "\\n"));
				text.AppendLine();
			}
			foreach (Transform child in t)
				Dump(child, depth + 1, text);
		}
	}
}
