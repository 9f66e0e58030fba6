/*
 * Drives one of two players, who picks up a Finish-tagged object, carries it and ends the round on
 * reaching an area; input names get the suffix "2" when player2 is set. FixedUpdate checks for
 * ground, smooths horizontal input, moves the body and starts jumps and dashes, while trigger
 * contacts pick up the object, kill the player or end the round. The Dash and Dead coroutines
 * share the canDash, canDead, isDead and dapat flags. Both shake the main camera through an
 * InvokeRepeating loop that StopShaking ends by restoring the camera's start position.
 */
using UnityEngine;
using System.Collections;

public class PlayerScript1 : MonoBehaviour
{
	public bool player2;
	
	public float speed = 5f;
	public float idleJump = 100f;
	public float highJump = 500f;
	public float respawnDelay = 3f;
	public float dashPower = 7f;
	public float dashDelay = 3f;
	public float normalDelay = 1f;
	public float timeScale = 2f;
	bool canDead = true;
	bool canDash = true;
	float lerpMove = 5f;
	bool isDead, dapat, isJump, grounded;
	float horizontal;
	float shakeAmt = 0.2f;
	
	Sprite defSprite;
		
	public AudioClip loncat1sfx, matisfx, dashsfx;
	AudioSource audio;
	
	public Transform groundDetector;
	public Transform groundDetector2;
	
	public Transform finishPos;
	public GameObject finishObject;
	
	public GameObject attackCol;
	
	GameManager GM;
	
	Vector3 defCamPos;
	
	/// <summary>
	/// Stays null for player 1, so input names have no suffix and the end-area tag is plain "Area".
	/// </summary>
	string playertxt;
	
	void Start ()
	{
		if (player2)
		{
			playertxt = "2";
		}
		
		defSprite = gameObject.GetComponent<SpriteRenderer>().sprite;
		
		// Sets the global time scale, which the lines below offset. With timeScale 2, speed 5
		// becomes 2.5, but FixedUpdate runs twice as often per real second, so movement stays at 5
		// units per real second. respawnDelay 3 becomes 6 scaled seconds, which is still 3 real
		// seconds.
		Time.timeScale = timeScale;
		
		audio = Camera.main.GetComponentInChildren<AudioSource>();
		
		GM = GameManager.instance;
		
		speed /= timeScale;
		respawnDelay *= timeScale;
		dashDelay *= timeScale;
		normalDelay *= timeScale;
		
		defCamPos = Camera.main.transform.position;
	}
	
	private void FixedUpdate ()
    {
    	if (isDead != true)
		{
			Debug.DrawLine (transform.position, groundDetector.position);
			// The player counts as grounded if either of two linecasts from the body hits the
			// Ground layer.
			grounded = Physics2D.Linecast (transform.position, groundDetector.position, 1 << LayerMask.NameToLayer ("Ground"));
			
			if (grounded == false)
			{
				grounded = Physics2D.Linecast (transform.position, groundDetector2.position, 1 << LayerMask.NameToLayer
					 ("Ground"));
			}
			
			
			// While carrying, dashing is locked off. The finish object is untagged so it cannot be
			// picked up again, and it is pinned to finishPos every step.
			if (dapat == true)
			{
				canDash = false;
				finishObject.tag = "Untagged";
				finishObject.transform.position = finishPos.position;
			}
			
			// In the air the animator stops and the default sprite shows.
			if (grounded == false)
			{
				gameObject.GetComponent<SpriteRenderer>().sprite = defSprite;
				gameObject.GetComponent<Animator>().enabled = false;
			}
			
			else
			{
				gameObject.GetComponent<Animator>().enabled = true;
			}
			
			
			if (GM.isPlay)
			{
			
				// While input is held or the value is still outside ±0.3, it eases toward the raw
				// axis at Time.deltaTime × 5. For example, from 0 with input 1 and a step of 0.02,
				// it goes to 0.1 and then 0.19. Once released, it decays until it is inside ±0.3
				// and then snaps to the raw value, 0.
				if (Input.GetAxisRaw ("Horizontal" + playertxt) != 0 || horizontal >= 0.3f || horizontal <= -0.3f)
				{
					horizontal = Mathf.Lerp (horizontal, Input.GetAxisRaw ("Horizontal" + playertxt), Time.deltaTime * lerpMove);
				}
				
				else if (horizontal < 0.3f && horizontal > -0.3f)
				{
					horizontal = Input.GetAxisRaw ("Horizontal" + playertxt);
				}
				
				// Jumping needs both ground contact and a carried finish object.
				if (Input.GetButtonDown ("Jump" + playertxt) && dapat == true && grounded == true)
				{
					Jump ();
				}
				
				
				// A dash needs a fresh press, an available dash and some horizontal or vertical
				// input.
				if (Input.GetButtonDown ("Dash" + playertxt) && canDash == true && Input.GetAxisRaw("Horizontal" + playertxt) != 0 || Input.GetButtonDown ("Dash" + playertxt) && canDash == true && Input.GetAxisRaw ("Vertical" + playertxt) != 0)
	        	{
	          		StartCoroutine ("Dash");
	           	}
	        }
	        
			
			// Translation runs even when isPlay is false, using the last smoothed value; carrying
			// halves the speed.
			if (dapat == true)
			{
				transform.Translate (new Vector2 (horizontal * (speed/2) * Time.deltaTime, 
					0));
			}
		    
			else
			{
		     	transform.Translate (new Vector2 (horizontal * speed * Time.deltaTime, 
					0));
			}
		}
	}

