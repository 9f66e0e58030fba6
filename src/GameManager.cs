/*
 * Shared game state: other scripts read isPlay and call ShowEnd or ShowEnd2, which stop play and
 * reveal the matching end canvas.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
	static GameManager _instance;
	
	public bool isPlay;
	public GameObject EndCanvas;
	public GameObject EndCanvas2;
	
	public static GameManager instance
	{
		get
		{
			// Found once by scene search, then cached.
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof (GameManager)) as GameManager;    
			}
			
			return _instance;
		}
	}
	
	void start()
	{
	
	}
	
	public void ShowEnd()
	{
		isPlay = false;
		EndCanvas.SetActive(true);
	}
	
	public void ShowEnd2()
	{
		isPlay = false;
		EndCanvas2.SetActive(true);
	}
}
