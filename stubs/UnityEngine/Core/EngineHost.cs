// Stand-in for the Unity engine (UnityEngine): EngineHost is the player loop and the host API (not a Unity type);
// Time is Unity's clock, advanced by a fixed step per frame. Messages (Awake, Update...) are found by name
// through reflection, private ones too, and an exception in one is logged and the loop goes on.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Every clock here advances by the fixed FrameStep on each Step and never reads the wall
	/// clock. Unity measures real frame times instead.
	/// </summary>
	public static class Time
	{
		internal static double timeD, unscaledTimeD, fixedTimeD, levelLoadTimeD;
		internal static float step;
		static float scale = 1f;
		public static float time => (float)timeD;
		public static float unscaledTime => (float)unscaledTimeD;
		/// <summary>
		/// Here this is the same frame-stepped value as unscaledTime and stands still between
		/// Steps. Unity's realtimeSinceStartup is real elapsed time, which keeps running during
		/// long frames and pauses.
		/// </summary>
		public static float realtimeSinceStartup => (float)unscaledTimeD;
		public static float timeSinceLevelLoad => (float)(timeD - levelLoadTimeD);
		public static float fixedTime => (float)fixedTimeD;
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		/// <summary>
		/// There is no smoothing in this stub, so it always equals deltaTime. Unity returns a
		/// smoothed average of recent frame times.
		/// </summary>
		public static float smoothDeltaTime => deltaTime;
		/// <summary>
		/// This stub defaults to 1/30 here and again in Reset, while Unity's default fixed timestep
		/// is 0.02.
		/// </summary>
		public static float fixedDeltaTime { get; set; } = 1f / 30f;
		public static float fixedUnscaledDeltaTime => fixedDeltaTime;
		/// <summary>
		/// This stub only stores the value and never caps deltaTime with it. In Unity it limits how
		/// large deltaTime can get in one frame.
		/// </summary>
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }
		public static int frameCount { get; internal set; }
		internal static void Reset()
		{
			timeD = unscaledTimeD = fixedTimeD = levelLoadTimeD = 0;
			scale = 1f; frameCount = 0; deltaTime = unscaledDeltaTime = 0f; fixedDeltaTime = 1f / 30f;
		}
	}

	// Per-type cache of the message methods, searched from the class up to (not including) MonoBehaviour.
	internal static class MessageCache
	{
		static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> cache = new ConcurrentDictionary<(Type, string, int), MethodInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// argCount: 0 or 1 exact; -1 = 0 or 1 parameters (SendMessage style, 0 preferred last).
		internal static MethodInfo Find(Type type, string name, int argCount) => cache.GetOrAdd((type, name, argCount), k =>
		{
			for (var t = k.Item1; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (var m in t.GetMethods(Flags))
				{
					if (m.Name != k.Item2 || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (k.Item3 == -1 ? n <= 1 : n == k.Item3) return m;
				}
			}
			return null;
		});

		// Calls a message; returns its result, logs an exception thrown by it.
		internal static object Call(Object target, MethodInfo m, params object[] args)
		{
			try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
			catch (Exception e) { Debug.LogException(e, target); }
			return null;
		}
		internal static object Send(MonoBehaviour target, string name, params object[] args)
		{
			var m = Find(target.GetType(), name, args.Length);
			return m == null ? null : Call(target, m, args);
		}
	}

	public static class EngineHost
	{
		// ---- host API ----
		public static float FrameStep { get; set; } = 1f / 30f;
		public static int FrameCount => Time.frameCount;
		public static bool HasQuit { get; private set; }
		public static Dictionary<string, string> PrefabComponentNames { get; } = new Dictionary<string, string>();
		// Prefab name (or path) -> what the start program adds to its blank placeholder: the parts the editor
		// wired into the prefab that no serialized field names (children found by GetComponentInChildren, buttons).
		public static Dictionary<string, Action<GameObject>> PrefabBuilders { get; } = new Dictionary<string, Action<GameObject>>();

		static string resourcesRoot, dataPath;
		public static string ResourcesRoot
		{
			get => resourcesRoot ??= FindResourcesRoot();
			set => resourcesRoot = value;
		}
		public static string DataPath
		{
			get
			{
				if (dataPath == null)
				{
					var env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
					dataPath = !string.IsNullOrEmpty(env) ? env : Path.Combine(Directory.GetCurrentDirectory(), ".gamedata");
				}
				Directory.CreateDirectory(dataPath);
				return dataPath;
			}
			set { dataPath = value; PlayerPrefs.Drop(); }
		}

		public static void RegisterScene(string name, Action build) => SceneManager.Register(name, build);

		public static void RunSeconds(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameStep - 1e-4);
			for (int i = 0; i < frames && !HasQuit; i++) Step();
		}

		public static void Pause(bool paused)
		{
			foreach (var mb in LiveBehaviours().Where(b => b.gameObjectInternal.activeInHierarchy))
			{
				MessageCache.Send(mb, "OnApplicationPause", paused);
				MessageCache.Send(mb, "OnApplicationFocus", !paused);
			}
		}

		public static void Quit()
		{
			if (HasQuit) return;
			foreach (var mb in LiveBehaviours().Where(b => b.gameObjectInternal.activeInHierarchy))
				MessageCache.Send(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
			DestroyAll();
			HasQuit = true;
		}

		public static void Reset()
		{
			DestroyAll();
			foreach (var go in gameObjects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
			gameObjects.Clear(); components.Clear(); pendingStart.Clear(); invokes.Clear(); destroyQueue.Clear(); deferred = null;
			Coroutines.Clear();
			SceneManager.ResetAll();
			Resources.ClearCache();
			PlayerPrefs.Drop();
			PrefabComponentNames.Clear();
			PrefabBuilders.Clear();
			while (mainThreadQueue.TryDequeue(out _)) { }
			Time.Reset();
			Input.Reset(); Screen.Reset(); SystemInfo.Reset();
			FrameStep = 1f / 30f;
			// A new run finds the build's resources again, wherever an earlier test pointed them.
			resourcesRoot = null;
			HasQuit = false;
			hierarchyVersion++;
		}

		// Destroys every object; objects made by OnDestroy handlers meanwhile are destroyed in a further pass.
		static void DestroyAll()
		{
			for (int pass = 0; pass < 4; pass++)
			{
				var roots = gameObjects.Where(g => !g.destroyed && g.transformInternal.parentInternal == null).ToArray();
				if (roots.Length == 0) break;
				foreach (var go in roots) DestroyNow(go);
			}
		}

		// One frame of the player loop.
		public static void Step()
		{
			if (HasQuit) return;
			if (!(System.Threading.SynchronizationContext.Current is MainLoopContext))
				System.Threading.SynchronizationContext.SetSynchronizationContext(new MainLoopContext());
			Time.frameCount++;
			Time.unscaledDeltaTime = FrameStep;
			// deltaTime is always FrameStep times timeScale, so it stays the same from frame to
			// frame unless either of those changes. For example, FrameStep 1/30 with timeScale 0.5
			// gives 1/60 on every frame. Unity measures it each frame and caps it at
			// maximumDeltaTime.
			Time.deltaTime = FrameStep * Time.timeScale;
			FrameStarted?.Invoke();
			while (mainThreadQueue.TryDequeue(out var a)) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
			SceneManager.ApplyPending();
			CompleteAsyncOps();
			RunStarts();
			// FixedUpdate and the fixed-phase coroutines run exactly once per Step, whatever
			// fixedDeltaTime is. Unity runs FixedUpdate once for each elapsed fixed timestep,
			// which can be zero or several times per frame.
			Broadcast("FixedUpdate");
			Coroutines.Run(Coroutines.Wait.Fixed);
			Broadcast("Update");
			Coroutines.Run(Coroutines.Wait.Frame);
			RunInvokes();
			Broadcast("LateUpdate");
			foreach (var c in components.ToArray())
			{
				if (c.destroyed || !c.gameObjectInternal.activeInHierarchy || (c is Behaviour b && !b.enabledFlag)) continue;
				try { c.EngineUpdate(); } catch (Exception e) { Debug.LogException(e, c); }
			}
			Coroutines.inEndOfFrame = true;
			Coroutines.Run(Coroutines.Wait.EndOfFrame);
			Coroutines.inEndOfFrame = false;
			FrameEnded?.Invoke();
			RunDestroys();
			Compact();
			Time.timeD += Time.deltaTime;
			// fixedTime is simply set equal to time at the end of every frame. In Unity, fixedTime
			// advances in fixedDeltaTime increments.
			Time.fixedTimeD = Time.timeD;
			Time.unscaledTimeD += FrameStep;
		}

		// ---- for the other stand-ins (internal) ----
		internal static event Action FrameStarted, FrameEnded;
		static readonly ConcurrentQueue<Action> mainThreadQueue = new ConcurrentQueue<Action>();
		// Runs an action on the loop's thread at the start of the next frame.
		internal static void RunOnMainThread(Action a) => mainThreadQueue.Enqueue(a);

		// Unity's single-thread context: an await resumes on the player loop, at the next frame start.
		sealed class MainLoopContext : System.Threading.SynchronizationContext
		{
			public override void Post(System.Threading.SendOrPostCallback d, object state) => RunOnMainThread(() => d(state));
			public override System.Threading.SynchronizationContext CreateCopy() => this;
		}
		static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
		// Completes the operation at the next frame start (after its onApply runs).
		internal static void CompleteNextFrame(AsyncOperation op) => pendingOps.Add(op);
		static void CompleteAsyncOps()
		{
			foreach (var op in pendingOps.ToArray())
			{
				if (!op.allowSceneActivation) continue;
				pendingOps.Remove(op);
				try { op.onApply?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
				op.Complete();
			}
		}

		// ---- registry ----
		internal static int hierarchyVersion;
		static readonly List<GameObject> gameObjects = new List<GameObject>();
		static readonly List<Component> components = new List<Component>();
		static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static List<GameObject> deferred; // non-null while a scene is being built: activation waits

		internal static IEnumerable<GameObject> LiveGameObjects() => gameObjects.Where(g => !g.destroyed);
		internal static IEnumerable<Component> LiveComponents() => components.Where(c => !c.destroyed);
		static IEnumerable<MonoBehaviour> LiveBehaviours() => components.ToArray().OfType<MonoBehaviour>().Where(c => !c.destroyed);
		internal static int RootIndex(Transform t) => gameObjects.Where(g => !g.destroyed && g.transformInternal.parentInternal == null && g.sceneData == t.gameObject.sceneData).ToList().IndexOf(t.gameObject);

		internal static void RegisterGameObject(GameObject go)
		{
			gameObjects.Add(go);
			go.sceneData = SceneManager.SceneForNewObject();
		}

		internal static void RegisterComponentQuiet(Component c) => components.Add(c);

		internal static void ComponentAdded(Component c)
		{
			components.Add(c);
			if (c is MonoBehaviour mb)
			{
				if (deferred != null) deferred.Add(c.gameObjectInternal);
				else ActivateComponent(mb);
			}
		}

		static void ActivateComponent(MonoBehaviour mb)
		{
			if (mb.destroyed || !mb.gameObjectInternal.activeInHierarchy) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				var m = MessageCache.Find(mb.GetType(), "Awake", 0);
				if (m != null) MessageCache.Call(mb, m);
			}
			UpdateEnabledState(mb);
			if (!mb.started && !mb.pendingStart && !mb.destroyed) { mb.pendingStart = true; pendingStart.Add(mb); }
		}

		internal static void UpdateEnabledState(MonoBehaviour mb)
		{
			var go = mb.gameObjectInternal;
			if (go == null || go.isAsset) return;
			bool want = !mb.destroyed && mb.awoken && mb.enabledFlag && go.activeInHierarchy && !go.destroyed;
			if (want == mb.enabledState) return;
			mb.enabledState = want;
			var m = MessageCache.Find(mb.GetType(), want ? "OnEnable" : "OnDisable", 0);
			if (m != null) MessageCache.Call(mb, m);
			if (want && !mb.started && !mb.pendingStart) { mb.pendingStart = true; pendingStart.Add(mb); }
		}

		// After a change of activeSelf or parent: Awake/OnEnable/OnDisable down the tree, coroutines stop when inactive.
		internal static void RefreshTree(GameObject root)
		{
			if (root.isAsset || root.destroyed) return;
			if (deferred != null) { deferred.Add(root); return; }
			var list = new List<GameObject>();
			Collect(root, list);
			foreach (var go in list)
			{
				if (go.destroyed) continue;
				bool active = go.activeInHierarchy;
				foreach (var c in go.components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
					if (active) ActivateComponent(mb);
					else { UpdateEnabledState(mb); if (mb.coroutines.Count > 0) mb.StopAllCoroutines(); }
				}
			}
		}
		static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (var t in go.transformInternal.children.ToArray()) Collect(t.gameObject, list);
		}

		internal static void Reparented(GameObject go)
		{
			if (go == null || go.isAsset) return;
			var p = go.transformInternal.parentInternal;
			if (p != null && !p.gameObject.isAsset)
			{
				var list = new List<GameObject>(); Collect(go, list);
				foreach (var g in list) g.sceneData = p.gameObject.sceneData;
			}
			RefreshTree(go);
		}

		// Ends a scene build: runs the activation that waited.
		internal static void EndDeferred(List<GameObject> list)
		{
			deferred = null;
			foreach (var go in list.Distinct().ToArray()) RefreshTree(go);
		}

		// ---- loop phases ----
		static void RunStarts()
		{
			for (int pass = 0; pass < 8 && pendingStart.Count > 0; pass++)
			{
				bool progressed = false;
				foreach (var mb in pendingStart.ToArray())
				{
					if (mb.destroyed || mb.started) { pendingStart.Remove(mb); mb.pendingStart = false; continue; }
					if (!mb.enabledState) continue;
					mb.started = true; mb.pendingStart = false; progressed = true;
					pendingStart.Remove(mb);
					var m = MessageCache.Find(mb.GetType(), "Start", 0);
					if (m == null) continue;
					var r = MessageCache.Call(mb, m);
					if (r is System.Collections.IEnumerator e && !mb.destroyed && mb.gameObjectInternal.activeInHierarchy) Coroutines.Start(mb, e, "Start");
				}
				if (!progressed) break;
			}
		}

		static void Broadcast(string message)
		{
			foreach (var c in components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || !mb.started || !mb.enabledState || mb.destroyed) continue;
				var m = MessageCache.Find(mb.GetType(), message, 0);
				if (m != null) MessageCache.Call(mb, m);
			}
		}

		// ---- messages by name ----
		internal static bool SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool found = false;
			foreach (var c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				var m = MessageCache.Find(mb.GetType(), name, -1);
				if (m == null) continue;
				var ps = m.GetParameters();
				if (ps.Length == 1 && value != null && !ps[0].ParameterType.IsInstanceOfType(value)) continue;
				found = true;
				MessageCache.Call(mb, m, ps.Length == 1 ? new[] { value } : Array.Empty<object>());
			}
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
			return found;
		}

		// ---- Invoke ----
		sealed class InvokeEntry { public MonoBehaviour mb; public string name; public double due; public float repeat; public int frame; public bool cancelled; }
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat)
			=> invokes.Add(new InvokeEntry { mb = mb, name = name, due = Time.timeD + Math.Max(0f, time), repeat = repeat, frame = Time.frameCount });
		internal static void CancelInvoke(MonoBehaviour mb, string name)
		{
			foreach (var e in invokes) if (e.mb == (object)mb && (name == null || e.name == name)) e.cancelled = true;
			invokes.RemoveAll(e => e.cancelled);
		}
		internal static bool IsInvoking(MonoBehaviour mb, string name) => invokes.Any(e => !e.cancelled && e.mb == (object)mb && (name == null || e.name == name));
		static void RunInvokes()
		{
			foreach (var e in invokes.ToArray())
			{
				if (e.cancelled) continue;
				if (e.mb.destroyed) { e.cancelled = true; continue; }
				if (e.frame >= Time.frameCount || Time.timeD + 1e-6 < e.due) continue;
				if (e.repeat > 0) e.due += e.repeat; else e.cancelled = true;
				var m = MessageCache.Find(e.mb.GetType(), e.name, 0);
				if (m == null) { Debug.LogError("Trying to Invoke method: " + e.mb.GetType().Name + "." + e.name + " couldn't be called."); e.cancelled = true; continue; }
				MessageCache.Call(e.mb, m);
			}
			invokes.RemoveAll(e => e.cancelled);
		}

		// ---- destruction ----
		static readonly List<(Object obj, double due)> destroyQueue = new List<(Object, double)>();
		internal static void ScheduleDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.timeD + Math.Max(0f, t)));
		static void RunDestroys()
		{
			var now = destroyQueue.Where(d => d.due <= Time.timeD + 1e-6).ToList();
			destroyQueue.RemoveAll(d => d.due <= Time.timeD + 1e-6);
			foreach (var d in now) if (!d.obj.destroyed) DestroyNow(d.obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			switch (obj)
			{
				case GameObject go: DestroyGameObject(go); break;
				case Transform t: Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); break;
				case Component c:
					c.gameObjectInternal?.components.Remove(c);
					DestroyComponent(c);
					break;
				default: obj.destroyed = true; Resources.Forget(obj); obj.OnEngineDestroyed(); break;
			}
		}

		static void DestroyGameObject(GameObject root)
		{
			if (root.destroying) return;
			var list = new List<GameObject>();
			Collect(root, list);
			// OnDisable for everything that was enabled, then OnDestroy.
			foreach (var go in list)
				foreach (var c in go.components.ToArray())
					if (c is MonoBehaviour mb && mb.enabledState)
					{
						mb.enabledState = false;
						var m = MessageCache.Find(mb.GetType(), "OnDisable", 0);
						if (m != null) MessageCache.Call(mb, m);
					}
			foreach (var go in list) go.destroying = true;
			foreach (var go in list)
				foreach (var c in go.components.ToArray()) DestroyComponent(c);
			foreach (var go in list) go.destroyed = true;
			root.transformInternal.parentInternal?.children.Remove(root.transformInternal);
			root.transformInternal.parentInternal = null;
			if (root.isAsset) Resources.Forget(root);
			hierarchyVersion++;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed || c.destroying) return;
			c.destroying = true;
			if (c is MonoBehaviour mb)
			{
				if (mb.enabledState)
				{
					mb.enabledState = false;
					var m = MessageCache.Find(mb.GetType(), "OnDisable", 0);
					if (m != null) MessageCache.Call(mb, m);
				}
				if (mb.coroutines.Count > 0) mb.StopAllCoroutines();
				if (mb.awoken)
				{
					var m = MessageCache.Find(mb.GetType(), "OnDestroy", 0);
					if (m != null) MessageCache.Call(mb, m);
				}
				CancelInvoke(mb, null);
			}
			c.destroyed = true;
			try { c.OnEngineDestroyed(); } catch (Exception e) { Debug.LogException(e, c); }
		}

		static void Compact()
		{
			gameObjects.RemoveAll(g => g.destroyed);
			components.RemoveAll(c => c.destroyed);
		}

		static string FindResourcesRoot()
		{
			var env = Environment.GetEnvironmentVariable("GAME_RESOURCES_PATH");
			if (!string.IsNullOrEmpty(env)) return env;
			foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					var p = Path.Combine(d.FullName, "src", "Resources");
					if (Directory.Exists(p)) return p;
					if (d.Name == "src" && Directory.Exists(Path.Combine(d.FullName, "Resources"))) return Path.Combine(d.FullName, "Resources");
				}
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "src", "Resources");
		}
	}
}
