// Stand-in for the Unity engine (UnityEngine): Renderer and its kinds (MeshRenderer,
// TrailRenderer), Material and Shader. Nothing is drawn; renderers keep their sorting and
// materials (material makes the renderer's own copy on first use, as in Unity), and a material
// keeps its named properties.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Renderer keeps one array of materials: sharedMaterials creates a default on first read,
	/// materials swaps each entry for a copy once and then hands out copies of the array, and any
	/// shared set clears that state. Material stores its properties in a dictionary keyed by name,
	/// and integer IDs are mapped to names through Shader.
	/// </summary>
	public class Renderer : Component
	{
		bool _enabled = true;
		Material[] _shared;
		bool _instanced;

		public bool enabled { get => _enabled; set => _enabled = value; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		public int rendererPriority { get; set; }
		public bool receiveShadows { get; set; } = true;
		public int lightmapIndex { get; set; } = -1;
		/// <summary>
		/// Here only enabled and active state are checked; Unity reports whether any camera sees
		/// the renderer.
		/// </summary>
		public bool isVisible => _enabled && gameObject != null && gameObject.activeInHierarchy;
		public bool isPartOfStaticBatch => false;
		/// <summary>
		/// Unity returns the world bounds of what is drawn; here it is always a zero-size box at
		/// the position.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);

		// A renderer wired in the editor always has a material, so a blank one stands for it.
		public Material sharedMaterial
		{
			get { var a = sharedMaterials; return a.Length > 0 ? a[0] : null; }
			set { var a = (Material[])sharedMaterials.Clone(); if (a.Length == 0) a = new Material[1]; a[0] = value; _shared = a; _instanced = false; }
		}

		public Material[] sharedMaterials
		{
			get { if (_shared == null) _shared = new[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } }; return _shared; }
			set { _shared = value != null ? (Material[])value.Clone() : new Material[0]; _instanced = false; }
		}

		public Material material
		{
			get { var a = materials; return a.Length > 0 ? a[0] : null; }
			set => sharedMaterial = value;
		}

		public Material[] materials
		{
			get
			{
				if (!_instanced)
				{
					var a = (Material[])sharedMaterials.Clone();
					for (int i = 0; i < a.Length; i++)
						if (a[i] != null) a[i] = new Material(a[i]) { name = a[i].name + " (Instance)" };
					_shared = a;
					_instanced = true;
				}
				return (Material[])_shared.Clone();
			}
			set => sharedMaterials = value;
		}
	}

	public class MeshRenderer : Renderer
	{
		public MeshRenderer() { }
	}

	public class TrailRenderer : Renderer
	{
		public TrailRenderer() { }
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public float widthMultiplier { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public float minVertexDistance { get; set; } = 0.1f;
		public bool autodestruct { get; set; }
		public bool emitting { get; set; } = true;
		public int positionCount => 0;
		public void Clear() { }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> _found = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

		public Shader() { }

		// Every shader a material names is taken to be in the build.
		public static Shader Find(string name)
		{
			if (name == null) return null;
			lock (_found)
			{
				if (!_found.TryGetValue(name, out var s) || s == null) _found[name] = s = new Shader { name = name };
				return s;
			}
		}

		public static int PropertyToID(string name)
		{
			lock (_ids)
			{
				if (!_ids.TryGetValue(name ?? "", out var id)) _ids[name ?? ""] = id = _ids.Count + 1;
				return id;
			}
		}

		internal static string IdToName(int id)
		{
			lock (_ids) foreach (var kv in _ids) if (kv.Value == id) return kv.Key;
			return "";
		}

		public bool isSupported => true;
		public int maximumLOD { get; set; } = -1;
		public static int globalMaximumLOD { get; set; } = -1;
		public int renderQueue => name != null && name.IndexOf("Transparent", StringComparison.OrdinalIgnoreCase) >= 0 ? 3000 : 2000;
		/// <summary>
		/// These global setters keep nothing, whereas Unity stores the values for all shaders.
		/// </summary>
		public static void SetGlobalFloat(string name, float value) { }
		public static void SetGlobalColor(string name, Color value) { }
		public static void SetGlobalTexture(string name, Texture value) { }
		public static void SetGlobalVector(string name, Vector4 value) { }
		public static void EnableKeyword(string keyword) { }
		public static void DisableKeyword(string keyword) { }
	}

	public class Material : Object
	{
		Dictionary<string, object> _props = new Dictionary<string, object>();
		HashSet<string> _keywords = new HashSet<string>();
		int _renderQueue = -1;

		public Material() { shader = Shader.Find("Standard"); name = ""; }
		public Material(Shader shader) { this.shader = shader; name = ""; }
		public Material(Material source)
		{
			if (source == null) throw new ArgumentNullException(nameof(source));
			shader = source.shader;
			name = source.name;
			CopyPropertiesFromMaterial(source);
			_renderQueue = source._renderQueue;
		}

		public Shader shader { get; set; }
		public int renderQueue { get => _renderQueue >= 0 ? _renderQueue : (shader != null ? shader.renderQueue : 2000); set => _renderQueue = value; }
		public int passCount => 1;
		public bool enableInstancing { get; set; }
		public bool doubleSidedGI { get; set; }

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
		public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

		public string[] shaderKeywords
		{
			get { var a = new string[_keywords.Count]; _keywords.CopyTo(a); return a; }
			set { _keywords = new HashSet<string>(value ?? new string[0]); }
		}

		T Get<T>(string name, T fallback) => name != null && _props.TryGetValue(name, out var v) && v is T t ? t : fallback;
		void Set(string name, object v) { if (name != null) _props[name] = v; }

		/// <summary>
		/// Unity answers from the shader's declared properties; here only properties set so far
		/// count, plus _Color and _MainTex.
		/// </summary>
		public bool HasProperty(string name) => name != null && (_props.ContainsKey(name) || name == "_Color" || name == "_MainTex");
		public bool HasProperty(int nameID) => HasProperty(Shader.IdToName(nameID));
		public void SetColor(string name, Color value) => Set(name, value);
		public void SetColor(int nameID, Color value) => SetColor(Shader.IdToName(nameID), value);
		public Color GetColor(string name) => Get(name, name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f));
		public Color GetColor(int nameID) => GetColor(Shader.IdToName(nameID));
		public void SetFloat(string name, float value) => Set(name, value);
		public void SetFloat(int nameID, float value) => SetFloat(Shader.IdToName(nameID), value);
		public float GetFloat(string name) => Get(name, 0f);
		public float GetFloat(int nameID) => GetFloat(Shader.IdToName(nameID));
		public void SetInt(string name, int value) => Set(name, (float)value);
		public int GetInt(string name) => (int)GetFloat(name);
		public void SetVector(string name, Vector4 value) => Set(name, value);
		public void SetVector(int nameID, Vector4 value) => SetVector(Shader.IdToName(nameID), value);
		public Vector4 GetVector(string name) => Get(name, new Vector4(0f, 0f, 0f, 0f));
		public void SetTexture(string name, Texture value) => Set(name, value);
		public void SetTexture(int nameID, Texture value) => SetTexture(Shader.IdToName(nameID), value);
		public Texture GetTexture(string name) { var t = Get<Texture>(name, null); return t != null ? t : null; }
		public Texture GetTexture(int nameID) => GetTexture(Shader.IdToName(nameID));
		public void SetTextureOffset(string name, Vector2 value) => Set(name + "@offset", value);
		public Vector2 GetTextureOffset(string name) => Get(name + "@offset", new Vector2(0f, 0f));
		public void SetTextureScale(string name, Vector2 value) => Set(name + "@scale", value);
		public Vector2 GetTextureScale(string name) => Get(name + "@scale", new Vector2(1f, 1f));
		public void EnableKeyword(string keyword) => _keywords.Add(keyword);
		public void DisableKeyword(string keyword) => _keywords.Remove(keyword);
		public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);
		public void SetPass(int pass) { }

		internal override Object CloneAsset()
		{
			var copy = (Material)base.CloneAsset();
			copy.CopyPropertiesFromMaterial(this);
			return copy;
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			if (mat == null) return;
			_props = new Dictionary<string, object>(mat._props);
			_keywords = new HashSet<string>(mat._keywords);
		}
	}
}
