// Stand-in for the Unity engine's rendering types: Camera, Renderer, Material, Shader, textures, particles,
// RenderSettings, QualitySettings. Nothing is drawn; each object keeps what is set on it.
// Real: Renderer.bounds (world box of the MeshFilter's mesh), Renderer.material (a per-renderer copy, as in Unity),
// Camera's perspective projection (WorldToScreenPoint/ScreenToWorldPoint), Texture2D.EncodeToPNG (a valid PNG
// of the texture's size, blank as nothing is drawn).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000;
		public float depth;
		public Rect rect = new Rect (0, 0, 1, 1);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;
		float? fixedAspect;

		public float aspect {
			get { return fixedAspect ?? (float)pixelWidth / pixelHeight; }
			set { fixedAspect = value; }
		}
		int targetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		int targetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public int pixelWidth { get { return (int)(rect.width * targetWidth); } }
		public int pixelHeight { get { return (int)(rect.height * targetHeight); } }

		/// <summary>
		/// An empty body: nothing is drawn, while Unity renders the camera's view at once.
		/// </summary>
		public void Render () { }

		// Screen pixels (from the bottom left) and z, the distance in front of the camera.
		public Vector3 WorldToScreenPoint (Vector3 p)
		{
			Vector3 v = Quaternion.Inverse (transform.rotation) * (p - transform.position);
			float t = Mathf.Tan (fieldOfView * 0.5f * Mathf.Deg2Rad);
			float x = v.x / (v.z * t * aspect), y = v.y / (v.z * t);
			return new Vector3 (rect.x * targetWidth + (x + 1) * 0.5f * pixelWidth, rect.y * targetHeight + (y + 1) * 0.5f * pixelHeight, v.z);
		}
		public Vector3 ScreenToWorldPoint (Vector3 s)
		{
			float t = Mathf.Tan (fieldOfView * 0.5f * Mathf.Deg2Rad);
			float x = (s.x - rect.x * targetWidth) / pixelWidth * 2 - 1, y = (s.y - rect.y * targetHeight) / pixelHeight * 2 - 1;
			Vector3 v = new Vector3 (x * s.z * t * aspect, y * s.z * t, s.z);
			return transform.position + transform.rotation * v;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] mats = new Material[0];

		// Reading gives this renderer's own copies; a shared material is copied on first read, as Unity does.
		public Material[] materials {
			get {
				Material[] m = (Material[])mats.Clone ();
				for (int i = 0; i < m.Length; i++)
					if (m [i] != null && m [i].owner != this) {
						m [i] = new Material (m [i]);
						m [i].name += " (Instance)";
						m [i].owner = this;
					}
				mats = (Material[])m.Clone ();
				return m;
			}
			set { mats = (Material[])value.Clone (); }
		}
		public Material material {
			get { return mats.Length == 0 ? null : materials [0]; }
			set {
				if (mats.Length == 0)
					mats = new Material[1];
				else
					mats = (Material[])mats.Clone ();
				mats [0] = value;
			}
		}

		public Material sharedMaterial { get { return mats.Length == 0 ? null : mats [0]; } set { material = value; } }

		// The world box of the mesh on this object's MeshFilter.
		public Bounds bounds {
			get {
				MeshFilter mf = GetComponent<MeshFilter> ();
				Bounds lb = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds ();
				Matrix4x4 m = transform.localToWorldMatrix;
				Bounds b = new Bounds (m.MultiplyPoint3x4 (lb.center), Vector3.zero);
				Vector3 e = lb.extents;
				for (int i = 0; i < 8; i++)
					b.Encapsulate (m.MultiplyPoint3x4 (lb.center + new Vector3 ((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class Shader : Object
	{
		internal Shader () { }
		/// <summary>
		/// A new shader is made for any name, so this never gives null; Unity returns null for a
		/// shader it cannot find.
		/// </summary>
		public static Shader Find (string name)
		{
			Shader s = new Shader ();
			s.name = name;
			return s;
		}
	}

	public class Material : Object
	{
		internal Renderer owner;
		public Shader shader;
		public int renderQueue = -1;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color> ();
		readonly Dictionary<string, float> floats = new Dictionary<string, float> ();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture> ();
		readonly Dictionary<string, string> tags = new Dictionary<string, string> ();
		readonly HashSet<string> keywords = new HashSet<string> ();

		internal Material () { }
		public Material (Shader shader)
		{
			this.shader = shader;
		}
		public Material (Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			colors = new Dictionary<string, Color> (source.colors);
			floats = new Dictionary<string, float> (source.floats);
			textures = new Dictionary<string, Texture> (source.textures);
			tags = new Dictionary<string, string> (source.tags);
			keywords = new HashSet<string> (source.keywords);
		}

		public Color color { get { return GetColor ("_Color"); } set { SetColor ("_Color", value); } }
		public Texture mainTexture { get { return GetTexture ("_MainTex"); } set { SetTexture ("_MainTex", value); } }

		public void SetColor (string prop, Color c) { colors [prop] = c; }
		// A colour never set reads white, the default the game's shaders give their "_Color".
		public Color GetColor (string prop) { Color c; return colors.TryGetValue (prop, out c) ? c : Color.white; }
		public void SetFloat (string prop, float f) { floats [prop] = f; }
		public float GetFloat (string prop) { float f; return floats.TryGetValue (prop, out f) ? f : 0; }
		public void SetInt (string prop, int i) { floats [prop] = i; }
		public void SetTexture (string prop, Texture t) { textures [prop] = t; }
		public Texture GetTexture (string prop) { Texture t; return textures.TryGetValue (prop, out t) ? t : null; }
		public void SetOverrideTag (string tag, string value) { tags [tag] = value; }
		public void EnableKeyword (string k) { keywords.Add (k); }
		public void DisableKeyword (string k) { keywords.Remove (k); }
	}

	public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public class Texture2D : Texture
	{
		public TextureFormat format = TextureFormat.RGBA32;
		internal byte[] imageBytes;

		public Texture2D (int width, int height)
		{
			this.width = width;
			this.height = height;
		}
		/// <summary>
		/// The mipmap argument is ignored; Unity builds a mip chain for the texture when it is
		/// true.
		/// </summary>
		public Texture2D (int width, int height, TextureFormat format, bool mipmap) : this (width, height) { this.format = format; }

		// Keeps the bytes; the image is not decoded, so the size stays as it was.
		public bool LoadImage (byte[] data)
		{
			imageBytes = data;
			return true;
		}
		// Nothing is drawn: pixels are neither kept nor read, and the encoded image is blank.
		public void SetPixel (int x, int y, Color c) { }
		/// <summary>
		/// Does nothing here; Unity uploads the texture's pixel changes to the graphics card.
		/// </summary>
		public void Apply () { }
		public void ReadPixels (Rect source, int destX, int destY) { }
		public byte[] EncodeToPNG () { return BlankPNG (width, height); }

		// A PNG of width x height black RGB pixels: rows of zeros, each after its filter byte, zlib-compressed.
		internal static byte[] BlankPNG (int width, int height)
		{
			MemoryStream pixels = new MemoryStream ();
			using (ZLibStream z = new ZLibStream (pixels, CompressionLevel.Optimal)) {
				byte[] row = new byte[1 + width * 3];
				for (int y = 0; y < height; y++)
					z.Write (row, 0, row.Length);
			}
			byte[] header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian (header, width);
			BinaryPrimitives.WriteInt32BigEndian (header.AsSpan (4), height);
			header [8] = 8;
			header [9] = 2;
			MemoryStream png = new MemoryStream ();
			png.Write (new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			Chunk (png, "IHDR", header);
			Chunk (png, "IDAT", pixels.ToArray ());
			Chunk (png, "IEND", new byte[0]);
			return png.ToArray ();
		}

		// Length, type, data and the CRC-32 of type and data.
		static void Chunk (MemoryStream png, string type, byte[] data)
		{
			byte[] c = new byte[12 + data.Length];
			BinaryPrimitives.WriteInt32BigEndian (c, data.Length);
			System.Text.Encoding.ASCII.GetBytes (type, 0, 4, c, 4);
			data.CopyTo (c, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++) {
				crc ^= c [i];
				for (int k = 0; k < 8; k++)
					crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
			}
			BinaryPrimitives.WriteUInt32BigEndian (c.AsSpan (8 + data.Length), ~crc);
			png.Write (c, 0, c.Length);
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public int depth;
		public RenderTexture (int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}
	}

	public class Cubemap : Texture
	{
		internal Cubemap () { }
	}

	public class Font : Object { }

	public static class RenderSettings
	{
		public static Color ambientLight;
		public static Material skybox;
	}

	public static class QualitySettings
	{
		public static int vSyncCount = 1;
	}

	public struct Resolution
	{
		public int width, height;
	}

	public class ParticleSystem : Component
	{
		bool playing = true;
		public bool isPlaying { get { return playing; } }
		/// <summary>
		/// Play and Stop only flip the flag read by isPlaying; no particles are emitted or cleared,
		/// unlike Unity.
		/// </summary>
		public void Play () { playing = true; }
		public void Stop () { playing = false; }
	}

	// The legacy particle components.
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float maxEmission;
		public Vector3 localVelocity;
	}

	public class ParticleAnimator : Component
	{
		public Vector3 force;
	}

	public class ParticleRenderer : Renderer { }
}
