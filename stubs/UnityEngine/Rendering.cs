// Stand-in for the Unity engine: renderers, materials, textures, camera, text and audio; nothing is drawn or heard.

namespace UnityEngine
{
	public enum TextureFormat { ARGB32 = 5 }

	public class Texture : Object
	{
		internal int w, h;
		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { w = width; h = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public void Apply() { }
		// Reads the size from PNG, JPEG or GIF data; anything else gives Unity's 8x8 placeholder.
		public bool LoadImage(byte[] data)
		{
			int iw, ih;
			bool ok = ImageSize(data, out iw, out ih);
			w = ok ? iw : 8; h = ok ? ih : 8;
			return ok;
		}
		static bool ImageSize(byte[] d, out int width, out int height)
		{
			width = height = 0;
			if (d == null || d.Length < 24) return false;
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return true;
			}
			if (d[0] == 'G' && d[1] == 'I' && d[2] == 'F') { width = d[6] | (d[7] << 8); height = d[8] | (d[9] << 8); return true; }
			if (d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length && d[i] == 0xFF)
				{
					byte m = d[i + 1];
					int len = (d[i + 2] << 8) | d[i + 3];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
					{
						height = (d[i + 5] << 8) | d[i + 6];
						width = (d[i + 7] << 8) | d[i + 8];
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// Find gives a new shader for any name in this stub, unlike Unity, which returns null when
		/// no shader has that name.
		/// </summary>
		public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { name = source.name; shader = source.shader; mainTexture = source.mainTexture; }
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
	}

	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		bool instanced;
		public bool enabled { get; set; } = true;
		/// <summary>
		/// bounds is an empty box at the transform's position here, unlike Unity, which gives the
		/// world box enclosing the renderer's mesh.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; instanced = false; }
		}
		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); instanced = false; } }
		// Like Unity, the first read of material gives this renderer its own copies.
		public Material material
		{
			get { Instance(); return shared.Length > 0 ? shared[0] : null; }
			set { sharedMaterial = value; instanced = true; }
		}
		void Instance()
		{
			if (instanced) return;
			instanced = true;
			if (shared.Length == 0) shared = new Material[] { new Material((Shader)null) };
			for (int i = 0; i < shared.Length; i++)
				if ((object)shared[i] != null) { Material m = new Material(shared[i]); m.name = shared[i].name + " (Instance)"; shared[i] = m; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { public float time { get; set; } = 5f; }

	public class ParticleSystem : Component { }

	public class Camera : Behaviour
	{
		float[] cull = new float[32];
		public float fieldOfView { get; set; } = 60f;
		public float[] layerCullDistances { get { return (float[])cull.Clone(); } set { cull = (float[])value.Clone(); } }
	}

	public class GUIElement : Behaviour { }
	public class GUIText : GUIElement
	{
		public string text { get; set; } = "";
	}
	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	public class AudioListener : Behaviour
	{
		public static bool pause;
	}
	public class AudioClip : Object { }
	// Play starts and Stop ends isPlaying; without sound a clip never finishes by itself.
	public class AudioSource : Behaviour
	{
		bool playing;
		public AudioClip clip { get; set; }
		public bool isPlaying { get { return playing; } }
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}
}
