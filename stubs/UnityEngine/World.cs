// Stand-in of Unity's player loop for running the project's scripts without Unity: the scene,
// the frame in Unity's order, coroutines, invokes, Time, Debug and the host entry (Host).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class World
	{
		internal class Invoke
		{
			public MonoBehaviour owner;
			public string method;
			public float next;
			public float rate;
			public int frame;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invoke> invokes = new List<Invoke>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal static void Clear()
		{
			objects.Clear();
			components.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			Physics.Clear();
		}

		internal static bool Runs(MonoBehaviour script)
		{
			return !script.destroyed && script.enabled && script.gameObject.activeInHierarchy;
		}

		static MethodInfo Find(Type type, string name, int argCount)
		{
			MethodInfo method;
			if (!methods.TryGetValue((type, name, argCount), out method))
			{
				for (Type t = type; t != null && method == null; t = t.BaseType)
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
				methods[(type, name, argCount)] = method;
			}
			return method;
		}

		// Calls a message method; one that returns IEnumerator runs as a coroutine.
		internal static bool CallMessage(MonoBehaviour script, string name, object[] args)
		{
			MethodInfo method = Find(script.GetType(), name, args.Length);
			if (method == null)
				return false;
			object result;
			try
			{
				result = method.Invoke(script, args);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			if (result is IEnumerator routine)
				script.StartCoroutine(routine);
			return true;
		}

		internal static void Broadcast(string name)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour script && Runs(script) && script.started)
					CallMessage(script, name, new object[0]);
		}

		internal static void StartPending()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (Component c in components.ToArray())
					if (c is MonoBehaviour script && !script.started && Runs(script))
					{
						script.started = true;
						any = true;
						CallMessage(script, "Start", new object[0]);
					}
			}
		}

		internal static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
				{
					coroutines.Remove(c);
					continue;
				}
				if (c.Ready())
					c.Step();
				if (c.done)
					coroutines.Remove(c);
			}
		}

		internal static void RunInvokes()
		{
			foreach (Invoke i in invokes.ToArray())
			{
				if (i.owner.destroyed)
				{
					invokes.Remove(i);
					continue;
				}
				if (i.frame < Time.frameCount && Time.time >= i.next && i.owner.gameObject.activeInHierarchy)
				{
					i.next += i.rate;
					CallMessage(i.owner, i.method, new object[0]);
				}
			}
		}

		internal static void QueueDestroy(Object obj)
		{
			destroyQueue.Add(obj);
		}

		internal static void ProcessDestroy()
		{
			foreach (Object obj in destroyQueue.ToArray())
			{
				if (obj is GameObject go)
					DestroyTree(go);
				else if (obj is Component c && !c.destroyed)
				{
					// Removal calls no OnDisable or OnDestroy on the destroyed scripts in this
					// stub, unlike Unity, which calls them.
					c.destroyed = true;
					c.gameObject.components.Remove(c);
					components.Remove(c);
				}
			}
			destroyQueue.Clear();
		}

		static void DestroyTree(GameObject go)
		{
			if (go.destroyed)
				return;
			foreach (Transform child in go.transform.children.ToArray())
				DestroyTree(child.gameObject);
			go.transform.SetParentKeepLocal(null);
			foreach (Component c in go.components)
			{
				c.destroyed = true;
				components.Remove(c);
			}
			go.destroyed = true;
			objects.Remove(go);
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		internal bool done;
		object waitingFor;
		float resumeAt;
		int yieldFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal bool Ready()
		{
			if (yieldFrame >= Time.frameCount)
				return false;
			if (waitingFor is WaitForSeconds)
				return Time.time >= resumeAt;
			if (waitingFor is Coroutine other)
				return other.done;
			return true;
		}

		internal void Step()
		{
			if (!routine.MoveNext())
			{
				done = true;
				return;
			}
			waitingFor = routine.Current;
			yieldFrame = Time.frameCount;
			if (waitingFor is WaitForSeconds wait)
				resumeAt = Time.time + wait.seconds;
		}
	}

	public static class Time
	{
		static float frameDelta;
		internal static bool inFixedStep;

		public static float time { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } internal set { frameDelta = value; } }
		public static float smoothDeltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			time = fixedTime = frameDelta = smoothDeltaTime = 0f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
			inFixedStep = false;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		/// <summary>
		/// Every DrawLine and DrawRay overload has an empty body in this stub; in Unity they draw
		/// lines in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		/// <summary>
		/// Gizmos calls draw nothing in this stub; Unity draws them in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	// The host's part of the player loop; not a Unity type. A scene is built from code, then frames
	// are run: Start, FixedUpdate steps each followed by the physics step, Update, coroutines and
	// invokes, animation, LateUpdate, OnGUI, and the destroys of the frame.
	public static class Host
	{
		// Empties the scene and resets time, input and GUI.
		public static void NewScene()
		{
			World.Clear();
			Time.Reset();
			Input.Reset();
			GUI.Reset();
		}

		public static void Run(int frames, float frameSeconds = 0.02f)
		{
			for (int i = 0; i < frames; i++)
				Frame(frameSeconds);
		}

		public static void Frame(float frameSeconds)
		{
			Input.BeginFrame();
			Time.frameCount++;
			World.StartPending();
			float scaled = frameSeconds * Time.timeScale;
			float frameTime = Time.time + scaled;
			Time.inFixedStep = true;
			while (Time.fixedTime + Time.fixedDeltaTime <= frameTime + 1e-5f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.time = Time.fixedTime;
				World.StartPending();
				World.Broadcast("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			Time.inFixedStep = false;
			Time.time = frameTime;
			Time.deltaTime = scaled;
			Time.smoothDeltaTime = Time.frameCount == 1 ? scaled : Time.smoothDeltaTime + (scaled - Time.smoothDeltaTime) * 0.2f;
			World.StartPending();
			World.Broadcast("Update");
			World.RunCoroutines();
			World.RunInvokes();
			Animation.AdvanceAll(scaled);
			World.StartPending();
			World.Broadcast("LateUpdate");
			GUI.Reset();
			World.Broadcast("OnGUI");
			World.ProcessDestroy();
			Input.EndFrame();
		}

		// Input for the next frame.
		public static void PressKey(string key) { Input.queuedKeys.Add(key); }
		public static void PressMouse(int button) { Input.queuedDown.Add(button); }
		public static void ReleaseMouse(int button) { Input.queuedUp.Add(button); }
		public static void MoveMouse(Vector3 screenPosition) { Input.mousePosition = screenPosition; }

		// What the last OnGUI drew: Box, Label and Button calls with their rectangles and text.
		public static IReadOnlyList<GUI.Drawn> LastGui { get { return GUI.drawn; } }
	}
}