	void OnTriggerEnter2D (Collider2D col)
	{
		// Touching the finish object picks it up.
		if (col.tag == "Finish")
		{
			dapat = true;
		}
		
		// Player 2 dies on "AttackCol" and player 1 on "AttackCol2", and only while canDead is
		// set.
		if (col.tag == "AttackCol" && canDead && player2)
		{
			StartCoroutine ("Dead");
		}
		
		if (col.tag == "AttackCol2" && canDead && !player2)
		{
			StartCoroutine ("Dead");
		}
		
		
		// Reaching the area tagged for this player while carrying shows that player's end screen.
		if (col.tag == "Area" + playertxt && dapat == true && player2 == false)
		{
			GM.ShowEnd();
		}
		
		if (col.tag == "Area" + playertxt && dapat == true && player2 == true)
		{
			GM.ShowEnd2();
		}

	}
	
	
	
	void Jump ()
	{
		audio.PlayOneShot (loncat1sfx, 0.4f);
		
		{
			// This replaces the whole velocity, so any horizontal momentum is dropped.
			gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0, highJump);
		}
	}
	
	/// <summary>
	/// Freezes the player for respawnDelay, then blinks the sprite before the player can die again.
	/// </summary>
	IEnumerator Dead ()
	{
		gameObject.GetComponent<Animator>().enabled = false;
		gameObject.GetComponent<SpriteRenderer>().sprite = defSprite;
		
		Color defColor = gameObject.GetComponent<SpriteRenderer>().material.color;
		gameObject.GetComponent<SpriteRenderer>().material.color = Color.black;
		
		// Set back here because stopping Dash skips the line where it re-enables itself.
		canDash = true;
		
		// A death cuts a running dash short, with its velocity, attack collider and trail.
		StopCoroutine ("Dash");
		attackCol.SetActive (false);
		gameObject.GetComponentInChildren<TrailRenderer>().enabled = false;
		
		StartCoroutine ("DeadShaking");
		
		audio.PlayOneShot (matisfx, 1f);
		
		// A carried object is dropped by restoring its Finish tag, which makes it collectable
		// again.
		if (dapat == true)
		{
			dapat = false;
			finishObject.tag = "Finish";
		}
		
		canDead = false;
		// isDead makes FixedUpdate skip everything, input included, until respawn.
		isDead = true;
		gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		yield return new WaitForSeconds (respawnDelay);
		isDead = false;
		
		gameObject.GetComponent<SpriteRenderer>().material.color = defColor;
		
		gameObject.GetComponent<Animator>().enabled = true;
		
		
		// This is always 0.1 for any nonzero normalDelay. With the default 1 × 2 = 2, the loop
		// blinks about 20 times at 0.05 + 0.05 scaled seconds, about 1 real second.
		float waitTime = normalDelay / (normalDelay * 10);
		
		for (float i = 0; i < normalDelay; i += waitTime)
		{
			gameObject.GetComponent<SpriteRenderer>().enabled = false;
			yield return new WaitForSeconds (waitTime/2);
			gameObject.GetComponent<SpriteRenderer>().enabled = true;
			yield return new WaitForSeconds (waitTime/2);
		}
		
		// Only now can a new death start, so the player is immune during respawn and blinking.
		canDead = true;
	}

	
	IEnumerator Dash ()
	{
		audio.PlayOneShot (dashsfx, 1f);
		
		StartCoroutine ("DashShaking");
		
		canDash = false;
		
		var trail = gameObject.GetComponentInChildren<TrailRenderer>();
		 
		// The trail lasts 2 seconds while dashing and is cleared with time 0 afterwards.
		trail.time = 2;
		trail.enabled = true;
		 
		attackCol.SetActive (true);
		
		// Runs 31 physics steps, i from 0 to 30, and re-reads input each step so the dash can be
		// steered. Velocity is dashPower horizontally and 10 vertically per unit of input.
		for (float i = 0; i <= 30; i++)
		{
			gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2 (dashPower * Input.GetAxisRaw ("Horizontal" + playertxt), 10 * Input.GetAxisRaw ("Vertical" + playertxt));
			yield return new WaitForFixedUpdate ();
		}
		 
		trail.time = 0;
		trail.enabled = false;
		
		gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		
		attackCol.SetActive (false);
		
		// Cooldown: the default 3 × 2 = 6 scaled seconds, which is 3 real seconds.
		yield return new WaitForSeconds (dashDelay);
		
		canDash = true;
			
	}
	
	IEnumerator DashShaking()
	{
		StartShaking (0.03f, 0.001f);
		
		yield return new WaitForSeconds (0.2f);
		
		StopShaking ();
	}
	
	IEnumerator DeadShaking()
	{
		StartShaking (0.2f, 0.0005f);
		yield return new WaitForSeconds (0.15f);
		StopShaking ();
	}
	
	 public void StopShaking()
     {
         CancelInvoke("CameraShake");
         
         Camera.main.transform.position = defCamPos;
     }
	
	public void StartShaking(float power, float time)
     {
         shakeAmt = power;
         // Calls CameraShake repeatedly from now until StopShaking cancels it.
         InvokeRepeating("CameraShake", 0, time);
     }
	
	void CameraShake()
     {
         if(shakeAmt>0) 
         {
             // Each call moves the camera by a random offset in [-shakeAmt, shakeAmt] on y and x,
             // added to its current position. The offsets add up until StopShaking restores
             // defCamPos.
             float quakeAmt = Random.value*shakeAmt*2 - shakeAmt;
             Vector3 pp = Camera.main.transform.position;
             pp.y+= quakeAmt;
             quakeAmt = Random.value*shakeAmt*2 - shakeAmt;
             pp.x+= quakeAmt;
             Camera.main.transform.position = pp;
         }
     }
}
