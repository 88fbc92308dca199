// Stand-in for the Unity engine (UnityEngine): Texture, Texture2D and Sprite. A texture keeps its
// size and the pixels set on it (row 0 at the bottom, as in Unity); LoadImage reads the size from
// a PNG or JPEG header (the pixels are not decoded); EncodeToPNG writes a real PNG of the pixels;
// ReadPixels reads the screen, which draws nothing, as opaque black. A blank texture made by
// Resources.Load is 4x4 white.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ETC2_RGB = 45, ETC2_RGBA8 = 47, ASTC_4x4 = 48 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
	public enum SpriteMeshType { FullRect = 0, Tight = 1 }

	public class Texture : Object
	{
		internal int _width = 4, _height = 4;

		public Texture() { }
		public virtual int width { get => _width; set => _width = Math.Max(0, value); }
		public virtual int height { get => _height; set => _height = Math.Max(0, value); }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
		/// <summary>
		/// Both axes share the one wrapMode in this stub, so setting wrapModeU also changes
		/// wrapModeV; Unity keeps the two axes separate.
		/// </summary>
		public TextureWrapMode wrapModeU { get => wrapMode; set => wrapMode = value; }
		public TextureWrapMode wrapModeV { get => wrapMode; set => wrapMode = value; }
		public int anisoLevel { get; set; } = 1;
		public float mipMapBias { get; set; }
		public virtual int mipmapCount => 1;
		public Vector2 texelSize => new Vector2(_width > 0 ? 1f / _width : 0f, _height > 0 ? 1f / _height : 0f);
		/// <summary>
		/// Always true in this stub; in Unity a texture not marked readable reports false.
		/// </summary>
		public virtual bool isReadable => true;
	}

	public class Texture2D : Texture
	{
		Color[] _pixels;
		Color _fill = Color.white;
		bool _mipChain;

		public Texture2D() { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
		{
			_width = Math.Max(1, width);
			_height = Math.Max(1, height);
			format = textureFormat;
			_mipChain = mipChain;
			_fill = new Color(205f / 255f, 205f / 255f, 205f / 255f, 205f / 255f);
		}

		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		public override int width { get => _width; set => throw new NotSupportedException("Texture2D size cannot be set; use Resize"); }
		public override int height { get => _height; set => throw new NotSupportedException("Texture2D size cannot be set; use Resize"); }
		public override int mipmapCount => _mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(_width, _height), 2)) : 1;
		public bool alphaIsTransparency { get; set; }

		static Texture2D _white, _black;
		public static Texture2D whiteTexture => _white != null ? _white : (_white = Filled(Color.white, "UnityWhite"));
		public static Texture2D blackTexture => _black != null ? _black : (_black = Filled(Color.black, "UnityBlack"));
		static Texture2D Filled(Color c, string n) => new Texture2D(4, 4) { _fill = c, name = n };

		Color[] Pixels
		{
			get
			{
				if (_pixels == null || _pixels.Length != _width * _height)
				{
					_pixels = new Color[_width * _height];
					for (int i = 0; i < _pixels.Length; i++) _pixels[i] = _fill;
				}
				return _pixels;
			}
		}

		bool In(int x, int y) => x >= 0 && y >= 0 && x < _width && y < _height;
		int Wrap(int v, int n) { if (wrapMode == TextureWrapMode.Clamp) return v < 0 ? 0 : v >= n ? n - 1 : v; v %= n; return v < 0 ? v + n : v; }

		public Color GetPixel(int x, int y) => Pixels[Wrap(y, _height) * _width + Wrap(x, _width)];
		/// <summary>
		/// Point sampling only: the one texel under (u, v) is returned with no blending of its
		/// neighbours, unlike Unity, which interpolates bilinearly.
		/// </summary>
		public Color GetPixelBilinear(float u, float v) => GetPixel((int)Math.Floor(u * _width), (int)Math.Floor(v * _height));
		public void SetPixel(int x, int y, Color color) { if (In(x, y)) Pixels[y * _width + x] = color; }
		public Color[] GetPixels() => GetPixels(0, 0, _width, _height);
		/// <summary>
		/// The mip level is ignored and the full-size pixels are always returned; Unity returns the
		/// pixels of the level asked for.
		/// </summary>
		public Color[] GetPixels(int miplevel) => GetPixels();

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel = 0)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > _width || y + blockHeight > _height)
				throw new ArgumentException("Texture rectangle is out of bounds");
			var a = new Color[blockWidth * blockHeight];
			var p = Pixels;
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					a[j * blockWidth + i] = p[(y + j) * _width + x + i];
			return a;
		}

		public void SetPixels(Color[] colors) => SetPixels(0, 0, _width, _height, colors);
		public void SetPixels(Color[] colors, int miplevel) => SetPixels(colors);

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel = 0)
		{
			if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
			var p = Pixels;
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					if (In(x + i, y + j)) p[(y + j) * _width + x + i] = colors[j * blockWidth + i];
		}

		public Color32[] GetPixels32(int miplevel = 0)
		{
			var p = Pixels;
			var a = new Color32[p.Length];
			for (int i = 0; i < p.Length; i++) a[i] = p[i];
			return a;
		}

		public void SetPixels32(Color32[] colors, int miplevel = 0)
		{
			var p = Pixels;
			for (int i = 0; i < p.Length && i < colors.Length; i++) p[i] = colors[i];
		}

		internal override Object CloneAsset()
		{
			var copy = (Texture2D)base.CloneAsset();
			if (_pixels != null) copy._pixels = (Color[])_pixels.Clone();
			return copy;
		}

		/// <summary>
		/// Does nothing in this stub; Unity uploads the changed pixels to the GPU here.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

		public bool Resize(int width, int height)
		{
			_width = Math.Max(1, width);
			_height = Math.Max(1, height);
			_pixels = null;
			return true;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; _mipChain = hasMipMap; return Resize(width, height); }

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			var p = Pixels;
			int w = (int)source.width, h = (int)source.height;
			for (int j = 0; j < h; j++)
				for (int i = 0; i < w; i++)
					if (In(destX + i, destY + j)) p[(destY + j) * _width + destX + i] = Color.black;
		}

		public bool LoadImage(byte[] data) => LoadImage(data, false);

		/// <summary>
		/// markNonReadable is ignored in this stub; in Unity it makes the texture no longer
		/// readable after loading.
		/// </summary>
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (ReadImageSize(data, out int w, out int h))
			{
				_width = w; _height = h; _pixels = null; _fill = Color.white;
				format = TextureFormat.RGBA32;
				return true;
			}
			// Unity shows an 8x8 "missing" texture for data it cannot read.
			_width = 8; _height = 8; _pixels = null; _fill = new Color(1f, 0f, 0f, 1f);
			return false;
		}

		internal static bool ReadImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null) return false;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte m = d[i + 1];
					if (m == 0xFF) { i++; continue; }
					if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
					int len = (d[i + 2] << 8) | d[i + 3];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return w > 0 && h > 0;
					}
					i += 2 + len;
				}
			}
			return false;
		}

		public byte[] EncodeToPNG()
		{
			var p = Pixels;
			var raw = new MemoryStream();
			for (int y = _height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < _width; x++)
				{
					Color c = p[y * _width + x];
					raw.WriteByte(ToByte(c.r)); raw.WriteByte(ToByte(c.g)); raw.WriteByte(ToByte(c.b)); raw.WriteByte(ToByte(c.a));
				}
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
			var ihdr = new byte[13];
			BigEndian(ihdr, 0, _width); BigEndian(ihdr, 4, _height);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		/// <summary>
		/// The quality is ignored and PNG bytes are returned; Unity returns JPEG-encoded data.
		/// </summary>
		public byte[] EncodeToJPG(int quality = 75) => EncodeToPNG();

		static byte ToByte(float f) => (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255f);
		static void BigEndian(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var len = new byte[4]; BigEndian(len, 0, data.Length);
			s.Write(len, 0, 4);
			var td = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) td[i] = (byte)type[i];
			Buffer.BlockCopy(data, 0, td, 4, data.Length);
			s.Write(td, 0, td.Length);
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in td) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1; }
			var c = new byte[4]; BigEndian(c, 0, (int)~crc);
			s.Write(c, 0, 4);
		}
	}

	public class Sprite : Object
	{
		public Sprite() { }
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect => rect;
		public Vector2 textureRectOffset => new Vector2(0f, 0f);
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Vector4 border { get; private set; }
		public bool packed => false;
		public Bounds bounds => new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f),
			new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

		// pivot is given relative to the rectangle (0..1) and kept in pixels, as Unity does.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0,
			SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default)
		{
			if (texture == null) return null;
			return new Sprite
			{
				name = texture.name,
				texture = texture,
				rect = rect,
				pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				pixelsPerUnit = pixelsPerUnit,
				border = border,
			};
		}
	}
}
