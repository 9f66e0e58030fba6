// Stand-in for Unity's engine, which these machines lack: the objects, messages, coroutines, levels
// and frame loop that the scripts in src/ call, with no rendering, sound or physics motion.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;
		
		// As in Unity, a destroyed object compares equal to null.
		public static bool operator == (Object a, Object b)
		{
			return a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals (a, b);
		}
		
		public static bool operator != (Object a, Object b)
		{
			return !(a == b);
		}
		
		public static Object FindObjectOfType (Type type)
		{
			return Engine.Live ().SelectMany (o => o.components).FirstOrDefault (type.IsInstanceOfType);
		}
	}
	
	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf { get; private set; } = true;
		public Transform transform { get; }
		
		public GameObject (string name)
		{
			this.name = name;
			transform = AddComponent<Transform> ();
			Engine.objects.Add (this);
		}
		
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		
		public T AddComponent<T> () where T : Component, new ()
		{
			var component = new T { gameObject = this };
			components.Add (component);
			return component;
		}
		
		public T GetComponent<T> () where T : class => components.OfType<T> ().FirstOrDefault ();
		
		public T GetComponentInChildren<T> () where T : class
		{
			return GetComponent<T> () ?? transform.children.Select (c => c.gameObject.GetComponentInChildren<T> ()).FirstOrDefault (c => c != null);
		}
		
		public T GetComponentInParent<T> () where T : class => GetComponent<T> () ?? transform.parent?.gameObject.GetComponentInParent<T> ();
		
		public void SetActive (bool value) => activeSelf = value;
		
		public static GameObject Find (string name) => Engine.Live ().FirstOrDefault (o => o.name == name);
	}
	
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		
		public T GetComponent<T> () where T : class => gameObject.GetComponent<T> ();
		
		public T GetComponentInChildren<T> () where T : class => gameObject.GetComponentInChildren<T> ();
	}
	
	public class Behaviour : Component
	{
		public bool enabled = true;
	}
	
	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		
		// Messages are found by their exact name, private or public, as Unity does.
		internal object Send (string message, params object[] args)
		{
			return GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, args);
		}
		
		// Runs the named coroutine at once up to its first yield.
		public void StartCoroutine (string methodName) => Engine.Resume (new Routine { owner = this, method = methodName, body = (IEnumerator) Send (methodName) });
		
		public void StopCoroutine (string methodName) => Engine.routines.RemoveAll (r => r.owner == this && r.method == methodName);
		
		public void InvokeRepeating (string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add (new Routine { owner = this, method = methodName, wake = Time.time + time, rate = repeatRate });
		}
		
		public void CancelInvoke (string methodName) => Engine.invokes.RemoveAll (i => i.owner == this && i.method == methodName);
	}
	
	public class Transform : Component
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		
		// Keeps the world position, as Unity does.
		public Transform parent
		{
			get => parentTransform;
			set
			{
				var world = position;
				parentTransform?.children.Remove (this);
				parentTransform = value;
				value?.children.Add (this);
				position = world;
			}
		}
		
		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform == null ? value : value - parentTransform.position;
		}
		
		internal Transform root => parentTransform == null ? this : parentTransform.root;
		
		public void Translate (Vector3 translation) => localPosition += translation;
	}
	
	class Routine
	{
		public MonoBehaviour owner;
		public IEnumerator body;
		public string method;
		public float wake, rate;
		public bool fixedStep;
	}
	
	public class WaitForSeconds
	{
		internal readonly float seconds;
		
		public WaitForSeconds (float seconds) => this.seconds = seconds;
	}
	
	public class WaitForFixedUpdate
	{
	}
	
	/// <summary>
	/// Unity's frame loop: the host calls Step once for each physics step.
	/// </summary>
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<Routine> invokes = new List<Routine> ();
		internal static readonly List<Routine> routines = new List<Routine> ();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)> ();
		internal static string levelToLoad;
		internal static int steps;
		
		/// <summary>
		/// Set by the host: builds the named level's scene once a load has destroyed the old one, as
		/// Unity would from the scene file.
		/// </summary>
		public static Action<string> sceneLoader;
		
		internal static List<GameObject> Live () => objects.Where (o => o.activeInHierarchy).ToList ();
		
		static List<MonoBehaviour> Scripts () => Live ().SelectMany (o => o.components.OfType<MonoBehaviour> ()).Where (s => s.enabled).ToList ();
		
		public static void Step ()
		{
			foreach (var script in Scripts ().Where (s => !s.started))
			{
				script.started = true;
				script.Send ("Start");
			}
			
			Scripts ().ForEach (s => s.Send ("FixedUpdate"));
			Triggers ();
			Resume (r => r.fixedStep);
			steps++;
			Resume (r => !r.fixedStep && Time.time >= r.wake - 0.0001f);
			
			foreach (var call in invokes.Where (i => Time.time >= i.wake - 0.0001f).ToList ())
			{
				call.wake = Time.time + call.rate;
				call.owner.Send (call.method);
			}
			
			Input.pressed.Clear ();
			
			if (levelToLoad != null)
			{
				Load ();
			}
		}
		
		static void Resume (Func<Routine, bool> due)
		{
			foreach (var routine in routines.Where (due).ToList ())
			{
				routines.Remove (routine);
				Resume (routine);
			}
		}
		
		internal static void Resume (Routine routine)
		{
			if (routine.body.MoveNext ())
			{
				routine.fixedStep = routine.body.Current is WaitForFixedUpdate;
				routine.wake = Time.time + ((routine.body.Current as WaitForSeconds)?.seconds ?? 0);
				routines.Add (routine);
			}
		}
		
		// Each pair of colliders that begins to overlap, one of them a trigger and the two not under
		// one root, sends OnTriggerEnter2D to the scripts of both objects.
		static void Triggers ()
		{
			var colliders = Live ().SelectMany (o => o.components.OfType<Collider2D> ()).ToList ();
			var now = new HashSet<(Collider2D, Collider2D)> ();
			
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					var (a, b) = (colliders[i], colliders[j]);
					
					if ((a.isTrigger || b.isTrigger) && a.transform.root != b.transform.root && a.Overlaps (b) && now.Add ((a, b)) && !touching.Contains ((a, b)))
					{
						a.gameObject.components.OfType<MonoBehaviour> ().ToList ().ForEach (s => s.Send ("OnTriggerEnter2D", b));
						b.gameObject.components.OfType<MonoBehaviour> ().ToList ().ForEach (s => s.Send ("OnTriggerEnter2D", a));
					}
				}
			}
			
			touching = now;
		}
		
		static void Load ()
		{
			foreach (var o in objects)
			{
				o.destroyed = true;
				o.components.ForEach (c => c.destroyed = true);
			}
			
			objects.Clear ();
			routines.Clear ();
			invokes.Clear ();
			touching.Clear ();
			Application.loadedLevelName = levelToLoad;
			levelToLoad = null;
			sceneLoader?.Invoke (Application.loadedLevelName);
		}
	}
	
	public static class Application
	{
		// Stands in for the build settings: levels are numbered in the order they are first loaded.
		static readonly List<string> levels = new List<string> ();
		
		public static string loadedLevelName { get; internal set; }
		public static int loadedLevel => levels.IndexOf (loadedLevelName);
		
		// Stand-in only: there is no player to close, so a run can see that quitting was asked.
		public static bool quitRequested { get; private set; }
		
		// The load happens at the end of the step.
		public static void LoadLevel (string name)
		{
			if (!levels.Contains (name))
			{
				levels.Add (name);
			}
			
			Engine.levelToLoad = name;
		}
		
		public static void LoadLevel (int index) => Engine.levelToLoad = levels[index];
		
		public static void Quit () => quitRequested = true;
	}
	
	public static class Time
	{
		public static float timeScale = 1;
		
		// Game (scaled) time moves on by the fixed step at each step, whatever the scale.
		public static float time => Engine.steps * deltaTime;
		public static float deltaTime => 0.02f;
	}
	
	public static class Input
	{
		// Set by the host: the axes held, and the buttons pressed for the coming step only.
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float> ();
		public static readonly HashSet<string> pressed = new HashSet<string> ();
		
		public static float GetAxisRaw (string axisName) => axes.TryGetValue (axisName, out var value) ? value : 0;
		
		public static bool GetButtonDown (string buttonName) => pressed.Contains (buttonName);
	}
}
