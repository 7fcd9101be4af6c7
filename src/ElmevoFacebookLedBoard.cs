/*
 * Drives a per-level friends leaderboard screen built on the Facebook Unity SDK. On start it
 * checks connectivity and makes sure the player's id and first name, and the friends' ids, are
 * saved through DataPreferance. It then has ScoreServerManager exchange scores before rows are
 * drawn; offline it draws from whatever is already saved. Each step hands the next one a callback,
 * and the two Graph requests keep retry counters in PlayerPrefs that lead to a toast and then a
 * logout after repeated failures. The level shown is held in currentLedboardNum, moved by the next
 * and previous buttons and redrawn each time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class ElmevoFacebookLedBoard : MonoBehaviour {
    public Transform PanelContainer;
    public GameObject PanelScoreEntry;
    public Button btnNext, btnPrevious;
    public Button btnPlay, btnLogout, btnInviteFriends;
    public Text textPlayerRank, textLevelName;
    public GameObject textPromo;
    /// <summary>
    /// currentLedboardNum is the level whose board is shown; the buttons keep it within 1 to
    /// maxLevel, matching the nine cases in DisplayScoreListByLevel.
    /// </summary>
    private int currentLedboardNum = 1, maxLevel = 9;
    /// <summary>
    /// Holds the running blink coroutine; a non-null value means the invite button is already
    /// blinking.
    /// </summary>
    private Coroutine blinkRoutine;
    #region Awake is called when the script instance is being loaded.--------------------
    void Awake() {
        // Starts on the level saved in DataPreferance, so the board first shows the player's
        // current level.
        currentLedboardNum = DataPreferance.currentLevelNumber;
        btnPlay.onClick.AddListener(delegate {
            SceneManager.LoadScene("MainMenuHome"); });
        btnLogout.onClick.AddListener(delegate {
            FbLogoutElmevo();});
        btnInviteFriends.onClick.AddListener(delegate {
            appInviteFacebook();});
        btnNext.onClick.AddListener(delegate {
            // The bounds checks stop paging at level 1 and at maxLevel; a click at either end does
            // nothing and does not redraw.
            if(currentLedboardNum < maxLevel) {
                currentLedboardNum++;  DisplayScoreListByLevel();
            }});
        btnPrevious.onClick.AddListener(delegate {
            if(currentLedboardNum > 1) {
                currentLedboardNum--; DisplayScoreListByLevel();
            }});
    }
    #endregion
    #region Start is called at the first frame update.------------------------------
    void Start() {
        startFullProcessToShowList();
    }
    #endregion 
    #region Button blinking.---------------------------------
    /// <summary>
    /// Loops forever: raises the button's CanvasGroup alpha to 1, pauses 0.1 s, lowers it to 0.6,
    /// and repeats. With the 1.0 and 0.5 used below, alpha climbs about 1 per second and falls
    /// about 2 per second, so the 0.6 to 1 swing takes roughly 0.4 s up and 0.2 s down. The button
    /// needs a CanvasGroup component, or GetComponent returns null and the first access throws.
    /// </summary>
    private IEnumerator BlinkTheButton(Button theButton, float fadeInTime, float fadeOutTime) {
        while(true) {
            while(theButton.GetComponent<CanvasGroup>().alpha < 1.0f) {
                theButton.GetComponent<CanvasGroup>().alpha += Time.deltaTime / fadeInTime; yield return null;
            }
            yield return new WaitForSeconds(.1f);
            while(theButton.GetComponent<CanvasGroup>().alpha > 0.6f) {
                theButton.GetComponent<CanvasGroup>().alpha -= Time.deltaTime / fadeOutTime;   yield return null;
            }
            yield return new WaitForSeconds(0); 
        }
    }
    #endregion
    #region Full working process -------------------------------------------------
    /// <summary>
    /// Logs out of the SDK, then leaves this screen for the transition scene.
    /// </summary>
    void FbLogoutElmevo() {
        FB.LogOut();
         SceneManager.LoadScene("FacebookTransition");
    }

    /// <summary>
    /// Online with a saved id, it shows the loading overlay additively, refreshes the friends' ids,
    /// then loads scores. Online without a saved id, it fetches the id and name and calls itself
    /// again, so the saved-id branch runs on the next pass. Offline, it draws from saved data if
    /// the friends' ids pass their check, else shows a toast.
    /// </summary>
    void startFullProcessToShowList() {
        if (DataPreferance.instance.hasInternet()) {
            if (isMySavedFbIdValid()) {
                ElmevoLoadingManager.msgLoading = "Loading score...";
                ElmevoLoadingManager.msgInfo = "Internet might required";
                SceneManager.LoadScene("ElmevoLoadingScene",LoadSceneMode.Additive);
                getAllFriendsFbIdThenSaveLocally(getLoadingScores);
            } else {
                getMyFbIdAndNameThenSaveLocally(startFullProcessToShowList);
            }
        } else {
            if (isSavedFriendsFbIdValid()) {
                DisplayScoreListByLevel();
            } else {
                ElmevoToastManager.msgToast = "Check your internet connection!";
                SceneManager.LoadScene("ElmevoToastScene",LoadSceneMode.Additive);
            }
        }
    }
    /// <summary>
    /// Runs as the callback once the friends' ids are refreshed; ScoreServerManager runs the server
    /// exchange and calls DisplayScoreListByLevel when it finishes.
    /// </summary>
    void getLoadingScores() {
        if (isSavedFriendsFbIdValid()) {
            ScoreServerManager.instance.uploadDownloadScoreOnServer(DisplayScoreListByLevel);
        } else {
            ElmevoToastManager.msgToast = "Something went wrong! retry :)";
            SceneManager.LoadScene("ElmevoToastScene",LoadSceneMode.Additive); } }
    #endregion

    #region -----TEAM logic--UPLOAD AND DOWNLOAD ---------
    /// <summary>
    /// The saved value is valid when it splits on '/' into exactly two parts, id and name. For
    /// example "123/Sam" passes, while an empty value (one part) or a name holding another '/'
    /// (three parts) fails.
    /// </summary>
    public bool isMySavedFbIdValid() {
        string[] my_id_name = DataPreferance.instance.getUserFbIdAndName().Split('/');
        if (my_id_name.Length == 2) {
            return true;
        } else {
            return false;
        }
    }
    public bool isSavedFriendsFbIdValid() {
        string[] friends_id_array = DataPreferance.instance.getUserFriendsFbIds().Split('/');
        if (friends_id_array.Length > 0) {
            return true;
        } else {
            return false;
        }
    }
    #region Post score --------------------------
    /// <summary>
    /// Posts a score to the player's scores through the Graph API; the result callback ignores the
    /// response.
    /// </summary>
    public void postBestScoreToFacebook() {
        Dictionary<string, string> score = new Dictionary<string, string> ();
        score["score"] = "23";
        FB.API("/me/scores",
            HttpMethod.POST, result =>  { }, score); }
    #endregion
    #region Save my id and name locally ------------------------------
    /// <summary>
    /// Reads the player's id and full name from the Graph API, keeps only a first name, and saves
    /// them as "id/name".
    /// </summary>
    public void getMyFbIdAndNameThenSaveLocally(UnityAction myCallBackToFriendsId) {
        FB.API("/me", HttpMethod.GET, result => {
            if (string.IsNullOrEmpty(result.Error)) {
                var dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
                string full_name = (string)dict["name"];
                string[] name_array = full_name.Split(' ');
                string user_name = name_array[0];
                // A leading "md", "md." or "mohammad" is replaced by the second word, when there is one.
                if (name_array.Length > 1 && (user_name.Trim().ToLower() == "md" 
                    || user_name.Trim().ToLower() == "md." 
                    || user_name.Trim().ToLower() == "mohammad")) { user_name = name_array[1]; }
                string user_id = (string) dict["id"];
                //saving user here
                string my_id_and_name = user_id + "/" + user_name;
                DataPreferance.instance.setUserFbIdAndName(my_id_and_name);
                Debug.Log("Elmevo3--my_id_and_name: " + my_id_and_name);
                // fbIdCollected counts consecutive failures and persists in PlayerPrefs across
                // runs. It is reset only when the saved pair passes the check; a successful call
                // whose pair fails the check leaves it unchanged.
                if(isMySavedFbIdValid()) { PlayerPrefs.SetInt("fbIdCollected" , 0); }
            } else {
                PlayerPrefs.SetInt("fbIdCollected", PlayerPrefs.GetInt("fbIdCollected")+1);
            }
            // Checked after both outcomes: above 6 logs out, 4 to 6 shows a toast and stops,
            // otherwise the callback runs. Because startFullProcessToShowList passes itself as the
            // callback, four failures in a row end its retry loop with the toast, and further
            // failures on later visits count on to 7 and the logout.
            if(PlayerPrefs.GetInt("fbIdCollected") > 6 ) {
                FbLogoutElmevo();
            } else if(PlayerPrefs.GetInt("fbIdCollected") > 3 ) {
                ElmevoToastManager.msgToast = "Something went wrong --- Try after sometimes :)";
                SceneManager.LoadScene("ElmevoToastScene",LoadSceneMode.Additive);
            } else  myCallBackToFriendsId.Invoke();
        }, null);
    }
    #endregion
    #region Save friends ids locally ------------------------------
    /// <summary>
    /// Fetches the player's friends list and saves their ids joined by '_', so ids 11, 22 and 33
    /// become "11_22_33". The FriendsfbIdCollected counter works like fbIdCollected in the method
    /// above.
    /// </summary>
    public void getAllFriendsFbIdThenSaveLocally(UnityAction myCallBackToGetScore) {
        FB.API("/me/friends", HttpMethod.GET, result => {
            if (string.IsNullOrEmpty(result.Error)) {
                var dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
                var data = (List<object>)dict["data"];
                // With an empty list nothing is saved and the counter is not reset, but the
                // callback still runs while the counter is 3 or less.
                if(data.Count > 0) {
                    string all_friends_id = string.Empty;
                    for (int i = 0; i < data.Count; i++) {
                        var friendsData = data[i] as Dictionary<string, object>;
                        if(i == 0) {
                            // Concatenating string.Empty turns the boxed id of the first entry
                            // into a string.
                            all_friends_id = friendsData["id"] + string.Empty ;
                        } else {
                            all_friends_id = all_friends_id + "_" + friendsData["id"] ;
                        }
                    }
                    //saving friends here.
                    DataPreferance.instance.setUserFriendsFbIds(all_friends_id);
                    Debug.Log("Elmevo10--all_friends_id: " + all_friends_id);
                    PlayerPrefs.SetInt("FriendsfbIdCollected" , 0);
                } 
            } else {
                PlayerPrefs.SetInt("FriendsfbIdCollected", PlayerPrefs.GetInt("FriendsfbIdCollected")+1);
            }
            if(PlayerPrefs.GetInt("FriendsfbIdCollected") > 6 ) {
                FbLogoutElmevo();
            } else if(PlayerPrefs.GetInt("FriendsfbIdCollected") > 3 ) {
                ElmevoToastManager.msgToast = "Something went wrong --- Try after sometimes :)";
                SceneManager.LoadScene("ElmevoToastScene",LoadSceneMode.Additive);
            } else myCallBackToGetScore.Invoke();
        }, null);
    }
    #endregion
    #region Game application invitation integration......
    /// <summary>
    /// Opens the SDK's mobile app invite with a fixed link and preview image; HandleResult receives
    /// the outcome.
    /// </summary>
    public void appInviteFacebook() {
        string appLinkUrl = "http://games.example/aa_games/ballclap.php";
        string previewImageUrl ="http://games.example/aa_games/images/ballclap.png";
        FB.Mobile.AppInvite(new Uri(appLinkUrl),new Uri(previewImageUrl), HandleResult);
    }
    /// <summary>
    /// Only checks for a null result; the outcome is otherwise not acted on.
    /// </summary>
    protected void HandleResult(IResult result) {
        if (result == null) { return; }
    }
    #endregion
    #region Display score list by level ---------------------------
    /// <summary>
    /// Rebuilds the rows for currentLedboardNum from the scores ScoreServerManager holds, ranked
    /// from high to low on that level's field.
    /// </summary>
    public void DisplayScoreListByLevel() {
        // Old entries are hidden at once and destroyed at the end of the frame.
        foreach (Transform child in PanelContainer) { child.gameObject.SetActive(false); Destroy(child.gameObject); }
        textLevelName.text = "LEVEL-" + currentLedboardNum ;
       
        List<ScoreServerManager.PlayerData> all_data = ScoreServerManager.instance.getLoadAllPlayerScore();

        List<ScoreServerManager.PlayerData> all_ranking = new List<ScoreServerManager.PlayerData>();
        switch (currentLedboardNum){
            // OrderByDescending is stable, so players with equal scores keep the order returned by
            // ScoreServerManager. A level outside 1 to 9 matches no case and leaves the list
            // empty.
            case 1 : all_ranking = all_data.OrderByDescending(x => x.level_1).ToList(); break;
            case 2 : all_ranking = all_data.OrderByDescending(x => x.level_2).ToList(); break;
            case 3 : all_ranking = all_data.OrderByDescending(x => x.level_3).ToList(); break;
            case 4 : all_ranking = all_data.OrderByDescending(x => x.level_4).ToList(); break;
            case 5 : all_ranking = all_data.OrderByDescending(x => x.level_5).ToList(); break;
            case 6 : all_ranking = all_data.OrderByDescending(x => x.level_6).ToList(); break;
            case 7 : all_ranking = all_data.OrderByDescending(x => x.level_7).ToList(); break;
            case 8 : all_ranking = all_data.OrderByDescending(x => x.level_8).ToList(); break;
            case 9 : all_ranking = all_data.OrderByDescending(x => x.level_9).ToList(); break;
        }
        // With two or fewer entries the invite button starts blinking, once for this screen.
        if(all_ranking.Count <= 2 && blinkRoutine == null) { blinkRoutine = StartCoroutine(BlinkTheButton(btnInviteFriends, 1.0f ,0.5f)); }
        // Rank is list position plus one; if the player has no row, textPlayerRank keeps its
        // earlier text.
        for (int i = 0; i < all_ranking.Count ; i ++) {
            // Set on the player's own row only, so it holds the player's rank.
            if(all_ranking[i].user_fb_id == DataPreferance.instance.getUserFbIdAndName().Split('/')[0]) { textPlayerRank.text = (i+1) + string.Empty ; }
            // The promo text depends only on the row count, so the same choice is made on every
            // pass: one row gives the invite message, two give the invite-more message, and three
            // or more hide it.
            if(all_ranking.Count < 2) {
                textPromo.GetComponent<Text>().text = "No friends are playing yet :( \nLets invite them!" ;
            } else if(all_ranking.Count == 2) {
                textPromo.GetComponent<Text>().text = "More friends more FUN! \nInvite more friends" ;
            } else if(all_ranking.Count > 2) { textPromo.SetActive(false);  }
            // Each row is a copy of PanelScoreEntry. The prefab must contain children named
            // FriendName, FriendScore and FriendImage carrying Text, Text and Image components;
            // otherwise Find or GetComponent yields null and the next access throws.
            GameObject panelEntry = Instantiate(PanelScoreEntry);
            // Passing false keeps the prefab's local layout rather than preserving its world
            // position under the container.
            panelEntry.transform.SetParent(PanelContainer,false);
            Transform name1 = panelEntry.transform.Find("FriendName");
            Transform score1 = panelEntry.transform.Find("FriendScore");
            Transform image1 = panelEntry.transform.Find("FriendImage");
            Text user_name = name1.GetComponent<Text>();
            Text user_score = score1.GetComponent<Text>();
            Image myImage = image1.GetComponent<Image>();
            user_name.text = all_ranking[i].user_name;

            // Picks the same level field used for sorting, so the score shown matches the row's
            // rank.
            int score = 0;
            switch (currentLedboardNum){
                case 1 : score = all_ranking[i].level_1; break;
                case 2 : score = all_ranking[i].level_2; break;
                case 3 : score = all_ranking[i].level_3; break;
                case 4 : score = all_ranking[i].level_4; break;
                case 5 : score = all_ranking[i].level_5; break;
                case 6 : score = all_ranking[i].level_6; break;
                case 7 : score = all_ranking[i].level_7; break;
                case 8 : score = all_ranking[i].level_8; break;
                case 9 : score = all_ranking[i].level_9; break;
            }
            user_score.text = score.ToString();
            // Requests each friend's 128-pixel square picture. myImage is declared inside the
            // loop, so each callback fills its own row even when replies arrive after the loop has
            // ended.
            FB.API("/"+ all_ranking[i].user_fb_id +"/picture?type=square&height=128&width=128", 
                HttpMethod.GET, pictureResult => {
                if (pictureResult.Texture != null)
                    myImage.sprite = Sprite.Create (pictureResult.Texture, 
                        new Rect (0, 0, 128, 128), new Vector2 (0, 0));
            },null);
        }
        Debug.Log("Elmevo123---: Stopping loading------");
        // Removes the loading overlay that startFullProcessToShowList added, now that the rows are
        // built.
        SceneManager.UnloadScene("ElmevoLoadingScene");
        SceneManager.UnloadScene("ElmevoLoadingScene");
    }
    #endregion
    #region Show your friend ledboard with latest score who are playing this game
    /// <summary>
    /// Builds rows straight from the Graph API's app scores, in the order returned, handling rank,
    /// promo text and pictures as DisplayScoreListByLevel does. The container is not cleared first.
    /// </summary>
    public void QueryScoreAndDisplayTheList() {
        FB.API("/app/scores", HttpMethod.GET, result => {
            // An error response returns without drawing anything.
            if (!string.IsNullOrEmpty(result.Error)) { return; }
            var dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
            var data = (List<object>)dict["data"];
            for (int i =0; i < data.Count; i++) {
                var entries = data[i] as Dictionary<string, object>;
                var user = entries["user"] as Dictionary<string, object>;
                if((string)user["id"] == DataPreferance.instance.getUserFbIdAndName().Split('/')[0]) { textPlayerRank.text = (i+1) + string.Empty ; }
                if(data.Count < 2) {
                    textPromo.GetComponent<Text>().text = "No friends are playing yet :( \nLets invite them!" ;
                } else if(data.Count == 2) {
                    textPromo.GetComponent<Text>().text = "More friends more FUN! \nInvite more friends" ;
                } else if(data.Count > 2) { textPromo.SetActive(false);  }
                GameObject panelEntry = Instantiate(PanelScoreEntry);
                panelEntry.transform.SetParent(PanelContainer,false);
                Transform name1 = panelEntry.transform.Find("FriendName");
                Transform score1 = panelEntry.transform.Find("FriendScore");
                Transform image1 = panelEntry.transform.Find("FriendImage");
                Text name = name1.GetComponent<Text>();
                Text score = score1.GetComponent<Text>();
                Image myImage = image1.GetComponent<Image>();
                // Shows only the first word of the name, without the prefix swap applied when the
                // player's own name is saved.
                name.text = ((string)user["name"]).Split(' ')[0];
                score.text = entries["score"].ToString();
                FB.API("/"+user["id"]+"/picture?type=square&height=128&width=128", 
                    HttpMethod.GET, pictureResult => {
                    if (pictureResult.Texture != null)
                        myImage.sprite = Sprite.Create (pictureResult.Texture, 
                            new Rect (0, 0, 128, 128), new Vector2 (0, 0));

                },null);
            }      
        },null);
    }
    #endregion
    #endregion
}
