// Stand-in for 2D Toolkit (tk2d, Unikron Software): sprite collections, sprites, clipped sprites and
// text meshes. Nothing is drawn; each object keeps the state the game sets and reads back (sprite
// name and id, collection, colour, scale, flips, sorting order, clip rectangle, text).
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	// The atlases are editor assets that are not rebuilt here: every collection holds any sprite name
	// it is asked for, and the ids are shared by all collections, so an id read from one sprite names
	// the same sprite on another. Id 0 is the blank sprite of a sprite that was never set.
	static readonly List<tk2dSpriteDefinition> definitions = new List<tk2dSpriteDefinition> { new tk2dSpriteDefinition { name = "" } };
	static readonly Dictionary<string, int> ids = new Dictionary<string, int> { { "", 0 } };
	static tk2dSpriteCollectionData blank;

	public string spriteCollectionName;

	public int GetSpriteIdByName(string name)
	{
		if (name == null)
			return 0;
		if (!ids.TryGetValue(name, out int id))
		{
			id = definitions.Count;
			definitions.Add(new tk2dSpriteDefinition { name = name });
			ids.Add(name, id);
		}
		return id;
	}

	internal static tk2dSpriteDefinition Definition(int id)
	{
		return id >= 0 && id < definitions.Count ? definitions[id] : null;
	}

	// The collection of a sprite that was given none (a sprite added at run time).
	internal static tk2dSpriteCollectionData Blank
	{
		get
		{
			if (blank == null)
			{
				var go = new GameObject("tk2dSpriteCollectionData");
				go.SetActive(false);
				DontDestroyOnLoad(go);
				blank = go.AddComponent<tk2dSpriteCollectionData>();
			}
			return blank;
		}
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] tk2dSpriteCollectionData collection;
	[SerializeField] int _spriteId;
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	[SerializeField] int renderLayer;

	public tk2dSpriteCollectionData Collection
	{
		get { if (collection == null) collection = tk2dSpriteCollectionData.Blank; return collection; }
		set { collection = value; }
	}

	public int spriteId
	{
		get { return _spriteId; }
		set { _spriteId = value; Build(); }
	}

	public tk2dSpriteDefinition CurrentSprite => tk2dSpriteCollectionData.Definition(_spriteId);

	public void SetSprite(int newSpriteId) { spriteId = newSpriteId; }

	public bool SetSprite(string spriteName)
	{
		if (spriteName == null)
			return false;
		SetSprite(Collection.GetSpriteIdByName(spriteName));
		return true;
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		SetSprite(newSpriteId);
	}

	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		collection = newCollection;
		return SetSprite(spriteName);
	}

	public int GetSpriteIdByName(string name) => Collection.GetSpriteIdByName(name);

	// A placeholder sprite is one unit square, scaled by the sprite's scale (nothing is drawn).
	public Bounds GetBounds() => new Bounds(Vector3.zero, new Vector3(Math.Abs(_scale.x), Math.Abs(_scale.y), 0f));

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	public bool FlipX
	{
		get { return _scale.x < 0; }
		set { _scale.x = value ? -Math.Abs(_scale.x) : Math.Abs(_scale.x); }
	}

	public bool FlipY
	{
		get { return _scale.y < 0; }
		set { _scale.y = value ? -Math.Abs(_scale.y) : Math.Abs(_scale.y); }
	}

	public int SortingOrder
	{
		get { return renderLayer; }
		set { renderLayer = value; }
	}

	// Mesh building: nothing is drawn.
	public virtual void Build() { }
	public void ForceBuild() { Build(); }
	public void MakePixelPerfect() { }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _clipBottomLeft = new Vector2(0, 0);
	[SerializeField] Vector2 _clipTopRight = new Vector2(1, 1);

	public Rect ClipRect
	{
		get { return new Rect(_clipBottomLeft.x, _clipBottomLeft.y, _clipTopRight.x - _clipBottomLeft.x, _clipTopRight.y - _clipBottomLeft.y); }
		set
		{
			_clipBottomLeft = new Vector2(value.x, value.y);
			_clipTopRight = new Vector2(value.x + value.width, value.y + value.height);
		}
	}
}

[RequireComponent(typeof(tk2dBaseSprite))]
public class tk2dSpriteFromTexture : MonoBehaviour
{
	public Texture texture;

	// tk2d builds a one-sprite collection from the texture; here the sprite takes the texture's name.
	public void ForceBuild()
	{
		var sprite = GetComponent<tk2dBaseSprite>();
		if (sprite != null && texture != null)
			sprite.SetSprite(texture.name);
	}
}

// Unity's TextAnchor, which tk2d text meshes use for their anchor; the engine stand-in has none (the
// game never names it), so it is declared here.
public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

public class tk2dFontData : MonoBehaviour
{
}

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] string _text = "";
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	[SerializeField] tk2dFontData _font;
	[SerializeField] TextAnchor _anchor = TextAnchor.LowerLeft;
	[SerializeField] float _spacing;
	[SerializeField] float _lineSpacing;
	[SerializeField] int _maxChars = 16;
	[SerializeField] int renderLayer;

	public string text { get { return _text; } set { _text = value; } }
	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }
	public tk2dFontData font { get { return _font; } set { _font = value; } }
	public TextAnchor anchor { get { return _anchor; } set { _anchor = value; } }
	public float Spacing { get { return _spacing; } set { _spacing = value; } }
	public float LineSpacing { get { return _lineSpacing; } set { _lineSpacing = value; } }
	public int maxChars { get { return _maxChars; } set { _maxChars = value; } }
	public int SortingOrder { get { return renderLayer; } set { renderLayer = value; } }

	// Mesh building: nothing is drawn.
	public void Commit() { }
	public void ForceBuild() { }
}
