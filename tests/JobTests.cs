/*
 * xUnit tests that play the game one engine step at a time on scenes built by Scenes.Load, reading
 * the scripts' public fields and the shared static Input, Time and live object list. Each test
 * first loads a level through Load, which clears held axes, installs the scene loader and steps
 * twice so the new scene's scripts have started. Helpers then force a state directly: the item
 * moved onto a player, a tagged trigger dropped on a target, or a direction held with dash pressed
 * for one step. Timings are counted in steps of 0.02 s of game time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// One class, so the tests run one at a time on the engine's single scene.
public class JobTests
{
	/// <summary>
	/// These are queried on every use, so they follow the current scene after a reload; played
	/// holds the sound names that the camera's child AudioSource kept.
	/// </summary>
	static GameObject item => GameObject.Find ("Item");
	static GameManager GM => GameManager.instance;
	static Transform cam => Camera.main.transform;
	static string[] played => Camera.main.GetComponentInChildren<AudioSource> ().played.Select (c => c.name).ToArray ();
	
	static PlayerScript1 Player (int n) => GameObject.Find ("Player" + n).GetComponent<PlayerScript1> ();
	
	static MenuScript Menu () => GameObject.Find ("StartButton").GetComponent<MenuScript> ();
	
	static void Steps (int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Step ();
		}
	}
	
	/// <summary>
	/// Axes are cleared so a direction held by an earlier test moves no one. The first step ends by
	/// building the level and the second sends Start to its scripts.
	/// </summary>
	static void Load (string level)
	{
		Input.axes.Clear ();
		Engine.sceneLoader = Scenes.Load;
		Application.LoadLevel (level);
		Steps (2);
	}
	
	static void Play ()
	{
		Load ("gameplay");
		Menu ().StartGame ();
	}
	
	static void Take (Component player)
	{
		// The item and player boxes overlap at one centre, so Engine.Triggers sees the item enter
		// the player.
		item.transform.position = player.transform.position;
		Steps (2);
	}
	
	// A trigger with the given tag put on the target, as a collider that reaches it would be.
	static GameObject Touch (string tag, Component target)
	{
		// Each call makes a new root object, because a trigger fires only when a pair starts to
		// overlap and an object under another root is needed to pair with a player. It is returned
		// so a caller can deactivate it and take it out of Engine.Live.
		var o = new GameObject (tag) { tag = tag };
		o.AddComponent<Collider2D> ().isTrigger = true;
		o.transform.position = target.transform.position;
		Engine.Step ();
		return o;
	}
	
	static void Dash (PlayerScript1 player)
	{
		// Player two's inputs end in "2"; the axis stays held after the step, while the dash press
		// is cleared.
		Input.axes["Vertical" + (player.player2 ? "2" : "")] = 1;
		Input.pressed.Add ("Dash" + (player.player2 ? "2" : ""));
		Engine.Step ();
	}
	
	[Fact]
	public void SplashLoadsGameplayAfterTwoSecondsOtherMenusDoNot ()
	{
		Load ("splash");
		// Load's two steps plus these 98 leave the splash in place, and the next step loads
		// gameplay; the later 150 steps must not reload it.
		Steps (98);
		Assert.Equal ("splash", Application.loadedLevelName);
		Engine.Step ();
		Assert.Equal ("gameplay", Application.loadedLevelName);
		var player = Player (1);
		Steps (150);
		Assert.Same (player, Player (1));
	}
	
	[Fact]
	public void StartGameSetsPlayAndHidesTheCanvas ()
	{
		Load ("gameplay");
		// Loading without StartGame leaves play off.
		Assert.False (GM.isPlay);
		Menu ().StartGame ();
		Assert.True (GM.isPlay);
		Assert.False (GameObject.Find ("Canvas").GetComponent<Canvas> ().enabled);
	}
	
	[Fact]
	public void RestartLoadsTheSameLevelAgain ()
	{
		Play ();
		var player = Player (1);
		Menu ().Restart ();
		Engine.Step ();
		Assert.Equal ("gameplay", Application.loadedLevelName);
		// Uses == because the old player is destroyed, not a null reference, and only the
		// overloaded operator treats it as null.
		Assert.True (player == null);
		Assert.NotNull (Player (1));
	}
	
	[Fact]
	public void OpenSceneResetsTimeScaleAndLoadsIt ()
	{
		Play ();
		Menu ().openScene = "splash";
		Menu ().OpenScene ();
		// The time scale resets at once, while the load waits for the end of the next step.
		Assert.Equal (1, Time.timeScale);
		Engine.Step ();
		Assert.NotNull (GameObject.Find ("splash"));
	}
	
	[Fact]
	public void QuitAsksToQuit ()
	{
		new GameObject ("menu").AddComponent<MenuScript> ().Quit ();
		Assert.True (Application.quitRequested);
	}
	
	[Fact]
	public void PanelsShowAndHide ()
	{
		var menu = new GameObject ("menu").AddComponent<MenuScript> ();
		menu.hideShowObject = new GameObject ("panel");
		menu.hideShowObject2 = new GameObject ("panel2");
		menu.HideUI ();
		menu.HideUI2 ();
		Assert.False (menu.hideShowObject.activeSelf || menu.hideShowObject2.activeSelf);
		menu.ShowUI ();
		Assert.True (menu.hideShowObject.activeSelf && !menu.hideShowObject2.activeSelf);
		menu.ShowUI2 ();
		Assert.True (menu.hideShowObject2.activeSelf);
	}
	
	[Fact]
	public void EndScreensStopPlayAndInstanceIsNullWithoutAManager ()
	{
		Load ("splash");
		Assert.Null (GM);
		Play ();
		GM.ShowEnd ();
		Assert.False (GM.isPlay);
		Assert.True (GM.EndCanvas.activeSelf && !GM.EndCanvas2.activeSelf);
		GM.ShowEnd2 ();
		Assert.True (GM.EndCanvas2.activeSelf);
	}
	
	[Fact]
	public void PlayerSetUpScalesTimeAndPlayerTwoReadsItsOwnInputs ()
	{
		Play ();
		Assert.Equal (2, Time.timeScale);
		// Player1 must stay at x -4 while only Horizontal2 is held.
		Assert.Equal (new[] { 2.5f, 6, 6, 2 }, new[] { Player (1).speed, Player (1).respawnDelay, Player (1).dashDelay, Player (1).normalDelay });
		Input.axes["Horizontal2"] = 1;
		Steps (10);
		Assert.Equal (-4, Player (1).transform.position.x);
		Assert.True (Player (2).transform.position.x > 4);
	}
	
	[Fact]
	public void WalkEasesInHalvesWhileCarryingAndSnapsToRest ()
	{
		Load ("gameplay");
		var body = Player (1).transform;
		Input.axes["Horizontal"] = 1;
		// Before StartGame the held axis moves nothing.
		Steps (5);
		Assert.Equal (-4, body.position.x);
		Menu ().StartGame ();
		Engine.Step ();
		Assert.InRange (body.position.x + 4, 0.001f, 0.01f);
		Steps (50);
		var x = body.position.x;
		Engine.Step ();
		var walk = body.position.x - x;
		Scenes.StepUntil (() => item.tag == "Untagged");
		x = body.position.x;
		Engine.Step ();
		// Carrying the item halves the per-step walk measured before pickup.
		Assert.Equal (walk / 2, body.position.x - x, 0.001f);
		Input.axes["Horizontal"] = 0;
		Steps (20);
		x = body.position.x;
		Engine.Step ();
		Assert.Equal (x, body.position.x);
	}
	
	[Fact]
	public void GroundedOnEitherDetectorElseAnimatorOffAndRestingSprite ()
	{
		Play ();
		var body = Player (1).gameObject;
		body.GetComponent<SpriteRenderer> ().sprite = new Sprite { name = "run" };
		// At y 3 both detectors sit at y 2.4, above the ground top at -0.5.
		body.transform.position = new Vector3 (-4, 3, 0);
		Engine.Step ();
		Assert.False (body.GetComponent<Animator> ().enabled);
		Assert.Equal ("idle", body.GetComponent<SpriteRenderer> ().sprite.name);
		// At x -20.3 the detectors sit at x -20.7 and -19.9, and only the second lies over ground,
		// which spans -20 to 20.
		body.transform.position = new Vector3 (-20.3f, 0, 0);
		Engine.Step ();
		Assert.True (body.GetComponent<Animator> ().enabled);
	}
	
	[Fact]
	public void PickUpPinsTheItemAndStopsDashing ()
	{
		Play ();
		var player = Player (1);
		Take (player);
		Assert.Equal ("Untagged", item.tag);
		player.transform.position = new Vector3 (-2, 0, 0);
		// A dash while carrying leaves the attack collider off and the item pinned at finishPos.
		Dash (player);
		Assert.Equal (player.finishPos.position, item.transform.position);
		Assert.False (player.attackCol.activeSelf);
	}
	
	[Fact]
	public void JumpOnlyWhileCarryingAndGrounded ()
	{
		Play ();
		var player = Player (1);
		var body = player.GetComponent<Rigidbody2D> ();
		// This first jump, made without the item, must not play a sound.
		Input.pressed.Add ("Jump");
		Engine.Step ();
		Take (player);
		player.transform.position = new Vector3 (-4, 3, 0);
		Input.pressed.Add ("Jump");
		Engine.Step ();
		Assert.Empty (played);
		player.transform.position = new Vector3 (-4, 0, 0);
		Input.pressed.Add ("Jump");
		Engine.Step ();
		Assert.Equal (new[] { "jump" }, played);
		Assert.Equal (new Vector2 (0, 500), body.velocity);
	}
	
	[Fact]
	public void DashNeedsADirectionLasts31StepsShakesTheCameraThenCoolsDown ()
	{
		Play ();
		var player = Player (1);
		var home = cam.position;
		// Load cleared the axes, so this dash has no direction and does nothing.
		Input.pressed.Add ("Dash");
		Engine.Step ();
		Assert.False (player.attackCol.activeSelf);
		Dash (player);
		Assert.Equal (new[] { "dash" }, played);
		Assert.True (player.GetComponentInChildren<TrailRenderer> ().enabled && player.attackCol.activeSelf);
		Assert.Equal (new Vector2 (0, 10), player.GetComponent<Rigidbody2D> ().velocity);
		Assert.NotEqual (home, cam.position);
		// With the dash step, 29 more make 30: the shake has ended but the attack is still on, and
		// it ends on step 31.
		Steps (29);
		Assert.Equal (home, cam.position);
		Assert.True (player.attackCol.activeSelf);
		Engine.Step ();
		Assert.False (player.GetComponentInChildren<TrailRenderer> ().enabled || player.attackCol.activeSelf);
		Assert.Equal (Vector2.zero, player.GetComponent<Rigidbody2D> ().velocity);
		// 298 steps plus one failed attempt still fall in the cool-down; the next attempt dashes.
		Steps (298);
		Dash (player);
		Assert.False (player.attackCol.activeSelf);
		Dash (player);
		Assert.True (player.attackCol.activeSelf);
	}
	
	[Fact]
	public void DeathDropsTheItemFreezesThenBlinksWhileItCannotDie ()
	{
		Play ();
		var victim = Player (2);
		var sprite = victim.GetComponent<SpriteRenderer> ();
		Take (victim);
		// A trigger tagged AttackCol2 on player two must not make it drop the item.
		Touch ("AttackCol2", victim);
		Assert.Equal ("Untagged", item.tag);
		// Player1's 1.5 box at x 3 overlaps Player2 at x 4, since 1 is under (1.5 + 1) / 2 = 1.25.
		Player (1).transform.position = new Vector3 (3, 0, 0);
		Dash (Player (1));
		Assert.Equal (Color.black, sprite.material.color);
		Assert.Equal (new[] { "dash", "death" }, played);
		Assert.Equal ("Finish", item.tag);
		Input.axes["Horizontal2"] = 1;
		// The victim stays frozen at x 4 while it holds right.
		Steps (298);
		Assert.Equal (4, victim.transform.position.x);
		Input.axes["Horizontal2"] = 0;
		Engine.Step ();
		Assert.Equal (Color.white, sprite.material.color);
		Assert.False (sprite.enabled);
		// While blinking, an attack leaves the colour white.
		Touch ("AttackCol", victim);
		Assert.Equal (Color.white, sprite.material.color);
		Steps (130);
		Dash (victim);
		// After the blinking has ended, the victim dies mid-dash, and the next step ends the dash
		// at once.
		Touch ("AttackCol", victim);
		Assert.Equal (Color.black, sprite.material.color);
		Engine.Step ();
		Assert.False (victim.attackCol.activeSelf || victim.GetComponentInChildren<TrailRenderer> ().enabled);
		Assert.Equal (Vector2.zero, victim.GetComponent<Rigidbody2D> ().velocity);
	}
	
	[Theory]
	[InlineData (1, "Area")]
	[InlineData (2, "Area2")]
	public void CarryingTheItemIntoOwnAreaWins (int n, string area)
	{
		Play ();
		var end = n == 1 ? GM.EndCanvas : GM.EndCanvas2;
		// The first touch, made without the item, must not win; deactivating the object keeps it
		// from triggering again later.
		Touch (area, Player (n)).SetActive (false);
		Take (Player (n));
		Assert.False (end.activeSelf);
		Touch (area, Player (n));
		Assert.True (end.activeSelf);
	}
	
	[Fact]
	public void ItemEnteringAnAreaShowsItsEndScreen ()
	{
		Play ();
		item.transform.position = GameObject.Find ("Area1").transform.position;
		Engine.Step ();
		Assert.True (GM.EndCanvas.activeSelf && !GM.EndCanvas2.activeSelf);
		item.transform.position = GameObject.Find ("Area2").transform.position;
		Engine.Step ();
		Assert.True (GM.EndCanvas2.activeSelf);
	}
	
	[Fact]
	public void CameraShakeJittersWithinPowerAndStopRestores ()
	{
		Play ();
		var home = cam.position;
		Player (1).StartShaking (0.2f, 0.001f);
		Engine.Step ();
		// The camera moves on the step and stays within the 0.2 power on each axis; StopShaking
		// restores it with no step.
		Assert.NotEqual (home, cam.position);
		Assert.InRange (cam.position.x - home.x, -0.2f, 0.2f);
		Assert.InRange (cam.position.y - home.y, -0.2f, 0.2f);
		Player (1).StopShaking ();
		Assert.Equal (home, cam.position);
	}
	
	[Fact]
	public void OlderPlayerTwoScriptReadsTwoInputsWinsOnAreaAndDiesToAttackCol ()
	{
		Play ();
		// The older script is added to the running scene; its Start runs in the next step.
		var older = Scenes.Player<playerScript2> ("Older", 6, true, item).transform;
		Input.axes["Horizontal2"] = 1;
		Steps (5);
		Assert.True (older.position.x > 6);
		Input.axes["Horizontal2"] = 0;
		Take (older);
		Touch ("Area", older);
		Assert.True (GM.EndCanvas2.activeSelf && !GM.EndCanvas.activeSelf);
		Touch ("AttackCol", older);
		Assert.Equal (new[] { "death" }, played);
		Assert.Equal ("Finish", item.tag);
	}
}
