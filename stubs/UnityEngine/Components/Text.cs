// Stand-in for the Unity engine (UnityEngine): Font and the legacy GUIText. Nothing is drawn;
// a font keeps its settings and a GUIText its text, colour and material.
using System;

namespace UnityEngine
{
	public class Font : Object
	{
		Material _material;

		public Font() { }
		public Font(string name) { this.name = name; }

		public bool dynamic { get; set; } = true;
		public int fontSize { get; set; } = 16;
		public int ascent => fontSize;
		public int lineHeight => (int)Math.Ceiling(fontSize * 1.15f);
		public string[] fontNames { get; set; } = new string[0];
		public Material material
		{
			get { if (_material == null) _material = new Material(Shader.Find("GUI/Text Shader")) { name = "Font Material" }; return _material; }
			set => _material = value;
		}

		public static event Action<Font> textureRebuilt;
		internal static void RaiseTextureRebuilt(Font f) => textureRebuilt?.Invoke(f);

		/// <summary>
		/// Always true in this stub, whatever the character; Unity's Font reports whether the font
		/// actually contains it.
		/// </summary>
		public bool HasCharacter(char c) => true;
		public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
		public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname) { fontSize = size, fontNames = new[] { fontname } };
		/// <summary>
		/// Always empty in this stub, unlike Unity, which lists the fonts installed on the system.
		/// </summary>
		public static string[] GetOSInstalledFontNames() => new string[0];
	}

	public class GUIElement : Behaviour
	{
		public bool HitTest(Vector3 screenPosition) => false;
		public bool HitTest(Vector3 screenPosition, Camera camera) => false;
	}

	public class GUIText : GUIElement
	{
		Material _material;

		public GUIText() { }
		public string text { get; set; } = "";
		public Color color { get => material.color; set => material.color = value; }
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public bool richText { get; set; } = true;
		public float lineSpacing { get; set; } = 1f;
		public float tabSize { get; set; } = 4f;
		public Vector2 pixelOffset { get; set; }
		public Material material
		{
			get { if (_material == null) _material = new Material(font != null ? font.material : new Material(Shader.Find("GUI/Text Shader"))); return _material; }
			set => _material = value;
		}
	}
}
