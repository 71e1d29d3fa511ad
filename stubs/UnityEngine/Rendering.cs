// Stand-in for Unity's rendering and audio components: nothing is drawn, but renderers, materials,
// meshes, texts and particles keep the state the game sets, and every sound started prints a line.
// Part of the plain UnityEngine stand-in.
using System.Collections.Generic;

namespace UnityEngine {
	public class Texture : Object {}
	public class Texture2D : Texture {}
	public class Sprite : Object {}

	public class Material : Object {
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Texture mainTexture;

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetFloat(string property, float value) { floats[property] = value; }
		public float GetFloat(string property) { float v; return floats.TryGetValue(property, out v) ? v : 0; }
		public void SetColor(string property, Color value) { colors[property] = value; }
		public Color GetColor(string property) { Color c; return colors.TryGetValue(property, out c) ? c : Color.white; }
		public bool HasColor(string property) { return colors.ContainsKey(property); }

		internal Material Copy() {
			Material m = new Material { name = name, mainTexture = mainTexture };
			m.floats = new Dictionary<string, float>(floats);
			m.colors = new Dictionary<string, Color>(colors);
			return m;
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material instance;
		public Material material {
			// Each read gives the same stored material, which starts blank. Unity instead copies
			// the shared material for this renderer on first read.
			get { return instance ?? (instance = new Material()); }
			set { instance = value; }
		}
	}

	public class MeshRenderer : Renderer {}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
		public int sortingOrder;
		public string sortingLayerName = "Default";
	}

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public Color[] colors = new Color[0];

		internal Mesh Copy() {
			return new Mesh { name = name, vertices = (Vector3[])vertices.Clone(), colors = (Color[])colors.Clone() };
		}
	}

	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public class TextMesh : Component {
		public string text = "";
	}

	public class ParticleSystem : Component {
		public bool isPlaying;
		public Color startColor = Color.white;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Animator : Behaviour {}

	public static class Shader {
		public static void WarmupAllShaders() {}
	}

	public class AudioClip : Object {
		public float length;
		public AudioClip(string name, float length) {
			this.name = name;
			this.length = length;
		}
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public float time;
		bool playing, paused;

		public bool isPlaying { get { return playing; } }

		public void Play() {
			if (!paused) {
				time = 0;
			}
			paused = false;
			playing = clip != null;
			Engine.Output("sound: " + (clip == null ? "none" : clip.name));
		}

		public void Pause() {
			paused = playing;
			playing = false;
		}

		/// <summary>
		/// This stub only prints a line; Unity creates a temporary object that plays the clip.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
			Engine.Output("sound: " + clip.name);
		}

		internal void Tick(float deltaTime) {
			if (!playing) {
				return;
			}
			time += deltaTime * pitch;
			if (time >= clip.length) {
				if (loop) {
					time %= clip.length;
				} else {
					time = 0;
					playing = false;
				}
			}
		}
	}
}
