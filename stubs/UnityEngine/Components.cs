// Stand-in for the Unity engine's built-in components and assets. There is no renderer: cameras
// render a blank image, and a played sound prints one line naming the clip's object.
using System;
using System.IO;
using System.Linq;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public Rect rect = new Rect (0, 0, 1, 1);
		public RenderTexture targetTexture;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get {
				return Engine.objects.Where (o => o.tag == "MainCamera" && o.activeInHierarchy)
					.Select (o => o.GetComponent<Camera> ()).FirstOrDefault (c => !ReferenceEquals (c, null) && c.enabled);
			}
		}

		public float aspect { get { return Screen.width * rect.width / (Screen.height * rect.height); } }

		/// <summary>
		/// Render does nothing in this stub, while Unity's Camera.Render draws the camera's view
		/// into its target.
		/// </summary>
		public void Render () { }

		// Orthographic projection onto the camera's part of the screen, in pixels.
		public Vector3 WorldToScreenPoint (Vector3 p)
		{
			Vector3 l = Quaternion.Inverse (transform.rotation) * (p - transform.position);
			// Every camera is treated as orthographic here, while Unity also projects perspective
			// cameras.
			float px = rect.x + rect.width * (0.5f + l.x / (2f * orthographicSize * aspect));
			float py = rect.y + rect.height * (0.5f + l.y / (2f * orthographicSize));
			return new Vector3 (px * Screen.width, py * Screen.height, l.z);
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material materialField;
		public Material material { get { return materialField ?? (materialField = new Material ()); } set { materialField = value; } }
	}

	public class TrailRenderer : Renderer { }

	public class Collider : Component
	{
		public bool enabled = true;
		public float radius = 0.5f;
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Play only sets isPlaying, which stays true; no particles are emitted, while Unity's flag
		/// turns false once the system stops.
		/// </summary>
		public void Play () { isPlaying = true; }
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
	}

	public static class AudioListener
	{
		/// <summary>
		/// Nothing in this stub reads this flag, so setting it pauses no AudioSource, unlike Unity,
		/// where it pauses all audio.
		/// </summary>
		public static bool pause;
	}

	public class AudioSource : Behaviour
	{
		bool playing, paused;
		public bool isPlaying { get { return playing && !paused; } }

		public void Play ()
		{
			playing = true;
			paused = false;
			Console.WriteLine ("[audio] play " + name);
		}

		public void Stop () { playing = paused = false; }
		public void Pause () { paused = playing; }
	}

	public enum TextureFormat { Alpha8, RGB24, RGBA32, ARGB32 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public RenderTexture (int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Texture2D : Texture
	{
		byte[] rgb;

		public Texture2D (int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			// The format and mipmap arguments are ignored, and pixels are always stored as three
			// bytes each, whatever format Unity would use.
			rgb = new byte[width * height * 3];
		}

		internal Texture2D (int width, int height, byte[] rgb)
		{
			this.width = width;
			this.height = height;
			this.rgb = rgb;
		}

		// Nothing is rendered, so the pixels read are blank.
		public void ReadPixels (Rect source, int destX, int destY) { Array.Clear (rgb, 0, rgb.Length); }
		public void Apply () { }

		public byte[] EncodeToJPG ()
		{
			var stream = new MemoryStream ();
			new ImageWriter ().WriteJpg (rgb, width, height, ColorComponents.RedGreenBlue, stream, 75);
			return stream.ToArray ();
		}
	}
}
