// Stand-in for the Unity engine (not rebuilt): objects, game objects, components and transforms.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
#pragma warning disable 660, 661
	public class Object
	{
		internal bool destroyed;
		string objectName;

		public virtual string name { get => objectName; set => objectName = value; }

		static bool Alive(Object o) => !(o is null) && !o.destroyed;

		// A destroyed object compares equal to null and is false, as in the engine.
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!Alive(a) && !Alive(b));
		public static bool operator !=(Object a, Object b) => !(a == b);

		/// <summary>
		/// Only a GameObject original is passed on here, so a component original reaches
		/// Engine.Clone as null; Unity instead copies the component's whole object and returns the
		/// copied component.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original as GameObject, null, null) as T;

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
			Engine.Clone(original as GameObject, position, rotation) as T;

		/// <summary>
		/// A component given here reaches the scheduler as null, whereas Unity destroys just that
		/// component.
		/// </summary>
		public static void Destroy(Object obj, float t = 0f) => Engine.ScheduleDestroy(obj as GameObject, t);

		public static T FindObjectOfType<T>() where T : Object => Engine.Find<T>(c => true);
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			// Every new object gets a RectTransform in this stub; Unity gives a plain Transform.
			Attach(new RectTransform());
			Engine.roots.Add(this);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			Engine.Switched(this, was);
		}

		internal void Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			Attach(c);
			if (activeInHierarchy)
				Engine.Sync(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components)
				if (c is T found)
					return found;
			return default;
		}

		public T GetComponentInChildren<T>()
		{
			var all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !g.activeInHierarchy)
				return;
			foreach (var c in g.components)
				if (c is T found)
					list.Add(found);
			foreach (var child in g.transform.children)
				Collect(child.gameObject, includeInactive, list);
		}
	}

	public class Component : Object
	{
		internal GameObject owner;
		internal bool awoken;

		public GameObject gameObject => owner;
		public Transform transform => owner.transform;
		public override string name { get => owner.name; set => owner.name = value; }
		public T GetComponent<T>() => owner.GetComponent<T>();
		public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true, onEnabled, started;

		public bool enabled
		{
			get => isEnabled;
			set
			{
				isEnabled = value;
				if (awoken)
					Engine.Sync(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour { }

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get => parentTransform; set => SetParent(value); }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		// Keeps the world position, as the engine does.
		public void SetParent(Transform newParent)
		{
			var world = position;
			bool was = gameObject.activeInHierarchy;
			if (parentTransform is null) Engine.roots.Remove(gameObject); else parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent is null) Engine.roots.Add(gameObject); else newParent.children.Add(this);
			position = world;
			Engine.Switched(gameObject, was);
		}

		public Vector3 lossyScale => parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

		public Vector3 position
		{
			// Parent rotation is left out of the world position here, unlike Unity, where a
			// rotated parent also turns the child's offset.
			get => parentTransform is null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
			set
			{
				if (parentTransform is null) { localPosition = value; return; }
				Vector3 s = parentTransform.lossyScale, d = value - parentTransform.position;
				localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
			}
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin, anchorMax, anchoredPosition, sizeDelta;
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
	}
}
