// Stand-in for the Unity engine (UnityEngine): Camera. Nothing is drawn. Screen and world map one
// to one through the camera's transform: world = (screen.x + position.x, screen.y + position.y,
// screen.z), and back; viewport (0..1) spans the camera's pixel rectangle. Rays start on the near
// plane and look along +z.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only settings, the pixel rectangle and the flat mapping are modelled; projection properties
	/// such as orthographic, orthographicSize and fieldOfView are stored but never change any
	/// result.
	/// </summary>
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
	public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2, CustomAxis = 3 }

	public class Camera : Behaviour
	{
		public Camera() { }

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public int eventMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public bool useOcclusionCulling { get; set; } = true;
		public bool allowHDR { get; set; }
		public bool allowMSAA { get; set; } = true;
		public DepthTextureMode depthTextureMode { get; set; }
		public TransparencySortMode transparencySortMode { get; set; }
		public Texture targetTexture { get; set; }
		public int targetDisplay { get; set; }

		float? _aspect;
		public float aspect { get => _aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); set => _aspect = value; }
		public void ResetAspect() => _aspect = null;

		public Rect pixelRect
		{
			get { var r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
			set => rect = new Rect(Screen.width > 0 ? value.x / Screen.width : 0f, Screen.height > 0 ? value.y / Screen.height : 0f,
				Screen.width > 0 ? value.width / Screen.width : 1f, Screen.height > 0 ? value.height / Screen.height : 1f);
		}
		public int pixelWidth => (int)Math.Round(pixelRect.width);
		public int pixelHeight => (int)Math.Round(pixelRect.height);
		public int scaledPixelWidth => pixelWidth;
		public int scaledPixelHeight => pixelHeight;

		static List<Camera> Enabled()
		{
			var l = new List<Camera>();
			foreach (var c in FindObjectsOfType<Camera>())
				if (c != null && c.isActiveAndEnabled) l.Add(c);
			return l;
		}

		// The enabled camera tagged MainCamera, else the first enabled camera.
		public static Camera main
		{
			get
			{
				var l = Enabled();
				foreach (var c in l) if (c.CompareTag("MainCamera")) return c;
				return l.Count > 0 ? l[0] : null;
			}
		}

		public static Camera current => null;
		public static Camera[] allCameras => Enabled().ToArray();
		public static int allCamerasCount => Enabled().Count;
		public static int GetAllCameras(Camera[] cameras) { var l = Enabled(); int n = Math.Min(l.Count, cameras.Length); for (int i = 0; i < n; i++) cameras[i] = l[i]; return n; }

		Vector3 Pos => transform.position;

		public Vector3 ScreenToWorldPoint(Vector3 position) { var p = Pos; return new Vector3(position.x + p.x, position.y + p.y, position.z); }
		public Vector3 WorldToScreenPoint(Vector3 position) { var p = Pos; return new Vector3(position.x - p.x, position.y - p.y, position.z); }

		public Vector3 ViewportToScreenPoint(Vector3 position) { var r = pixelRect; return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z); }
		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			var r = pixelRect;
			return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position) => ScreenToWorldPoint(ViewportToScreenPoint(position));
		public Vector3 WorldToViewportPoint(Vector3 position) => ScreenToViewportPoint(WorldToScreenPoint(position));

		public Ray ScreenPointToRay(Vector3 position)
		{
			var p = Pos;
			return new Ray(new Vector3(position.x + p.x, position.y + p.y, p.z + nearClipPlane), new Vector3(0f, 0f, 1f));
		}

		public Ray ViewportPointToRay(Vector3 position) => ScreenPointToRay(ViewportToScreenPoint(position));

		/// <summary>
		/// Render and the matrix resets do nothing here, since no matrices or images exist.
		/// </summary>
		public void Render() { }
		public void ResetProjectionMatrix() { }
		public void ResetWorldToCameraMatrix() { }
		/// <summary>
		/// Copies only the listed settings, where Unity copies all of the other camera's settings;
		/// aspect, targetTexture, HDR, MSAA and the rest keep their own values.
		/// </summary>
		public void CopyFrom(Camera other)
		{
			if (other == null) return;
			orthographic = other.orthographic; orthographicSize = other.orthographicSize; fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; depth = other.depth; cullingMask = other.cullingMask;
			clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; rect = other.rect;
		}
	}
}
