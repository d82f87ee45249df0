// Stand-in of Unity's animation, sound, GUI, input, camera, texture, renderer and terrain types for
// running the project's scripts without Unity. Nothing is drawn or heard: states, times and what
// was drawn are kept so the scripts' results can be read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length = 1f;
	}

	public sealed class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public bool enabled;
		public float weight;
		public int layer;
		public float speed = 1f;
		public float time;
		public WrapMode wrapMode;
		internal float targetWeight;
		internal float fadeRate;

		public float length { get { return clip.length; } }

		public float normalizedTime
		{
			get { return time / length; }
			set { time = value * length; }
		}

		public static implicit operator bool(AnimationState state) { return (object)state != null; }
	}

	public class Animation : Behaviour
	{
		public List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }

		// The clips come from the scene, as Unity's inspector would give them.
		public void AddClip(AnimationClip clip, string newName)
		{
			states.Add(new AnimationState { name = newName, clip = clip });
		}

		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
				return false;
			foreach (AnimationState other in states.Where(s => s.layer == state.layer && s != state))
				Stop(other.name);
			state.enabled = true;
			state.weight = state.targetWeight = 1f;
			state.fadeRate = 0;
			return true;
		}

		public void Stop(string name)
		{
			AnimationState state = this[name];
			if (state == null)
				return;
			state.enabled = false;
			state.time = 0;
			state.weight = state.targetWeight = 0;
		}

		// Fades the state in and the others of its layer out over fadeLength seconds.
		public void CrossFade(string animation, float fadeLength)
		{
			AnimationState state = this[animation];
			if (state == null)
				return;
			foreach (AnimationState other in states.Where(s => s.layer == state.layer && s != state && s.enabled))
				Fade(other, 0, fadeLength);
			state.enabled = true;
			Fade(state, 1, fadeLength);
		}

		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState state = this[animation];
			if (state == null)
				return;
			state.enabled = true;
			Fade(state, targetWeight, fadeLength);
		}

		// Plays the enabled states of the layer in step with the first of them.
		public void SyncLayer(int layer)
		{
			AnimationState[] inLayer = states.Where(s => s.layer == layer && s.enabled).ToArray();
			foreach (AnimationState s in inLayer.Skip(1))
				s.normalizedTime = inLayer[0].normalizedTime;
		}

		static void Fade(AnimationState state, float target, float fadeLength)
		{
			state.targetWeight = target;
			state.fadeRate = fadeLength > 0 ? 1f / fadeLength : float.PositiveInfinity;
		}

		internal static void AdvanceAll(float deltaTime)
		{
			foreach (Animation a in World.components.OfType<Animation>().Where(a => a.enabled && a.gameObject.activeInHierarchy).ToList())
				foreach (AnimationState s in a.states.Where(s => s.enabled))
				{
					s.time += s.speed * deltaTime;
					s.weight = Mathf.MoveTowards(s.weight, s.targetWeight, s.fadeRate * deltaTime);
					if (s.targetWeight == 0 && s.weight <= 0)
						s.enabled = false;
				}
		}
	}

	public struct AnimatorStateInfo
	{
		public int nameHash { get; internal set; }
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		[NonSerialized] readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		[NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NonSerialized] int stateHash;

		/// <summary>
		/// Any parameter name is stored, and one never set reads as 0 or false, whereas Unity warns
		/// about a parameter that its controller does not define.
		/// </summary>
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }

		// Plays on the base layer, whose states Unity hashes by full path ("Base Layer.<state>").
		public void Play(string stateName) { stateHash = StringToHash("Base Layer." + stateName); }

		/// <summary>
		/// The layerIndex argument is ignored: this gives the hash from the last Play right away,
		/// whereas Unity reports the state of the given layer and applies Play only on the next
		/// update.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { nameHash = stateHash }; }

		public static int StringToHash(string name)
		{
			uint hash = 2166136261;
			foreach (char c in name)
				hash = (hash ^ c) * 16777619;
			return (int)hash;
		}
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f;
		public float volume = 1f;
		public float maxDistance = 500f;
		[NonSerialized] float startedAt = float.NegativeInfinity;
		[NonSerialized] AudioClip playing;

		public void Play()
		{
			playing = clip;
			startedAt = Time.time;
		}

		/// <summary>
		/// Pitch is ignored, so a clip always lasts its length here, whereas Unity plays it faster
		/// or slower with pitch and finishes it sooner or later.
		/// </summary>
		public bool isPlaying { get { return playing != null && Time.time - startedAt < playing.length; } }
	}

	public class Font : Object { }

	public class GUISkin : Object
	{
		public Font font;
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		readonly Color[] pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height)
				pixels[y * width + x] = color;
		}

		/// <summary>
		/// Coordinates out of range are always clamped here, whereas Unity clamps or repeats them
		/// according to the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y)
		{
			x = Mathf.Clamp(x, 0, width - 1);
			y = Mathf.Clamp(y, 0, height - 1);
			return pixels[y * width + x];
		}

		/// <summary>
		/// This does nothing, since the pixels are only kept in memory here, whereas Unity uploads
		/// them to the GPU.
		/// </summary>
		public void Apply(bool updateMipmaps) { }
	}

	public class Sprite : Object { }

	public static class Screen
	{
		/// <summary>
		/// The size is fixed here, whereas Unity gives the size of the real window or display.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class GUI
	{
		public struct Drawn
		{
			public string kind;
			public Rect rect;
			public string text;
		}

		internal static readonly List<Drawn> drawn = new List<Drawn>();

		public static Color color = Color.white;
		public static GUISkin skin = new GUISkin();

		internal static void Reset() { drawn.Clear(); }

		static void Add(string kind, Rect rect, string text) { drawn.Add(new Drawn { kind = kind, rect = rect, text = text }); }

		public static void Box(Rect position, Texture image) { Add("Box", position, null); }
		public static void Box(Rect position, string text) { Add("Box", position, text); }
		public static void Label(Rect position, string text) { Add("Label", position, text); }

		// True when the left mouse button went up inside the button this frame; GUI y runs down.
		public static bool Button(Rect position, string text)
		{
			Add("Button", position, text);
			Vector3 m = Input.mousePosition;
			return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(m.x, Screen.height - m.y));
		}
	}

	public static class Input
	{
		internal static readonly HashSet<string> queuedKeys = new HashSet<string>();
		internal static readonly HashSet<int> queuedDown = new HashSet<int>();
		internal static readonly HashSet<int> queuedUp = new HashSet<int>();
		static readonly HashSet<string> keysDown = new HashSet<string>();
		static readonly HashSet<int> held = new HashSet<int>();
		static readonly HashSet<int> down = new HashSet<int>();
		static readonly HashSet<int> up = new HashSet<int>();

		public static Vector3 mousePosition { get; internal set; }

		internal static void Reset()
		{
			foreach (var set in new[] { queuedDown, queuedUp, held, down, up })
				set.Clear();
			queuedKeys.Clear();
			keysDown.Clear();
			mousePosition = Vector3.zero;
		}

		internal static void BeginFrame()
		{
			keysDown.UnionWith(queuedKeys);
			down.UnionWith(queuedDown);
			held.UnionWith(queuedDown);
			up.UnionWith(queuedUp);
			held.ExceptWith(queuedUp);
			queuedKeys.Clear();
			queuedDown.Clear();
			queuedUp.Clear();
		}

		internal static void EndFrame()
		{
			keysDown.Clear();
			down.Clear();
			up.Clear();
		}

		public static bool GetKeyDown(string name) { return keysDown.Contains(name); }
		public static bool GetMouseButton(int button) { return held.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains(button); }

		public static bool GetButtonDown(string buttonName)
		{
			// Only "Fire1" is known here, as mouse button 0 or left ctrl, and any other name gives
			// false, whereas Unity reads the Input Manager and throws for a button that is not set
			// up there.
			return buttonName == "Fire1" && (down.Contains(0) || keysDown.Contains("left ctrl"));
		}
	}

	// A plain perspective camera looking along its +Z.
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public static Camera main
		{
			get { return World.components.OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")); }
		}

		float TanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
		float Aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float x = p.x / (p.z * TanHalf * Aspect), y = p.y / (p.z * TanHalf);
			return new Vector3((x + 1) * 0.5f * Screen.width, (y + 1) * 0.5f * Screen.height, p.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			var dir = new Vector3((position.x / Screen.width * 2 - 1) * TanHalf * Aspect, (position.y / Screen.height * 2 - 1) * TanHalf, 1);
			return new Ray(transform.position, transform.rotation * dir);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
		public float startWidth = 1f;
		public float endWidth = 1f;
	}

	public class GUITexture : Behaviour
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public class TerrainData : Object
	{
		public Vector3 size = new Vector3(1000, 600, 1000);
		float[,] heights = new float[1, 1];

		// Heights are 0..1 of size.y, indexed [z, x] over the terrain's grid.
		public void SetHeights(int xBase, int yBase, float[,] values)
		{
			// xBase and yBase are ignored and values replaces the whole grid, so its size sets the
			// resolution, whereas Unity writes the block at that offset into a grid of fixed
			// heightmap resolution.
			heights = (float[,])values.Clone();
		}

		public float GetInterpolatedHeight(float x, float y)
		{
			int rows = heights.GetLength(0), cols = heights.GetLength(1);
			float gx = Mathf.Clamp01(x) * (cols - 1), gz = Mathf.Clamp01(y) * (rows - 1);
			int x0 = Mathf.FloorToInt(gx), z0 = Mathf.FloorToInt(gz);
			int x1 = Mathf.Min(x0 + 1, cols - 1), z1 = Mathf.Min(z0 + 1, rows - 1);
			float fx = gx - x0, fz = gz - z0;
			float h = Mathf.Lerp(Mathf.Lerp(heights[z0, x0], heights[z0, x1], fx), Mathf.Lerp(heights[z1, x0], heights[z1, x1], fx), fz);
			return h * size.y;
		}
	}

	public class Terrain : Behaviour
	{
		public TerrainData terrainData;

		public static Terrain activeTerrain
		{
			get { return World.components.OfType<Terrain>().LastOrDefault(t => !t.destroyed && t.enabled && t.gameObject.activeInHierarchy); }
		}

		public Vector3 GetPosition() { return transform.position; }

		// Height of the terrain surface under a world point, relative to the terrain's position.
		public float SampleHeight(Vector3 worldPosition)
		{
			Vector3 p = worldPosition - GetPosition();
			return terrainData.GetInterpolatedHeight(p.x / terrainData.size.x, p.z / terrainData.size.z);
		}
	}
}

namespace UnityEngine.AI
{
	// Plain navigation: walkable everywhere (area 0), straight paths.
	public struct NavMeshHit
	{
		public Vector3 position { get; internal set; }
	}

	public class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
	}

	public static class NavMesh
	{
		static readonly string[] areas = { "Walkable", "Not Walkable", "Jump" };

		public static int GetAreaFromName(string areaName) { return Array.IndexOf(areas, areaName); }

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			// maxDistance is ignored and the hit is the source point itself, whereas Unity returns
			// the nearest point on the baked NavMesh within maxDistance or fails.
			hit = new NavMeshHit { position = sourcePosition };
			return (areaMask & 1) != 0;
		}

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			bool walkable = (areaMask & 1) != 0;
			path.corners = walkable ? new[] { sourcePosition, targetPosition } : new Vector3[0];
			return walkable;
		}
	}
}
