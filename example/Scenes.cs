// The start: a console program that does Unity's part on the stand-in in stubs/UnityEngine. It
// builds the splash and gameplay scenes in code from the game's scripts, runs the frame loop and
// plays one short round: player one takes the item and carries it home.
using System;
using System.Linq;
using UnityEngine;

public static class Scenes
{
	public static void Main ()
	{
		// The loader has to be set before LoadLevel, since the engine builds every level by
		// calling it.
		Engine.sceneLoader = Load;
		Application.LoadLevel ("splash");
		StepUntil (() => Application.loadedLevelName == "gameplay");
		Console.WriteLine ("level loaded: " + Application.loadedLevelName);
		
		Engine.Step ();
		GameObject.Find ("StartButton").GetComponent<MenuScript> ().StartGame ();
		Console.WriteLine ("play on: " + GameManager.instance.isPlay);
		
		var item = GameObject.Find ("Item");
		Input.axes["Horizontal"] = 1;
		// The item loses its "Finish" tag once a player takes it, so this waits for the pick-up.
		StepUntil (() => item.tag == "Untagged");
		Console.WriteLine ("item taken by Player1");
		
		// A jump is only accepted while carrying and grounded, so it has to come after the pick-up
		// to play its sound.
		Input.pressed.Add ("Jump");
		Engine.Step ();
		Console.WriteLine ("sound played: " + Camera.main.GetComponentInChildren<AudioSource> ().played.Last ().name);
		
		// Walking left takes player one back towards Area1 at x = -8 with the item, which ends the
		// round.
		Input.axes["Horizontal"] = -1;
		StepUntil (() => GameManager.instance.EndCanvas.activeSelf);
		Console.WriteLine ("end screen shown: " + GameManager.instance.EndCanvas.name);
	}
	
	/// <summary>
	/// Capped at 2000 steps so a condition that never comes true ends the loop instead of hanging.
	/// Reaching the cap is not reported.
	/// </summary>
	public static void StepUntil (Func<bool> done)
	{
		for (int i = 0; i < 2000 && !done (); i++)
		{
			Engine.Step ();
		}
	}
	
	// What Unity would read from the level's scene file.
	public static void Load (string level)
	{
		if (level == "splash")
		{
			new GameObject ("splash").AddComponent<MenuScript> ();
		}
		
		else
		{
			Gameplay ();
		}
	}
	
	public static void Gameplay ()
	{
		var camera = Make ("Main Camera", null, 0, 0);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera> ();
		Make ("Audio", camera, 0, 0).AddComponent<AudioSource> ();
		
		var manager = Make ("GameManager", null, 0, 0).AddComponent<GameManager> ();
		manager.EndCanvas = Make ("EndCanvas", null, 0, 0);
		manager.EndCanvas.SetActive (false);
		manager.EndCanvas2 = Make ("EndCanvas2", null, 0, 0);
		manager.EndCanvas2.SetActive (false);
		
		var menu = Make ("Canvas", null, 0, 0);
		menu.AddComponent<Canvas> ();
		Make ("StartButton", menu, 0, 0).AddComponent<MenuScript> ();
		
		Box (Make ("Ground", null, 0, -1), 40, 1, false, "Untagged").layer = LayerMask.NameToLayer ("Ground");
		Box (Make ("Area1", null, -8, 0), 2, 4, true, "Area1");
		Box (Make ("Area2", null, 8, 0), 2, 4, true, "Area2");
		// "Finish" marks the item as free to take. Its finishScript reacts when the item itself
		// enters an area.
		var item = Box (Make ("Item", null, 0, 0), 0.5f, 0.5f, true, "Finish");
		item.AddComponent<finishScript> ();
		
		Player<PlayerScript1> ("Player1", -4, false, item);
		// Player two uses the same script as player one, told apart only by player2.
		Player<PlayerScript1> ("Player2", 4, true, item);
	}
	
	// Builds a player for either player script; both have the same fields.
	public static GameObject Player<T> (string name, float x, bool player2, GameObject item) where T : MonoBehaviour, new ()
	{
		var body = Box (Make (name, null, x, 0), 1, 1, false, "Player");
		body.AddComponent<SpriteRenderer> ().sprite = new Sprite { name = "idle" };
		body.AddComponent<Animator> ();
		body.AddComponent<Rigidbody2D> ();
		Make ("Trail", body, 0, 0).AddComponent<TrailRenderer> ().enabled = false;
		
		// The script is dynamic so one method can fill either script type. A field one type lacks
		// fails only at run time.
		dynamic script = body.AddComponent<T> ();
		
		if (script is PlayerScript1)
		{
			script.player2 = player2;
		}
		
		script.loncat1sfx = new AudioClip { name = "jump" };
		script.matisfx = new AudioClip { name = "death" };
		script.dashsfx = new AudioClip { name = "dash" };
		// The detectors sit 0.4 either side of centre and 0.6 down, just under the 1×1 body's
		// bottom edge at -0.5.
		script.groundDetector = Make ("GroundDetector", body, -0.4f, -0.6f).transform;
		script.groundDetector2 = Make ("GroundDetector2", body, 0.4f, -0.6f).transform;
		script.finishPos = Make ("FinishPos", body, 0, 0.8f).transform;
		script.finishObject = item;
		// The tag depends on the side, so each player's attack is told apart from the other's.
		script.attackCol = Box (Make ("AttackCol", body, 0, 0), 1.5f, 1.5f, true, player2 ? "AttackCol2" : "AttackCol");
		// Starts off; only a dash turns it on.
		script.attackCol.SetActive (false);
		return body;
	}
	
	static GameObject Make (string name, GameObject parent, float x, float y)
	{
		var o = new GameObject (name);
		o.transform.parent = parent?.transform;
		// This is a local position, so children are offset from their parent. For roots it is the
		// world position.
		o.transform.localPosition = new Vector3 (x, y, 0);
		return o;
	}
	
	static GameObject Box (GameObject o, float width, float height, bool trigger, string tag)
	{
		var collider = o.AddComponent<Collider2D> ();
		collider.size = new Vector2 (width, height);
		collider.isTrigger = trigger;
		o.tag = tag;
		return o;
	}
}
