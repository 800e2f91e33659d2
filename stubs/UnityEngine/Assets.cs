// Stand-in for the Unity engine (not Unity itself): Resources from the Resources/ folder, text, textures with
// real pixels (PNG and JPEG through served codecs), sprites, and audio, renderers and camera as plain holders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static Dictionary<string, List<string>> index;
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] textExt = { ".txt", ".xml", ".bytes", ".json" };
		static readonly string[] imageExt = { ".png", ".jpg", ".jpeg" };
		static readonly string[] audioExt = { ".wav", ".mp3", ".ogg" };

		static Dictionary<string, List<string>> Index()
		{
			if (index != null) return index;
			index = new Dictionary<string, List<string>>();
			if (!Directory.Exists(Engine.ResourcesPath)) return index;
			foreach (string file in Directory.GetFiles(Engine.ResourcesPath, "*", SearchOption.AllDirectories))
			{
				string rel = Path.GetRelativePath(Engine.ResourcesPath, file).Replace('\\', '/');
				string key = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length).ToLowerInvariant();
				if (!index.TryGetValue(key, out List<string> list)) index[key] = list = new List<string>();
				list.Add(file);
			}
			return index;
		}

		static string[] Extensions(Type type)
		{
			if (type == typeof(TextAsset)) return textExt;
			if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Sprite)) return imageExt;
			if (type == typeof(AudioClip)) return audioExt;
			// A GameObject has no prefab asset here, unlike Unity: it is built from a .txt view
			// file, and LoadFile only builds one for paths under views/.
			if (type == typeof(GameObject)) return new[] { ".txt" };
			return null;
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type type)
		{
			string key = path.Replace('\\', '/').Trim('/').ToLowerInvariant();
			if (!Index().TryGetValue(key, out List<string> files)) return null;
			foreach (string file in files)
			{
				Object asset = LoadFile(key, file, type);
				if (asset != null) return asset;
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string key = path.Replace('\\', '/').Trim('/').ToLowerInvariant();
			List<T> list = new List<T>();
			foreach (KeyValuePair<string, List<string>> pair in Index())
			{
				if (pair.Key != key && !pair.Key.StartsWith(key + "/")) continue;
				foreach (string file in pair.Value)
				{
					if (LoadFile(pair.Key, file, typeof(T)) is T asset) list.Add(asset);
				}
			}
			return list.ToArray();
		}

		static Object LoadFile(string key, string file, Type type)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			Type kind = type;
			if (kind == typeof(Object))
			{
				if (Array.IndexOf(textExt, ext) >= 0) kind = key.StartsWith("views/") ? typeof(GameObject) : typeof(TextAsset);
				else if (Array.IndexOf(imageExt, ext) >= 0) kind = typeof(Texture2D);
				else if (Array.IndexOf(audioExt, ext) >= 0) kind = typeof(AudioClip);
				else return null;
			}
			string[] exts = Extensions(kind);
			if (exts == null || Array.IndexOf(exts, ext) < 0) return null;
			string cacheKey = kind.Name + ":" + file;
			if (cache.TryGetValue(cacheKey, out Object cached) && cached) return cached;
			string name = Path.GetFileNameWithoutExtension(file);
			Object asset;
			if (kind == typeof(TextAsset)) asset = new TextAsset(File.ReadAllBytes(file));
			else if (kind == typeof(GameObject)) asset = key.StartsWith("views/") ? ViewLoader.Load(key.Substring(6)) : null;
			else if (kind == typeof(AudioClip)) asset = new AudioClip();
			else
			{
				Texture2D tex = new Texture2D(2, 2);
				tex.LoadImage(File.ReadAllBytes(file));
				tex.name = name;
				asset = kind == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
			}
			if (asset == null) return null;
			if (!(asset is GameObject)) asset.name = name;
			cache[cacheKey] = asset;
			return asset;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset(byte[] data) { this.data = data; }

		public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }

		public byte[] bytes { get { return data; } }
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
	}

	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear,
	}

	public class Texture : Object
	{
		public FilterMode filterMode = FilterMode.Bilinear;

		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			pixels = new Color[width * height];
		}

		Color Store(Color c)
		{
			if (format == TextureFormat.RGB24) c.a = 1f;
			return c;
		}

		public Color GetPixel(int x, int y)
		{
			// Out-of-range coordinates are always clamped to the edge in this stub, while Unity
			// clamps or repeats them according to the texture's wrap mode.
			x = Mathf.Clamp(x, 0, width - 1);
			y = Mathf.Clamp(y, 0, height - 1);
			return pixels[y * width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= width || y >= height) return;
			pixels[y * width + x] = Store(color);
		}

		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * width - 0.5f, fy = v * height - 0.5f;
			int x0 = Mathf.FloorToInt(fx), y0 = Mathf.FloorToInt(fy);
			float tx = fx - x0, ty = fy - y0;
			Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
			Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
			return Color.Lerp(bottom, top, ty);
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = pixels[(y + j) * width + x + i];
			}
			return block;
		}

		public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (x < 0 || y < 0 || x + blockWidth > width || y + blockHeight > height || colors.Length < blockWidth * blockHeight)
			{
				throw new ArgumentException("Texture2D.SetPixels: the block does not fit the texture");
			}
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++) pixels[(y + j) * width + x + i] = Store(colors[j * blockWidth + i]);
			}
		}

		/// <summary>
		/// Apply does nothing here, unlike Unity, which uploads the pixels to the GPU; this stub
		/// reads its pixel array directly, so GetPixel and the encoders see changes without it.
		/// </summary>
		public void Apply() { }

		public void Apply(bool updateMipmaps) { }

		/// <summary>Reads from the screen; this engine draws nothing, so the screen is black.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			for (int j = 0; j < (int)source.height; j++)
			{
				for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.black);
			}
		}

		public bool LoadImage(byte[] data)
		{
			if (data.Length > 8 && data[0] == 0x89 && data[1] == (byte)'P')
			{
				BigGustave.Png png = BigGustave.Png.Open(data);
				Resize(png.Width, png.Height);
				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < width; x++)
					{
						BigGustave.Pixel p = png.GetPixel(x, height - 1 - y);
						pixels[y * width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, png.HasAlphaChannel ? p.A / 255f : 1f);
					}
				}
				return true;
			}
			if (data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8)
			{
				using (BitMiracle.LibJpeg.JpegImage jpg = new BitMiracle.LibJpeg.JpegImage(new MemoryStream(data)))
				{
					Resize(jpg.Width, jpg.Height);
					for (int y = 0; y < height; y++)
					{
						BitMiracle.LibJpeg.SampleRow row = jpg.GetRow(height - 1 - y);
						for (int x = 0; x < width; x++)
						{
							BitMiracle.LibJpeg.Sample s = row.GetAt(x);
							float r = s.GetComponent(0) / 255f;
							pixels[y * width + x] = s.ComponentCount >= 3 ? new Color(r, s.GetComponent(1) / 255f, s.GetComponent(2) / 255f, 1f) : new Color(r, r, r, 1f);
						}
					}
				}
				return true;
			}
			return false;
		}

		void Resize(int w, int h)
		{
			width = w;
			height = h;
			pixels = new Color[w * h];
		}

		static byte Byte(float v) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f); }

		public byte[] EncodeToPNG()
		{
			bool alpha = format != TextureFormat.RGB24;
			BigGustave.PngBuilder builder = BigGustave.PngBuilder.Create(width, height, alpha);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[(height - 1 - y) * width + x];
					builder.SetPixel(new BigGustave.Pixel(Byte(c.r), Byte(c.g), Byte(c.b), alpha ? Byte(c.a) : (byte)255, false), x, y);
				}
			}
			return builder.Save(new BigGustave.PngBuilder.SaveOptions());
		}

		public byte[] EncodeToJPG() { return EncodeToJPG(75); }

		public byte[] EncodeToJPG(int quality)
		{
			BitMiracle.LibJpeg.SampleRow[] rows = new BitMiracle.LibJpeg.SampleRow[height];
			for (int y = 0; y < height; y++)
			{
				byte[] row = new byte[width * 3];
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[(height - 1 - y) * width + x];
					row[x * 3] = Byte(c.r);
					row[x * 3 + 1] = Byte(c.g);
					row[x * 3 + 2] = Byte(c.b);
				}
				rows[y] = new BitMiracle.LibJpeg.SampleRow(row, width, 8, 3);
			}
			using (BitMiracle.LibJpeg.JpegImage jpg = new BitMiracle.LibJpeg.JpegImage(rows, BitMiracle.LibJpeg.Colorspace.RGB))
			{
				MemoryStream output = new MemoryStream();
				jpg.WriteJpeg(output, new BitMiracle.LibJpeg.CompressionParameters { Quality = quality });
				return output.ToArray();
			}
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture.name };
		}
	}

	public sealed class AudioClip : Object { }

	public sealed class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, while Unity's Shader.Find returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }

		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type[] types;

		public RequireComponent(Type type) { types = new[] { type }; }

		public RequireComponent(Type type, Type type2) { types = new[] { type, type2 }; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public float startWidth = 1f;
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;

		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip != null; }

		public void Pause() { isPlaying = false; }

		public void Stop() { isPlaying = false; }

		/// <summary>
		/// Plays nothing and leaves isPlaying unchanged, unlike Unity, where the clip is heard at
		/// the given volume scale.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public sealed class Camera : Behaviour
	{
		/// <summary>
		/// Takes the first camera that FindObjectOfType finds, whatever its tag, while Unity's
		/// Camera.main is the first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }

		/// <summary>
		/// Returns the world position unchanged, unlike Unity, which projects it through the camera
		/// to screen pixel coordinates.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
	}
}
