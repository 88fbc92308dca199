// Stand-in for the Unity engine (UnityEngine.SceneManagement): SceneManager, Scene, LoadSceneMode.
// A scene name maps to the Action the host registered (EngineHost.RegisterScene), which builds its root
// objects; the build order of registration stands for the build index.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Unlike Unity, which reads scenes from asset files, scene contents here come only from build
	/// actions passed to Register; if one throws, Debug.LogException logs it and the partly built
	/// scene stays loaded, and active if it was made active.
	/// </summary>
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	internal sealed class SceneData
	{
		internal int handle;
		internal string name;
		internal int buildIndex;
		internal bool loaded;
	}

	public struct Scene : IEquatable<Scene>
	{
		readonly int handleValue;
		internal Scene(int handle) { handleValue = handle; }
		internal static Scene Of(SceneData d) => new Scene(d?.handle ?? 0);
		SceneData Data => SceneManager.ByHandle(handleValue);

		public int handle => handleValue;
		public string name => Data?.name ?? "";
		public int buildIndex => Data != null ? Data.buildIndex : -1;
		public bool isLoaded => Data != null && Data.loaded;
		public int rootCount => GetRootGameObjects().Length;
		public bool IsValid() => Data != null;
		public GameObject[] GetRootGameObjects()
		{
			var d = Data;
			// For a scene that is not loaded, this stub returns an empty array, where Unity throws
			// an ArgumentException saying the scene is not loaded.
			return d == null ? new GameObject[0] : EngineHost.LiveGameObjects().Where(g => g.sceneData == d && g.transformInternal.parentInternal == null).ToArray();
		}
		public static bool operator ==(Scene a, Scene b) => a.handleValue == b.handleValue;
		public static bool operator !=(Scene a, Scene b) => a.handleValue != b.handleValue;
		public bool Equals(Scene other) => handleValue == other.handleValue;
		public override bool Equals(object obj) => obj is Scene s && Equals(s);
		public override int GetHashCode() => handleValue;
	}

	public static class SceneManager
	{
		static readonly List<(string name, Action build)> registered = new List<(string, Action)>();
		static readonly List<SceneData> loadedScenes = new List<SceneData>();
		static readonly SceneData dontDestroyScene = new SceneData { handle = -1, name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
		static SceneData active, building;
		static int nextHandle = 1;
		static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();

		public static int sceneCount => loadedScenes.Count;
		public static int sceneCountInBuildSettings => registered.Count;

		internal static void Register(string name, Action build)
		{
			registered.RemoveAll(r => r.name == name);
			registered.Add((name, build));
		}
		internal static SceneData ByHandle(int h) => h == -1 ? dontDestroyScene : loadedScenes.FirstOrDefault(s => s.handle == h && s.loaded);
		internal static SceneData SceneForNewObject()
		{
			if (building != null) return building;
			if (active == null)
			{
				// Objects made before any scene load belong to an untitled scene, as in an empty editor scene.
				active = new SceneData { handle = nextHandle++, name = "", buildIndex = -1, loaded = true };
				loadedScenes.Add(active);
			}
			return active;
		}
		internal static void MoveToDontDestroy(GameObject root)
		{
			if (root.isAsset) return;
			foreach (var go in root.GetComponentsInChildren<Transform>(true)) go.gameObject.sceneData = dontDestroyScene;
		}

		public static Scene GetActiveScene() => Scene.Of(active);
		public static bool SetActiveScene(Scene scene)
		{
			var d = ByHandle(scene.handle);
			if (d == null || d == dontDestroyScene) return false;
			active = d;
			return true;
		}
		public static Scene GetSceneByName(string name) => Scene.Of(loadedScenes.FirstOrDefault(s => s.loaded && s.name == name));
		public static Scene GetSceneByBuildIndex(int buildIndex) => Scene.Of(loadedScenes.FirstOrDefault(s => s.loaded && s.buildIndex == buildIndex));
		public static Scene GetSceneAt(int index) => Scene.Of(loadedScenes[index]);

		static string NameOf(int buildIndex) => buildIndex >= 0 && buildIndex < registered.Count ? registered[buildIndex].name : null;

		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			if (!Check(sceneName)) return;
			pending.Add((sceneName, mode, null));
		}
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(NameOf(sceneBuildIndex) ?? "#" + sceneBuildIndex, mode);
		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!Check(sceneName)) return null;
			var op = new AsyncOperation();
			op.onApply = () => Load(sceneName, mode);
			EngineHost.CompleteNextFrame(op);
			return op;
		}
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(NameOf(sceneBuildIndex) ?? "#" + sceneBuildIndex, mode);

		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => Unload(loadedScenes.FirstOrDefault(s => s.loaded && s.buildIndex == sceneBuildIndex));
		public static AsyncOperation UnloadSceneAsync(string sceneName) => Unload(loadedScenes.FirstOrDefault(s => s.loaded && s.name == sceneName));
		public static AsyncOperation UnloadSceneAsync(Scene scene) => Unload(ByHandle(scene.handle));

		static bool Check(string sceneName)
		{
			if (registered.Any(r => r.name == sceneName)) return true;
			Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
			return false;
		}

		static AsyncOperation Unload(SceneData d)
		{
			if (d == null || d == dontDestroyScene) { Debug.LogError("Scene to unload is invalid"); return null; }
			if (loadedScenes.Count(s => s.loaded) <= 1) { Debug.LogWarning("Unloading the last loaded scene " + d.name + " is not supported."); return null; }
			var op = new AsyncOperation();
			op.onApply = () => UnloadNow(d);
			EngineHost.CompleteNextFrame(op);
			return op;
		}

		static void UnloadNow(SceneData d)
		{
			if (!d.loaded) return;
			foreach (var go in EngineHost.LiveGameObjects().Where(g => g.sceneData == d && g.transformInternal.parentInternal == null).ToArray())
				EngineHost.DestroyNow(go);
			d.loaded = false;
			loadedScenes.Remove(d);
			if (active == d) active = loadedScenes.FirstOrDefault();
		}

		// Applied at the next frame start, as Unity does for LoadScene.
		internal static void ApplyPending()
		{
			while (pending.Count > 0)
			{
				var p = pending[0];
				pending.RemoveAt(0);
				Load(p.name, p.mode);
			}
		}

		static void Load(string name, LoadSceneMode mode)
		{
			var reg = registered.FirstOrDefault(r => r.name == name);
			if (reg.build == null) { Debug.LogError("Scene '" + name + "' is not registered"); return; }
			if (mode == LoadSceneMode.Single)
			{
				foreach (var d in loadedScenes.ToArray())
				{
					foreach (var go in EngineHost.LiveGameObjects().Where(g => g.sceneData == d && g.transformInternal.parentInternal == null).ToArray())
						EngineHost.DestroyNow(go);
					d.loaded = false;
					loadedScenes.Remove(d);
				}
				Time.levelLoadTimeD = Time.timeD;
			}
			var scene = new SceneData { handle = nextHandle++, name = name, buildIndex = registered.IndexOf(reg), loaded = true };
			loadedScenes.Add(scene);
			if (mode == LoadSceneMode.Single || active == null || !active.loaded) active = scene;
			var made = new List<GameObject>();
			var outer = EngineHost.deferred;
			var outerBuilding = building;
			building = scene;
			EngineHost.deferred = made;
			try { reg.build(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { building = outerBuilding; EngineHost.EndDeferred(made); EngineHost.deferred = outer; }
		}

		internal static void ResetAll()
		{
			registered.Clear(); loadedScenes.Clear(); pending.Clear();
			active = null; building = null; nextHandle = 1;
		}
	}
}
