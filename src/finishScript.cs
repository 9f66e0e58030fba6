/*
 * Ends the round when this trigger meets "Area1" (first end screen) or "Area2" (second end
 * screen).
 */
using UnityEngine;

public class finishScript : MonoBehaviour
{	
	GameManager GM;
	
	void Start ()
	{
		GM = GameManager.instance;
	}

	void OnTriggerEnter2D (Collider2D col)
	{

		if (col.tag == "Area1")
		{
			GM.ShowEnd();
		}
		
		if (col.tag == "Area2")
		{
			GM.ShowEnd2();
		}
	}
	
}
