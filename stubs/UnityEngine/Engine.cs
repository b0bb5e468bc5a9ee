// Stand-in for the Unity engine (not rebuilt): the frame loop, messages, cloning, destroying, level
// loading, time, input and random numbers. The host builds the level and runs frames through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<(GameObject obj, double due)> destroys = new List<(GameObject, double)>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		static Action level;
		internal static bool loadPending;
		internal static double clock;

		public static IReadOnlyList<GameObject> Roots => roots;

		/// <summary>Destroys every object of the scene and builds the host's level, which LoadLevel builds again.</summary>
		public static void Load(Action buildLevel)
		{
			level = buildLevel;
			foreach (var root in roots.ToArray())
				DestroyNow(root);
			destroys.Clear();
			loadPending = false;
			Input.EndFrame();
			Time.timeScale = 1f;
			level();
		}

		/// <summary>One frame: Start, FixedUpdate and the physics step (while time runs), Update, LateUpdate, then due destroys and a pending load.</summary>
		public static void Frame()
		{
			// Every frame lasts 0.02 s with exactly one FixedUpdate pass, unlike Unity, where
			// frame length varies and FixedUpdate can run zero or several times a frame.
			Time.unscaledDeltaTime = 0.02f;
			Time.deltaTime = 0.02f * Time.timeScale;
			clock += Time.deltaTime;
			var all = All<Behaviour>().ToList();
			foreach (var b in all)
				if (Live(b) && !b.started)
				{
					b.started = true;
					Call(b, "Start");
				}
			if (Time.timeScale > 0f)
			{
				Pass(all, "FixedUpdate");
				foreach (var body in All<Rigidbody2D>())
					body.Step();
			}
			Pass(all, "Update");
			Pass(all, "LateUpdate");
			Input.EndFrame();
			foreach (var d in destroys.ToArray())
				if (d.due <= clock + 1e-6)
				{
					destroys.Remove(d);
					DestroyNow(d.obj);
				}
			if (loadPending)
				Load(level);
		}

		static bool Live(Behaviour b) => !b.destroyed && b.isEnabled && b.gameObject.activeInHierarchy;

		static void Pass(List<Behaviour> all, string message)
		{
			foreach (var b in all)
				if (b.started && Live(b))
					Call(b, message);
		}

		internal static void Call(Component c, string message)
		{
			var key = (c.GetType(), message);
			if (!messages.TryGetValue(key, out var method))
			{
				for (var t = c.GetType(); method == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				messages[key] = method;
			}
			method?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		/// <summary>Brings a component's messages in line with its state: Awake once when first active, OnEnable or OnDisable on a change.</summary>
		internal static void Sync(Component c)
		{
			bool live = !c.destroyed && c.gameObject.activeInHierarchy;
			if (live && !c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake");
				live = !c.destroyed && c.gameObject.activeInHierarchy;
			}
			if (c is Behaviour b && b.awoken && b.onEnabled != (live && b.isEnabled))
			{
				b.onEnabled = !b.onEnabled;
				Call(b, b.onEnabled ? "OnEnable" : "OnDisable");
			}
		}

		internal static void Switched(GameObject g, bool wasActive)
		{
			if (wasActive != g.activeInHierarchy)
				SyncTree(g);
		}

		static void SyncTree(GameObject g)
		{
			foreach (var c in g.components.ToArray())
				Sync(c);
			foreach (var child in g.transform.children.ToArray())
				SyncTree(child.gameObject);
		}

		/// <summary>Every T on an active object, root by root, each depth first.</summary>
		internal static IEnumerable<T> All<T>() => roots.ToArray().SelectMany(root => root.GetComponentsInChildren<T>());

		internal static T Find<T>(Func<T, bool> match) where T : Object => All<T>().FirstOrDefault(found => !found.destroyed && match(found));

		internal static void ScheduleDestroy(GameObject obj, float t)
		{
			if (obj)
				destroys.Add((obj, clock + t));
		}

		static void DestroyNow(GameObject g)
		{
			if (g.destroyed)
				return;
			var parent = g.transform.parent;
			if (parent is null) roots.Remove(g); else parent.children.Remove(g.transform);
			MarkDestroyed(g);
		}

		static void MarkDestroyed(GameObject g)
		{
			g.destroyed = true;
			foreach (var c in g.components)
			{
				c.destroyed = true;
				Sync(c);
			}
			foreach (var child in g.transform.children)
				MarkDestroyed(child.gameObject);
		}

		/// <summary>
		/// Clones a hierarchy: each component a new instance with its public fields copied; references into
		/// the hierarchy point to the clones, serializable values and lists are copied deep.
		/// </summary>
		internal static GameObject Clone(GameObject original, Vector3? position, Quaternion? rotation)
		{
			// Only public fields are copied, unlike Unity, which also copies private fields marked
			// SerializeField, so such fields start at their defaults in a copy.
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var root = CloneTree(original, map);
			foreach (var pair in map)
				if (pair.Key is Component c)
					foreach (var field in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
						field.SetValue(pair.Value, CopyValue(field.GetValue(c), map));
			root.transform.localPosition = position ?? original.transform.position;
			root.transform.rotation = rotation ?? original.transform.rotation;
			if (root.activeSelf)
				SyncTree(root);
			return root;
		}

		static GameObject CloneTree(GameObject original, Dictionary<object, object> map)
		{
			// The copy keeps the original's name, unlike Unity, which adds (Clone) to the name of
			// the copied root.
			var copy = new GameObject(original.name) { tag = original.tag, active = original.active };
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (var c in original.components)
			{
				if (c is Transform)
					continue;
				var n = (Component)Activator.CreateInstance(c.GetType());
				copy.Attach(n);
				map[c] = n;
				if (c is Behaviour b)
					((Behaviour)n).isEnabled = b.isEnabled;
			}
			foreach (var child in original.transform.children)
			{
				var childCopy = CloneTree(child.gameObject, map);
				roots.Remove(childCopy);
				childCopy.transform.parentTransform = copy.transform;
				copy.transform.children.Add(childCopy.transform);
			}
			return copy;
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value is null || value is string || value.GetType().IsValueType)
				return value;
			if (value is Object o)
				return map.TryGetValue(o, out var mapped) ? mapped : o;
			if (value is Array array)
			{
				var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (var item in list)
					copy.Add(CopyValue(item, map));
				return copy;
			}
			if (value.GetType().IsDefined(typeof(SerializableAttribute), false))
			{
				var copy = Activator.CreateInstance(value.GetType());
				foreach (var field in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
					field.SetValue(copy, CopyValue(field.GetValue(value), map));
				return copy;
			}
			return value;
		}
	}

	public static class Time
	{
		public static float deltaTime;
		public static float unscaledDeltaTime;
		public static float timeScale = 1f;
	}

	public enum KeyCode { None, E, Q, Escape }

	/// <summary>What the host holds or presses for the next frame; a press lasts one frame.</summary>
	public static class Input
	{
		static float horizontal, vertical;
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static bool mouseDown;

		public static void SetAxes(float x, float y)
		{
			horizontal = x;
			vertical = y;
		}

		public static void Press(KeyCode key) => keysDown.Add(key);
		public static void Click() => mouseDown = true;

		internal static void EndFrame()
		{
			keysDown.Clear();
			mouseDown = false;
		}

		/// <summary>
		/// Returns the held value at once, unlike Unity, which smooths keyboard axes over a few
		/// frames.
		/// </summary>
		public static float GetAxis(string axisName) => axisName == "Horizontal" ? horizontal : axisName == "Vertical" ? vertical : 0f;
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
	}

	public static class Application
	{
		/// <summary>
		/// Always 0, unlike Unity, which gives the index of the loaded scene.
		/// </summary>
		public static int loadedLevel => 0;
		public static void LoadLevel(int index) => Engine.loadPending = true;
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 800 by 600 screen, unlike Unity, which reports the real window size.
		/// </summary>
		public static int width => 800;
		public static int height => 600;
	}

	public static class Random
	{
		static System.Random generator = new System.Random();

		public static void InitState(int seed) => generator = new System.Random(seed);
		public static int Range(int min, int max) => max <= min ? min : generator.Next(min, max);
		public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
		public static float value => (float)generator.NextDouble();
	}

	public static class Mathf
	{
		public static float Abs(float f) => Math.Abs(f);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
	}

	public class HideInInspector : Attribute { }
}
