/*
 * Button handlers for menus: starting play, reloading or switching scenes, quitting and toggling
 * two panels; an object named "splash" instead moves on to the gameplay scene by itself.
 */
using UnityEngine;
using System.Collections;

public class MenuScript : MonoBehaviour
{
	GameManager GM;
	
	public string openScene;
	public GameObject hideShowObject;
	public GameObject hideShowObject2;
	
	public Canvas canvasShowHide;
	
	void Start ()
	{
		if (gameObject.name == "splash")
		{
			StartCoroutine ("Splash");
		}
		
		GM = GameManager.instance;
	}
	
	public void StartGame()
	{
		GM.isPlay = true;
		// Only the nearest parent Canvas is disabled, which hides the menu this button sits in.
		gameObject.GetComponentInParent<Canvas>().enabled = false;
	}
	
	public void Restart()
	{
		Application.LoadLevel(Application.loadedLevel);
	}
	
	public void OpenScene()
	{
		// Player scripts change Time.timeScale, so it is reset to normal before the next scene
		// loads.
		Time.timeScale = 1;
		Application.LoadLevel(openScene);
	}
	
	public void Quit()
	{
		Application.Quit();
	}
	
	public void ShowUI()
	{
		hideShowObject.SetActive(true);
	}
	
	public void HideUI()
	{
		hideShowObject.SetActive(false);
	}
	
	public void ShowUI2()
	{
		hideShowObject2.SetActive(true);
	}
	
	public void HideUI2()
	{
		hideShowObject2.SetActive(false);
	}
	
	public IEnumerator Splash()
	{
		// Two seconds of scaled time.
		yield return new WaitForSeconds (2f);
		Application.LoadLevel("gameplay");
	}

}
