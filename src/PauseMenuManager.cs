/*
 * Keeps the first instance in a static field and shows the assigned pause panel when
 * OpenPauseMenuPanel is called.
 */
using UnityEngine;

public class PauseMenuManager : MonoBehaviour {

	// _______ Singleton Instance ______________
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
