// Stand-in for the Unity engine: camera, materials, render textures, sprites, particles and
// sound. Nothing is drawn; a sound played prints the clip's name.
using System;
using System.Linq;

namespace UnityEngine {
	public enum DepthTextureMode { None, Depth }

	/// <summary>The screen is 800 x 600 pixels, one pixel one world unit, its centre on the camera.</summary>
	public class Camera : Behaviour {
		public DepthTextureMode depthTextureMode;
		public static Camera main => Object.FindObjectsOfType<Camera> ().FirstOrDefault ();

		public Vector3 ScreenToWorldPoint (Vector3 p) {
			return transform.position + new Vector3 (p.x - 400, p.y - 300, p.z);
		}

		public Vector3 WorldToScreenPoint (Vector3 p) {
			var v = p - transform.position;
			return new Vector3 (v.x + 400, v.y + 300, v.z);
		}
	}

	public class Shader : Object {
		public static Shader Find (string name) { return new Shader { name = name }; }
	}

	public class Material : Object {
		public Shader shader;
		public Color color = Color.white;
		public Material (Shader shader) { this.shader = shader; name = shader.name; }
	}

	public class RenderTexture : Object {
		/// <summary>The material of the last Blit into this texture.</summary>
		public Material drawnWith;
	}

	public static class Graphics {
		public static void Blit (RenderTexture source, RenderTexture dest, Material mat) { dest.drawnWith = mat; }
	}

	public static class RenderSettings {
		public static Material skybox;
	}

	public class SpriteRenderer : Behaviour {
		public Color color = Color.white;
	}

	public class ParticleSystem : Component {
		public bool isPlaying = true;
		bool emitting = true;

		public struct EmissionModule {
			internal ParticleSystem system;
			public bool enabled { get { return system.emitting; } set { system.emitting = value; } }
		}

		public EmissionModule emission => new EmissionModule { system = this };
		public void Stop () { isPlaying = false; }
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		public void PlayOneShot (AudioClip clip, float volumeScale = 1) { Console.WriteLine ("sound: " + clip.name); }
	}
}
