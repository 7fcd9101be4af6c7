/*
 * Manages Unity Ads as one persistent object. It initializes the ads service once the device has
 * network access and shows general or rewarded video ads. A finished rewarded ad becomes either
 * coins or one more unlocked level, depending on which show method started it. Every rewarded
 * result stores a cooldown end one hour ahead in PlayerPrefs. A once-per-second coroutine turns
 * that stored value into a countdown and refreshes the public static status fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class AdsScriptUnity : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later copy destroys its own game object.
    /// </summary>
    public static AdsScriptUnity instance;
    /// <summary>
    /// Rewritten every second by updateValuePerSecond to "Loaded" or "Not Reloaded", depending on
    /// whether the rewarded placement is ready.
    /// </summary>
    public static string status_text="Not Ready";
    public static bool isInitializedByElmevo;
    /// <summary>
    /// Time until the stored cooldown end; it turns negative once that moment has passed.
    /// </summary>
    public static System.TimeSpan timeLeftForVideoAds;

    /// <summary>
    /// Passed to Advertisement.Initialize; the iOS ID is used on every platform other than Android.
    /// </summary>
    string androidGameID = "YOUR_ANDROID_GAME_ID";
    string iosGameID = "YOUR_IOS_GAME_ID";
    bool isTestMode = false;

    //unity
    string saved_ads_date_time = "saved_ads_date_time";
    /// <summary>
    /// Holds the cooldown end as the string form of DateTime.ToBinary, or "0" when nothing was
    /// saved. "0" decodes to DateTime.MinValue, so the countdown is then a large negative span.
    /// </summary>
    private string nextAdsSavedTimeValue;

    private void Awake()
    {
        if (!instance)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        // Keeps the ads object alive across scene loads, such as the full reload in rewardLevel.
        DontDestroyOnLoad(gameObject);

        StartCoroutine(initializeUnityAdsByElmevo());
    }


    // Use this for initialization
    void Start ()
    {
        // Loads the stored cooldown before the per-second loop starts, so remainingTimeCalculator
        // always receives a numeric string.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString(saved_ads_date_time)))
        {
            nextAdsSavedTimeValue = "0";
        }
        else
        {
            nextAdsSavedTimeValue = PlayerPrefs.GetString(saved_ads_date_time);
        }

        StartCoroutine(updateValuePerSecond());
    }

    /// <summary>
    /// Checks every three seconds for network access, calls Initialize once when it is available,
    /// and then leaves the loop without waiting for initialization to finish.
    /// </summary>
    public IEnumerator initializeUnityAdsByElmevo()
    {
        while (!Advertisement.isInitialized)
        {
            yield return new WaitForSeconds(3);

            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                if (Application.platform != RuntimePlatform.Android)
                {
                    Advertisement.Initialize(iosGameID, isTestMode);
                }
                else
                {
                    Advertisement.Initialize(androidGameID, isTestMode);
                }
                break;
            }
        }
    }



    void OnGUINotShow()
    {
        // Sizes are fractions of the screen: on a 1920-pixel-high screen the font is 57 pixels and
        // each button is 192 pixels tall.
        GUI.skin.button.fontSize = (int)(0.03f * Screen.height);
        var rect0 = new Rect(0.1f * Screen.width, 0.425f * Screen.height, 0.8f * Screen.width, 0.1f * Screen.height);
        if (GUI.Button(rect0, "isInitialized" + " : " + Advertisement.isInitialized))
        {
        }

        var rect1 = new Rect(0.1f * Screen.width, 0.55f * Screen.height, 0.8f * Screen.width, 0.1f * Screen.height);
        // Minutes and Seconds are components, not totals, so a span of 1 h 5 min shows as "5:0".
        if (GUI.Button(rect1, status_text+" "+timeLeftForVideoAds.Minutes+":"+ timeLeftForVideoAds.Seconds))
        {
            ShowUnityRewardedAdForCoin();
        }
    }


    /// <summary>
    /// Returns false before initialization, so IsReady is only asked of an initialized service.
    /// </summary>
    public bool isUnityRewardedAdsLoadedByElmevo()
    {
        if (Advertisement.isInitialized)
        {
            return Advertisement.IsReady("rewardedVideo");
        }

        return false;
    }

    public bool isUnityGeneralAdsLoadedByElmevo()
    {
        if (Advertisement.isInitialized)
        {
            return Advertisement.IsReady();
        }

        return false;
    }

    public void ShowUnityAd()
    {
        if (Advertisement.isInitialized)
        {
            if (Advertisement.IsReady())
            {
                Advertisement.Show();
            }
        }
    }

    public void ShowUnityRewardedAdForCoin()
    {
        if (Advertisement.isInitialized)
        {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                // The result callback is what routes this show call to the coin reward rather than
                // the level unlock.
                var options = new ShowOptions { resultCallback = HandleResultForCoin };
                Advertisement.Show("rewardedVideo", options);
            }
        }
    }

    void HandleResultForCoin(ShowResult result)
    {
        // The one-hour cooldown restarts for every outcome, including skipped and failed ads.
        saveAdsShownTime();

        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                rewardCoin();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                // A skip opens the toast scene with whatever text ElmevoToastManager.msgToast
                // already holds.
                SceneManager.LoadScene("ElmevoToastScene", LoadSceneMode.Additive);
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    public void ShowUnityRewardedAdForLevelUnlock()
    {
        if (Advertisement.isInitialized)
        {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                var options = new ShowOptions { resultCallback = HandleResultForLevelUnlock };
                Advertisement.Show("rewardedVideo", options);
            }
        }
    }

    void HandleResultForLevelUnlock(ShowResult result)
    {
        saveAdsShownTime();

        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                rewardLevel();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");

                SceneManager.LoadScene("ElmevoToastScene", LoadSceneMode.Additive);
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    public void rewardCoin()
    {
        // The reward is a fixed 600 coins per finished ad.
        DataPreferance.instance.addToAvailableCoin(600);
        //toast !!
        ElmevoToastManager.msgToast = "Congratulations! Awarded 600 coin!";
        SceneManager.LoadScene("ElmevoToastScene", LoadSceneMode.Additive);
    }

    public void rewardLevel()
    {
        // Unlocks exactly one more level, then reloads the active scene by build index so it
        // reflects the new total.
        DataPreferance.instance.setTillUnlockedTotalLevel(DataPreferance.instance.getTillUnlockedTotalLevel()+1);
        //refresh scene
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);

        //toast!! loaded after the single reload, which would otherwise unload it
        ElmevoToastManager.msgToast = "Congratulations! Level Unlocked!";
        SceneManager.LoadScene("ElmevoToastScene", LoadSceneMode.Additive);
    }

    //unity
    public void saveAdsShownTime()
    {
        System.DateTime nowTime = System.DateTime.Now;
        // Stores now plus 60 minutes: an ad shown at 14:00 sets the end to 15:00. ToBinary keeps
        // the local DateTime kind, so FromBinary restores the same local time.
        nextAdsSavedTimeValue = nowTime.AddMinutes(60).ToBinary().ToString();
        PlayerPrefs.SetString(saved_ads_date_time, nextAdsSavedTimeValue);
    }

    IEnumerator updateValuePerSecond()
    {
        while (true)
        {
            // Waits one second through ElmevoUtilities.WaitForRealTime, then refreshes the
            // countdown, status text and initialization flag.
            yield return StartCoroutine(ElmevoUtilities.WaitForRealTime(1f));

            timeLeftForVideoAds = remainingTimeCalculator(nextAdsSavedTimeValue);

            if (isUnityRewardedAdsLoadedByElmevo())
            {
                status_text = "Loaded";
            }
            else
            {
                status_text = "Not Reloaded";
            }

            isInitializedByElmevo = Advertisement.isInitialized;
        }
    }

    /// <summary>
    /// Subtracts now from the decoded end time: an end of 15:00 checked at 14:45 gives 00:15:00.
    /// Convert.ToInt64 throws on text that is not a number.
    /// </summary>
    System.TimeSpan remainingTimeCalculator(string savedTimeInString)
    {
        System.DateTime nowTime = System.DateTime.Now;
        System.DateTime adsShowTime = System.DateTime.FromBinary(System.Convert.ToInt64(savedTimeInString));

        System.TimeSpan remainingTime = adsShowTime.Subtract(nowTime);
        return remainingTime;
    }
}
