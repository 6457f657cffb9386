// Part of the Unity engine stand-in: renderers, materials, textures, cameras, screen (nothing is drawn).
using System.Linq;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, unlike Unity, which returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public void SetFloat(string propertyName, float value) { }
		/// <summary>
		/// Only _MainTex is kept; Unity stores a texture under any property name.
		/// </summary>
		public void SetTexture(string propertyName, Texture value) { if (propertyName == "_MainTex") mainTexture = value; }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

	public class Texture : Object
	{
		internal int _width = 2, _height = 2;
		public virtual int width { get => _width; set => _width = value; }
		public virtual int height { get => _height; set => _height = value; }
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { _width = width; _height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { _width = width; _height = height; }
		// Reads the size from a PNG header; no pixels are decoded.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			_width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			_height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material _material;
		public Material material
		{
			get => _material ?? (_material = new Material { name = "Default-Material" });
			set => _material = value;
		}
		/// <summary>
		/// Both properties share one material here, whereas Unity's material gives each renderer
		/// its own copy of the shared one.
		/// </summary>
		public Material sharedMaterial { get => material; set => material = value; }
	}
	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];
		public Color startColor = Color.white, endColor = Color.white;
		public float startWidth = 1f, endWidth = 1f;
		public void SetPosition(int index, Vector3 position) { if (index >= positions.Length) System.Array.Resize(ref positions, index + 1); positions[index] = position; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	// Simple orthographic mapping: the screen is 2*orthographicSize world units high, centred on the camera.
	public class Camera : Behaviour
	{
		internal static Camera s_main;
		public float orthographicSize = 5f;

		// The first live enabled camera (tagged MainCamera first); one is made when there is none.
		public static Camera main
		{
			get
			{
				var cams = FindObjectsOfType<Camera>().Where(c => c.enabled).ToList();
				// Unity looks only at cameras tagged MainCamera and returns null when none is
				// found.
				var cam = cams.FirstOrDefault(c => c.gameObject.tag == "MainCamera") ?? cams.FirstOrDefault();
				if (cam != null) return cam;
				if (s_main == null) s_main = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
				return s_main;
			}
		}
		float UnitsPerPixel => 2f * orthographicSize / Screen.height;

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			var c = transform.position;
			return new Vector3((w.x - c.x) / UnitsPerPixel + Screen.width / 2f, (w.y - c.y) / UnitsPerPixel + Screen.height / 2f, w.z - c.z);
		}
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public sealed class Screen
	{
		public static int width => StandInEngine.ScreenWidth;
		public static int height => StandInEngine.ScreenHeight;
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
	}

	public sealed class SystemInfo
	{
		public static string deviceModel => "StandIn Device";
		public static string operatingSystem => "Android OS 4.4.2 / API-19";
		public static int systemMemorySize => 2048;
	}
}
