using UnityEngine;

public class PauseMenuManager : MonoBehaviour {

	// _______ Singelton Instance ______________
	public static PauseMenuManager instance = null;
	public GameObject pauseMenuPanel;

	void Awake ()
	{
		if (instance == null) {
			instance = this;
		}
	}

	public void OpenPauseMenuPanel(){
		pauseMenuPanel.SetActive(true);
	}
}
