// Stand-in for NGUI (Tasharen Entertainment), global namespace: rects, widgets (label, sprite, texture),
// atlases and fonts, draw calls and panels. Nothing is drawn: a widget keeps the state the game sets
// (text, colour, sprite name, atlas, texture, size, depth, pivot) and reports its rectangle in local and
// world space from its size and pivot; a panel keeps its alpha, depth, sorting and clip region.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	protected virtual void Awake() { }
	protected virtual void OnEnable() { }
	protected virtual void OnDisable() { }
	protected virtual void Start() { }
	protected void Update() { OnUpdate(); }
	protected virtual void OnUpdate() { }

	// The camera that draws this rect: the one whose culling mask holds its layer.
	public Camera anchorCamera => NGUITools.FindCameraForLayer(gameObject.layer);
}

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }

	public Material baseMaterial;
	public int renderQueue = 3000;
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;
	[SerializeField] protected Material mMat;

	// Nothing is drawn, so no draw call ever holds a widget.
	public UIDrawCall drawCall => null;

	public Color color { get => mColor; set => mColor = value; }
	public override float alpha { get => mColor.a; set { Color c = mColor; c.a = value; mColor = c; } }
	public int depth { get => mDepth; set => mDepth = value; }
	public int width { get => mWidth; set => mWidth = Mathf.Max(value, 0); }
	public int height { get => mHeight; set => mHeight = Mathf.Max(value, 0); }
	public Pivot pivot { get => mPivot; set => mPivot = value; }
	public virtual Material material { get => mMat; set => mMat = value; }

	public UIPanel panel => NGUITools.FindInParents<UIPanel>(gameObject);
	public int raycastDepth { get { UIPanel p = panel; return p != null ? p.depth * 1000 + mDepth : mDepth; } }

	public Vector2 pivotOffset => PivotOffset(mPivot);

	internal static Vector2 PivotOffset(Pivot p)
	{
		float x = (p == Pivot.TopLeft || p == Pivot.Left || p == Pivot.BottomLeft) ? 0f
			: (p == Pivot.TopRight || p == Pivot.Right || p == Pivot.BottomRight) ? 1f : 0.5f;
		float y = (p == Pivot.BottomLeft || p == Pivot.Bottom || p == Pivot.BottomRight) ? 0f
			: (p == Pivot.TopLeft || p == Pivot.Top || p == Pivot.TopRight) ? 1f : 0.5f;
		return new Vector2(x, y);
	}

	// Left, bottom, right and top edges in local space.
	public virtual Vector4 drawingDimensions
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	// Bottom-left, top-left, top-right and bottom-right corners in world space.
	public Vector3[] worldCorners
	{
		get
		{
			Vector4 d = drawingDimensions;
			Transform t = transform;
			return new[]
			{
				t.TransformPoint(new Vector3(d.x, d.y, 0f)),
				t.TransformPoint(new Vector3(d.x, d.w, 0f)),
				t.TransformPoint(new Vector3(d.z, d.w, 0f)),
				t.TransformPoint(new Vector3(d.z, d.y, 0f)),
			};
		}
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	// Whole-pixel position and a scale of one (its sign kept).
	public virtual void MakePixelPerfect()
	{
		Transform t = transform;
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
		Vector3 scale = t.localScale;
		t.localScale = new Vector3(Mathf.Sign(scale.x), Mathf.Sign(scale.y), 1f);
	}

	public virtual void OnFill(List<Vector3> verts, List<Vector2> uvs, List<Color> cols) { }
}

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }
}

public class UIFont : MonoBehaviour
{
	public Material material;
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	public string text { get => mText; set => mText = value ?? ""; }
	public UIFont bitmapFont;
	public Font trueTypeFont;
	public int fontSize = 16;
	public FontStyle fontStyle;
	public NGUIText.Alignment alignment;
	public Color effectColor = Color.black;
	public int spacingX;
	public int spacingY;
}

public class UISpriteData
{
	public string name = "";
	public int x, y, width, height;
	public int paddingLeft, paddingRight, paddingTop, paddingBottom;
}

public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string spriteName)
	{
		if (string.IsNullOrEmpty(spriteName))
			return null;
		foreach (var s in spriteList)
			if (s != null && s.name == spriteName)
				return s;
		return null;
	}

	public BetterList<string> GetListOfSprites()
	{
		var names = new BetterList<string>();
		foreach (var s in spriteList)
			if (s != null && !string.IsNullOrEmpty(s.name))
				names.Add(s.name);
		return names;
	}
}

// This game's UISprite is a locally modified one: it also has a gray mode and a brightening mode
// (mBright with mIntensity), which are kept as state.
public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";
	[SerializeField] float mFillAmount = 1f;
	public bool mBright;
	public float mIntensity = 1f;
	bool mGray;

	public UIAtlas atlas { get => mAtlas; set => mAtlas = value; }
	public string spriteName { get => mSpriteName; set => mSpriteName = value ?? ""; }
	public float fillAmount { get => mFillAmount; set => mFillAmount = Mathf.Clamp01(value); }
	public bool isGrayScale => mGray;
	public override Material material => mAtlas != null ? mAtlas.spriteMaterial : null;

	public void GrayScale(bool gray) { mGray = gray; }

	// The size of the sprite in its atlas (with its padding), when the atlas has it.
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData data = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
		if (data == null)
			return;
		SetDimensions(data.width + data.paddingLeft + data.paddingRight, data.height + data.paddingTop + data.paddingBottom);
	}
}

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture { get => mTexture; set => mTexture = value; }
	public override Material material { get => mMat; set => mMat = value; }

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mTexture != null)
			SetDimensions(mTexture.width, mTexture.height);
	}
}

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);

	public int sortingOrder;
	public bool useSortingOrder;

	// Called when the clip offset moves (a scroll view scrolling its content).
	internal System.Action<UIPanel> onClipMove;

	public override float alpha { get => mAlpha; set => mAlpha = Mathf.Clamp01(value); }
	public int depth { get => mDepth; set => mDepth = value; }
	public UIDrawCall.Clipping clipping { get => mClipping; set => mClipping = value; }
	public Vector4 baseClipRegion { get => mClipRange; set => mClipRange = value; }
	public Vector2 clipSoftness { get => mClipSoftness; set => mClipSoftness = value; }

	public Vector2 clipOffset
	{
		get => mClipOffset;
		set
		{
			if (mClipOffset.x == value.x && mClipOffset.y == value.y)
				return;
			mClipOffset = value;
			onClipMove?.Invoke(this);
		}
	}

	// Centre and size of the visible area in the panel's local space: the clip region moved by the clip
	// offset, or the screen when the panel does not clip.
	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipping == UIDrawCall.Clipping.None)
				return new Vector4(0f, 0f, Screen.width, Screen.height);
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
		}
	}

	// Bottom-left, top-left, top-right and bottom-right corners of the visible area in world space.
	internal Vector3[] worldCorners
	{
		get
		{
			Vector4 r = finalClipRegion;
			float x0 = r.x - r.z * 0.5f, y0 = r.y - r.w * 0.5f, x1 = r.x + r.z * 0.5f, y1 = r.y + r.w * 0.5f;
			Transform t = transform;
			return new[]
			{
				t.TransformPoint(new Vector3(x0, y0, 0f)),
				t.TransformPoint(new Vector3(x0, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y0, 0f)),
			};
		}
	}

	// Draw calls are not built, so there is nothing to rebuild.
	public void RebuildAllDrawCalls() { }
}
