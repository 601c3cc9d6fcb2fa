// Stand-in for Unity's art, animation and sound types. Nothing is drawn or heard: textures keep real
// pixels (and read and write real PNG files), materials, lights, animators, particle systems, audio
// sources and mixers keep the values and states that the code sets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine.Audio;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBAHalf = 17 }
	public enum TextureWrapMode { Repeat }

	public class Texture : Object
	{
		internal Color[] pixels;
		internal int w, h;
		public int width { get { return w; } internal set { Resize(value, h); } }
		public int height { get { return h; } internal set { Resize(w, value); } }
		public TextureWrapMode wrapMode;
		internal void Resize(int width, int height)
		{
			w = width; h = height;
			pixels = new Color[width * height];
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { Resize(width, height); }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) { Resize(width, height); }
		public static Texture2D blackTexture { get { Texture2D t = new Texture2D(4, 4) { name = "blackTexture" }; t.SetPixels(Enumerable.Repeat(Color.black, 16).ToArray()); return t; } }

		/// <summary>
		/// Out-of-range coordinates are always clamped to the edge here, whatever wrapMode says;
		/// Unity clamps or repeats them by the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)]; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = color; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
		public void SetPixels32(Color32[] colors) { SetPixels(colors.Select(c => (Color)c).ToArray()); }
		/// <summary>
		/// Does nothing in this stub; Unity uploads the changed pixels to the GPU, while here every
		/// read uses the pixel array directly.
		/// </summary>
		public void Apply() { }
		/// <summary>
		/// With no active RenderTexture this stub writes black; Unity then reads from the screen.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture from = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, from == null ? Color.black : from.pixels[Mathf.Clamp((int)source.y + y, 0, from.h - 1) * from.w + Mathf.Clamp((int)source.x + x, 0, from.w - 1)]);
		}

		// PNG, 8-bit RGBA, rows from the top as the format stores them.
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++) { Color32 c = pixels[y * w + x]; raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4); }
			}
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			Chunk(png, "IHDR", BigEndian(w).Concat(BigEndian(h)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
			Chunk(png, "IDAT", packed.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		public bool LoadImage(byte[] data)
		{
			// Only 8-bit, non-interlaced PNG in RGB or RGBA is read; anything else, JPG included,
			// gives false, though Unity's LoadImage also reads JPG.
			if (data == null || data.Length < 8 || data[1] != 'P') return false;
			int width = 0, height = 0, colorType = 0, pos = 8;
			MemoryStream idat = new MemoryStream();
			while (pos + 8 <= data.Length)
			{
				int len = ReadInt(data, pos);
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				if (type == "IHDR")
				{
					width = ReadInt(data, pos + 8); height = ReadInt(data, pos + 12); colorType = data[pos + 17];
					if (data[pos + 16] != 8 || (colorType != 2 && colorType != 6) || data[pos + 20] != 0) return false;
				}
				else if (type == "IDAT") idat.Write(data, pos + 8, len);
				pos += len + 12;
			}
			int bpp = colorType == 6 ? 4 : 3, stride = width * bpp;
			MemoryStream raw = new MemoryStream();
			idat.Position = 0;
			using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(raw);
			byte[] r = raw.ToArray(), prev = new byte[stride], row = new byte[stride];
			Resize(width, height);
			for (int y = 0; y < height; y++)
			{
				int filter = r[y * (stride + 1)];
				for (int i = 0; i < stride; i++)
				{
					int a = i >= bpp ? row[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0, v = r[y * (stride + 1) + 1 + i];
					int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
					row[i] = (byte)(v + (filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0));
				}
				for (int x = 0; x < width; x++)
					pixels[(height - 1 - y) * width + x] = new Color32(row[x * bpp], row[x * bpp + 1], row[x * bpp + 2], bpp == 4 ? row[x * bpp + 3] : (byte)255);
				byte[] swap = prev; prev = row; row = swap;
			}
			return true;
		}
		static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
		static int ReadInt(byte[] d, int p) { return d[p] << 24 | d[p + 1] << 16 | d[p + 2] << 8 | d[p + 3]; }
		static void Chunk(Stream s, string type, byte[] body)
		{
			byte[] head = System.Text.Encoding.ASCII.GetBytes(type);
			s.Write(BigEndian(body.Length), 0, 4);
			s.Write(head, 0, 4);
			s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in head.Concat(body))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			s.Write(BigEndian((int)~crc), 0, 4);
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { Resize(width, height); }
		internal void CopyFrom(Texture2D source)
		{
			if (source == null) return;
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++) pixels[y * w + x] = source.GetPixel(x * source.width / w, y * source.height / h);
		}
	}

	public class Shader : Object { }

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }
		// A copy with the source's values, as Renderer.material makes on first use.
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
			properties = new Dictionary<string, object>(source.properties);
		}
		public Shader shader;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = new Vector2(1, 1);
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		internal Material() { }
		public void SetFloat(string property, float value) { properties[property] = value; }
		public void SetColor(string property, Color value) { properties[property] = value; }
		public void SetTexture(string property, Texture value) { properties[property] = value; }
		/// <summary>
		/// Offset and scale get their own keys, so for "_MainTex" they leave mainTextureOffset and
		/// mainTextureScale unchanged, unlike Unity, where they are the same values.
		/// </summary>
		public void SetTextureOffset(string property, Vector2 value) { properties[property + "_ST.offset"] = value; }
		public void SetTextureScale(string property, Vector2 value) { properties[property + "_ST.scale"] = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		[SerializeField] Material sharedMaterial;
		bool ownMaterial;
		// Each renderer gets its own copy of the shared material the first time the code asks for it.
		public Material material
		{
			get
			{
				if (!ownMaterial && sharedMaterial != null) sharedMaterial = new Material(sharedMaterial);
				ownMaterial = true;
				return sharedMaterial;
			}
			set { sharedMaterial = value; ownMaterial = true; }
		}
		// The renderer's own copies of its materials, as Unity gives them: here its one material.
		public Material[] materials { get { return sharedMaterial == null ? new Material[0] : new[] { material }; } }
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
	}
	public class MeshRenderer : Renderer { }

	public class Mesh : Object
	{
		public Vector2[] uv = new Vector2[0];
	}
	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public bool isStopped { get { return !isPlaying; } }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public enum LightRenderMode { Auto, ForcePixel, ForceVertex }
	public enum LightShadows { None, Hard, Soft }
	public class Light : Behaviour
	{
		public float intensity = 1f;
		public float range = 10f;
		public Color color = Color.white;
		public LightRenderMode renderMode;
		public LightShadows shadows;
	}

	public class RuntimeAnimatorController : Object { }
	public class AnimationCurve { }

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		internal readonly List<string> triggers = new List<string>();
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
		public void SetTrigger(string name) { triggers.Add(name); }
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
	}
	public class AnimationState
	{
		public string name;
		public float speed = 1f;
		public float time;
		public float length;
	}
	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public List<AnimationState> states = new List<AnimationState>();
		/// <summary>
		/// Only rewinds the named state to time 0; unlike Unity, nothing then plays or advances.
		/// </summary>
		public bool Play(string animation)
		{
			AnimationState state = states.FirstOrDefault(s => s.name == animation);
			if (state == null) return false;
			state.time = 0f;
			return true;
		}
		public IEnumerator GetEnumerator() { return states.GetEnumerator(); }
	}

	public class AudioClip : Object { }
	public enum AudioRolloffMode { Logarithmic, Linear }
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public AudioMixerGroup outputAudioMixerGroup;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public float spatialBlend;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public AudioRolloffMode rolloffMode;
		bool paused;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; paused = false; }
		public void Stop() { isPlaying = false; paused = false; }
		public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
		public void UnPause() { if (paused) { isPlaying = true; paused = false; } }
	}

	public static class QualitySettings
	{
		public static string[] names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
		/// <summary>
		/// The six names and the starting level 3 are fixed here; in Unity both come from the
		/// project's quality settings.
		/// </summary>
		static int level = 3;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, names.Length - 1); }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> exposed = new Dictionary<string, float>();
		/// <summary>
		/// Any name is stored and gives true, and GetFloat gives false until that name is set; in
		/// Unity only exposed parameters work, and they hold their mixer values from the start.
		/// </summary>
		public bool SetFloat(string name, float value) { exposed[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return exposed.TryGetValue(name, out value); }
	}
	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer;
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On }
}
