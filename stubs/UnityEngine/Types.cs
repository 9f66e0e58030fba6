// Stand-in for Unity's engine, which these machines lack: the values, queries and components that
// the scripts in src/ call. Renderers, sound and bodies only keep what is set on them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		
		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}
		
		public static Vector2 zero => new Vector2 (0, 0);
		
		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y, 0);
		
		public static implicit operator Vector2 (Vector3 v) => new Vector2 (v.x, v.y);
	}
	
	public struct Vector3
	{
		public float x, y, z;
		
		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
		
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
	}
	
	public struct Color
	{
		public float r, g, b, a;
		
		public Color (float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			a = 1;
		}
		
		public static Color black => new Color (0, 0, 0);
		public static Color white => new Color (1, 1, 1);
	}
	
	public static class Mathf
	{
		public static float Lerp (float a, float b, float t) => a + (b - a) * Math.Clamp (t, 0, 1);
	}
	
	public static class Random
	{
		static readonly System.Random source = new System.Random ();
		
		public static float value => (float) source.NextDouble ();
	}
	
	public static class Debug
	{
		// Nothing is drawn.
		public static void DrawLine (Vector3 start, Vector3 end)
		{
		}
	}
	
	public static class LayerMask
	{
		// Unity's built-in layers, and this project's own "Ground" at 8.
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Ground" };
		
		public static int NameToLayer (string layerName) => Array.IndexOf (names, layerName);
	}
	
	public struct RaycastHit2D
	{
		public Collider2D collider;
		
		public static implicit operator bool (RaycastHit2D hit) => hit.collider != null;
	}
	
	public static class Physics2D
	{
		// Hits the first active collider on a layer in the mask whose box the segment crosses.
		public static RaycastHit2D Linecast (Vector2 start, Vector2 end, int layerMask)
		{
			var hit = Engine.Live ().Where (o => (layerMask & 1 << o.layer) != 0).SelectMany (o => o.components.OfType<Collider2D> ());
			return new RaycastHit2D { collider = hit.FirstOrDefault (c => c.Crosses (start, end)) };
		}
	}
	
	/// <summary>
	/// A box of the given size centred on its transform.
	/// </summary>
	public class Collider2D : Component
	{
		public Vector2 size = new Vector2 (1, 1);
		public bool isTrigger;
		
		internal bool Overlaps (Collider2D other)
		{
			Vector3 a = transform.position, b = other.transform.position;
			return Math.Abs (a.x - b.x) < (size.x + other.size.x) / 2 && Math.Abs (a.y - b.y) < (size.y + other.size.y) / 2;
		}
		
		// Clips the segment to the box one axis at a time.
		internal bool Crosses (Vector2 start, Vector2 end)
		{
			Vector3 centre = transform.position;
			float enter = 0, leave = 1;
			return Clip (start.x, end.x, centre.x, size.x, ref enter, ref leave) && Clip (start.y, end.y, centre.y, size.y, ref enter, ref leave);
		}
		
		static bool Clip (float from, float to, float centre, float size, ref float enter, ref float leave)
		{
			float low = centre - size / 2, high = centre + size / 2;
			
			if (from == to)
			{
				return from >= low && from <= high;
			}
			
			float t0 = (low - from) / (to - from), t1 = (high - from) / (to - from);
			enter = Math.Max (enter, Math.Min (t0, t1));
			leave = Math.Min (leave, Math.Max (t0, t1));
			return enter <= leave;
		}
	}
	
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
	}
	
	public class SpriteRenderer : Behaviour
	{
		public Sprite sprite;
		public Material material = new Material ();
	}
	
	public class TrailRenderer : Behaviour
	{
		public float time;
	}
	
	public class Animator : Behaviour
	{
	}
	
	public class Canvas : Behaviour
	{
	}
	
	public class Camera : Behaviour
	{
		public static Camera main => Engine.Live ().FirstOrDefault (o => o.tag == "MainCamera")?.GetComponent<Camera> ();
	}
	
	public class AudioSource : Behaviour
	{
		// Keeps what was played, so a run can see it.
		public readonly List<AudioClip> played = new List<AudioClip> ();
		
		public void PlayOneShot (AudioClip clip, float volumeScale) => played.Add (clip);
	}
	
	public class AudioClip : Object
	{
	}
	
	public class Sprite : Object
	{
	}
	
	public class Material : Object
	{
		public Color color = Color.white;
	}
}
