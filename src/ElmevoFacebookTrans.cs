/*
 * Runs a Facebook login screen. If a session already exists, Awake jumps straight to the
 * leaderboard scene. Otherwise the back button returns to the main menu, and both login buttons
 * check network reachability before requesting read permissions. The login callback opens the
 * leaderboard only when the SDK reports a session, while a coroutine pulses the second button and
 * OnGUI draws the status text.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Facebook.Unity;

using System.Collections;

using System.Collections.Generic;

public class ElmevoFacebookTrans : MonoBehaviour
{
    private string mStatusText = "ready";

    public Button btnFBLogin1;
    public Button btnFBLogin2, btnBack;

    // Use this for initialization
    void Awake()
    {
        // There is no point in logging in again if there is already an active session
        if (FB.IsLoggedIn)
        {
            // The rest of Awake still runs after this call, so the button listeners are wired
            // either way.
            goToFBLeaderBoard();
        }
        btnBack.onClick.AddListener(delegate
        {
            SceneManager.LoadScene("MainMenuHome");
        });

        btnFBLogin1.onClick.AddListener(delegate
        {
            fbLoginStartByElmevo();
        });
        btnFBLogin2.onClick.AddListener(delegate
        { 
            fbLoginStartByElmevo(); 
        });
    }
    void Start()
    {
        StartCoroutine(BlinkTheButton(btnFBLogin2, 3.0f, 3.0f));
    }


    void OnGUI()
    {
        // Font is 2% of screen height, e.g. 1080 px gives 21.6, truncated to 21.
        GUI.skin.label.fontSize = (int)(0.02 * Screen.height);
        GUI.Label(new Rect(20, 50, Screen.width, Screen.height * 0.25f), mStatusText);
    }
    void fbLoginStartByElmevo()
    {
        
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ElmevoToastManager.msgToast = "Check your internet connection!";
            // Additive loading keeps this scene under the toast scene, which shows msgToast.
            SceneManager.LoadScene("ElmevoToastScene", LoadSceneMode.Additive);
        }
        else
        {
            FBLogin();
        }

    }
    /// <summary>
    /// Requires a CanvasGroup on the button. Alpha rises to 1 at 1/fadeInTime per second, waits 0.3
    /// s, then falls to 0.6 and waits again, looping forever. With 3 s, each 0.4 swing takes about
    /// 1.2 s.
    /// </summary>
    IEnumerator BlinkTheButton(Button theButton, float fadeInTime, float fadeOutTime)
    {
        while (true)
        {
            // Fade in
            while (theButton.GetComponent<CanvasGroup>().alpha < 1.0f)
            {
                theButton.GetComponent<CanvasGroup>().alpha += Time.deltaTime / fadeInTime;
                yield return null;
            }
            yield return new WaitForSeconds(0.3f);

            // Fade out
            while (theButton.GetComponent<CanvasGroup>().alpha > 0.6f)
            {
                theButton.GetComponent<CanvasGroup>().alpha -= Time.deltaTime / fadeOutTime;
                yield return null;
            }
            yield return new WaitForSeconds(0.3f);
        }
    }
    public void FBLogin()
    {
        List<string> permissions = new List<string>();
        permissions.Add("public_profile");
        permissions.Add("user_friends");
        FB.LogInWithReadPermissions(permissions, AuthCallbackElmevo);
    }
    void AuthCallbackElmevo(ILoginResult result)
    {
        // The result argument is ignored; success is judged only by FB.IsLoggedIn.
        if (FB.IsLoggedIn)
        {
            goToFBLeaderBoard();
        }
        else
        {
            Debug.Log("User cancelled login");
        }
    }


    private void goToFBLeaderBoard()
    {
        SceneManager.LoadScene("FaceBookLedBoard");
    }
}
