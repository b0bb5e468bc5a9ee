// Stand-in for the Unity engine (not rebuilt): camera, 2D physics queries, and holders that keep what
// is set (renderers, sprites, animator, audio, canvas). Nothing is drawn and no sound is played.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		/// <summary>
		/// Picks the first enabled camera in the scene, unlike Unity, which returns the first
		/// enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main => Engine.Find<Camera>(c => c.enabled);

		float UnitsPerPixel => 2f * orthographicSize / Screen.height;

		public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(
			transform.position.x + (p.x - Screen.width * 0.5f) * UnitsPerPixel,
			transform.position.y + (p.y - Screen.height * 0.5f) * UnitsPerPixel,
			transform.position.z + p.z);

		public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(
			(p.x - transform.position.x) / UnitsPerPixel + Screen.width * 0.5f,
			(p.y - transform.position.y) / UnitsPerPixel + Screen.height * 0.5f,
			p.z - transform.position.z);
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera);
	}

	public class Rigidbody2D : Component
	{
		Vector2? target;

		/// <summary>Moves x and y, keeping z, at the next physics step (after the FixedUpdate pass).</summary>
		public void MovePosition(Vector2 position) => target = position;

		internal void Step()
		{
			if (target.HasValue)
				transform.position = new Vector3(target.Value.x, target.Value.y, transform.position.z);
			target = null;
		}
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		public Vector2 offset;

		/// <summary>Whether the segment from origin along direction for distance touches the box.</summary>
		internal bool Crosses(Vector2 origin, Vector2 direction, float distance)
		{
			Vector3 scale = transform.lossyScale, p = transform.position;
			float[] o = { origin.x, origin.y }, d = { direction.x * distance, direction.y * distance };
			float[] lo = { p.x + offset.x * scale.x - Math.Abs(size.x * scale.x) / 2, p.y + offset.y * scale.y - Math.Abs(size.y * scale.y) / 2 };
			float[] hi = { lo[0] + Math.Abs(size.x * scale.x), lo[1] + Math.Abs(size.y * scale.y) };
			float enter = 0f, leave = 1f;
			for (int i = 0; i < 2; i++)
			{
				if (Math.Abs(d[i]) < 1e-7f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
						return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				enter = Math.Max(enter, Math.Min(t1, t2));
				leave = Math.Min(leave, Math.Max(t1, t2));
			}
			return enter <= leave;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
	}

	public static class Physics2D
	{
		/// <summary>
		/// Only enabled BoxCollider2D components are tested, in scene order, unlike Unity, which
		/// tests every 2D collider and sorts hits by distance.
		/// </summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
		{
			return Engine.All<BoxCollider2D>().Where(box => box.enabled && box.Crosses(origin, direction, distance))
				.Select(box => new RaycastHit2D { collider = box }).ToArray();
		}
	}

	public class Collider : Component
	{
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds => new Bounds(transform.position + center, Vector3.Scale(size, transform.lossyScale));
	}

	public class Sprite : Object
	{
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		/// <summary>A blank sprite of the rectangle's size; the pivot is given from 0 to 1 and kept in pixels.</summary>
		public static Sprite Create(Rect rect, Vector2 pivot) =>
			new Sprite { rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

		public void SetBool(string name, bool value) => parameters[name] = value;
		public void SetTrigger(string name) => parameters[name] = true;
		public bool GetBool(string name) => parameters.TryGetValue(name, out var value) && value;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;

		public bool isPlaying { get; private set; }
		public AudioClip lastOneShot { get; private set; }

		/// <summary>
		/// isPlaying stays true until Stop, unlike Unity, where it turns false when a clip that
		/// doesn't loop ends.
		/// </summary>
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip oneShot) => lastOneShot = oneShot;
	}

	public class Canvas : Behaviour
	{
		public int sortingOrder;
		public bool overrideSorting;
	}
}
