/*
 * Drives the second player with fixed "2" inputs: pick up the Finish-tagged object, carry it,
 * jump, dash and die. It dies only on "AttackCol" and ends the round on an "Area" tag with the
 * second end screen. It leaves sprite and color unchanged on death or in the air. FixedUpdate
 * reads input and moves the body. The Dash and Dead coroutines share the canDash, canDead, isDead
 * and dapat flags and shake the main camera through InvokeRepeating until StopShaking resets it.
 */
using UnityEngine;
using System.Collections;

public class playerScript2 : MonoBehaviour
{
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
		
	public AudioClip loncat1sfx, matisfx, dashsfx;
	AudioSource audio;
	
	public Transform groundDetector;
	public Transform groundDetector2;
	
	public Transform finishPos;
	public GameObject finishObject;
	
	public GameObject attackCol;
	
	GameManager GM;
	
	Vector3 defCamPos;
	
	void Start ()
	{
		// The lines below offset the global time scale. With timeScale 2, speed 5 halves to 2.5
		// while FixedUpdate runs twice as often per real second. Delays double in scaled seconds,
		// so their length in real time is unchanged.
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
			// Either of the two linecasts hitting the Ground layer counts as grounded.
			grounded = Physics2D.Linecast (transform.position, groundDetector.position, 1 << LayerMask.NameToLayer ("Ground"));
			
			if (grounded == false)
			{
				grounded = Physics2D.Linecast (transform.position, groundDetector2.position, 1 << LayerMask.NameToLayer
					 ("Ground"));
			}
			
			
			// Carrying locks out dashing, untags the finish object so it cannot be collected
			// again, and keeps it at finishPos.
			if (dapat == true)
			{
				canDash = false;
				finishObject.tag = "Untagged";
				finishObject.transform.position = finishPos.position;
			}
			
			if (grounded == false)
			{
				gameObject.GetComponent<Animator>().enabled = false;
			}
			
			else
			{
				gameObject.GetComponent<Animator>().enabled = true;
			}
			
			
			if (GM.isPlay)
			{
			
				// Eases toward the raw axis at 5 × Time.deltaTime per step while input is held or
				// the value is at least 0.3 in size. With no input and the value below that, it
				// snaps to 0.
				if (Input.GetAxisRaw ("Horizontal2") != 0 || horizontal >= 0.3f || horizontal <= -0.3f)
				{
					horizontal = Mathf.Lerp (horizontal, Input.GetAxisRaw ("Horizontal2"), Time.deltaTime * lerpMove);
				}
				
				else if (horizontal < 0.3f && horizontal > -0.3f)
				{
					horizontal = Input.GetAxisRaw ("Horizontal2");
				}
				
				// A jump is allowed only on the ground and while carrying.
				if (Input.GetButtonDown ("Jump2") && dapat == true && grounded == true)
				{
					Jump ();
				}
				
				
				if (Input.GetButtonDown ("Dash2") && canDash == true && Input.GetAxisRaw("Horizontal2") != 0 || Input.GetButtonDown ("Dash2") && canDash == true && Input.GetAxisRaw ("Vertical2") != 0)
	        	{
	          		StartCoroutine ("Dash");
	           	}
	        }
	        
			
			// Moves even when isPlay is false, using the last smoothed value; speed is halved
			// while carrying.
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
		if (col.tag == "Finish")
		{
			dapat = true;
		}
		
		// Dies only when canDead is set, which stays false from death until blinking ends.
		if (col.tag == "AttackCol" && canDead)
		{
			StartCoroutine ("Dead");
		}
		
		// Touching "Area" while carrying ends the round with the second end screen.
		if (col.tag == "Area" && dapat == true)
		{
			GM.ShowEnd2();
		}

	}
	
	
	
	void Jump ()
	{
		audio.PlayOneShot (loncat1sfx, 0.4f);
		
		{
			gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0, highJump);
		}
	}
	
	IEnumerator Dead ()
	{
		gameObject.GetComponent<Animator>().enabled = false;
		
		
		// Restored here because stopping Dash below skips Dash's own reset of canDash.
		canDash = true;
		
		// A death cuts a running dash short, with its velocity, attack collider and trail.
		StopCoroutine ("Dash");
		attackCol.SetActive (false);
		gameObject.GetComponentInChildren<TrailRenderer>().enabled = false;
		
		StartCoroutine ("DeadShaking");
		
		audio.PlayOneShot (matisfx, 1f);
		
		// Restoring the Finish tag makes the dropped object collectable again.
		if (dapat == true)
		{
			dapat = false;
			finishObject.tag = "Finish";
		}
		
		canDead = false;
		// While isDead is set FixedUpdate does nothing, so input and movement stop.
		isDead = true;
		gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		yield return new WaitForSeconds (respawnDelay);
		isDead = false;
		
		gameObject.GetComponent<Animator>().enabled = true;
		
		
		// This equals 0.1 for any nonzero normalDelay. With the scaled default of 2, that gives
		// about 20 blinks of 0.1 scaled seconds each.
		float waitTime = normalDelay / (normalDelay * 10);
		
		for (float i = 0; i < normalDelay; i += waitTime)
		{
			gameObject.GetComponent<SpriteRenderer>().enabled = false;
			yield return new WaitForSeconds (waitTime/2);
			gameObject.GetComponent<SpriteRenderer>().enabled = true;
			yield return new WaitForSeconds (waitTime/2);
		}
		
		canDead = true;
	}

	
	IEnumerator Dash ()
	{
		audio.PlayOneShot (dashsfx, 1f);
		
		StartCoroutine ("DashShaking");
		
		canDash = false;
		
		var trail = gameObject.GetComponentInChildren<TrailRenderer>();
		 
		trail.time = 2;
		trail.enabled = true;
		 
		attackCol.SetActive (true);
		
		// Sets velocity from live input for 31 physics steps, so the dash can be steered:
		// dashPower × horizontal and 10 × vertical.
		for (float i = 0; i <= 30; i++)
		{
			gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2 (dashPower * Input.GetAxisRaw ("Horizontal2"), 10 * Input.GetAxisRaw ("Vertical2"));
			yield return new WaitForFixedUpdate ();
		}
		 
		trail.time = 0;
		trail.enabled = false;
		
		gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		
		attackCol.SetActive (false);
		
		// Cooldown in scaled seconds: 3 × 2 = 6, which is 3 real seconds.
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
         InvokeRepeating("CameraShake", 0, time);
     }
	
	void CameraShake()
     {
         if(shakeAmt>0) 
         {
             // Each call adds an offset in [-shakeAmt, shakeAmt] to y and x, so the camera drifts.
             // StopShaking then snaps it back to defCamPos.
             float quakeAmt = Random.value*shakeAmt*2 - shakeAmt;
             Vector3 pp = Camera.main.transform.position;
             pp.y+= quakeAmt;
             quakeAmt = Random.value*shakeAmt*2 - shakeAmt;
             pp.x+= quakeAmt;
             Camera.main.transform.position = pp;
         }
     }
}
