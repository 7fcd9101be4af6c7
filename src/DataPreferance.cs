using UnityEngine;

/// <summary>
/// Persistent singleton that keeps the player's data in PlayerPrefs. The first instance is kept across
/// scene loads; a later copy destroys its own game object.
/// </summary>
public class DataPreferance : MonoBehaviour
{
	public static DataPreferance instance = null;

	// The level being played; 1 until a level is chosen.
	public static int currentLevelNumber = 1;
	public static int availableTotalCoin;

	// Store pages opened by the review and update dialogs.
	public static string app_android_url = "YOUR_ANDROID_STORE_URL";
	public static string app_ios_url = "YOUR_IOS_STORE_URL";

	void Awake ()
	{
		if(!instance) 
		{
			instance = this;
			availableTotalCoin = PlayerPrefs.GetInt("availableTotalCoin");
		} 
		else 
		{
			Destroy (gameObject);
		}

		DontDestroyOnLoad (gameObject);
	}

	public void addToAvailableCoin(int coin)
	{
		availableTotalCoin += coin;
		PlayerPrefs.SetInt("availableTotalCoin", availableTotalCoin);
	}

	public bool isResumeByAdsOrLife()
	{
		return PlayerPrefs.GetInt("isResumeByAdsOrLife") == 1;
	}

	public void isResumeByAdsOrLife(bool isResume)
	{
		PlayerPrefs.SetInt("isResumeByAdsOrLife", isResume ? 1 : 0);
	}

	// Sound effects and music are on until the player turns them off.
	public bool isSFXEnable()
	{
		return PlayerPrefs.GetInt("isSFXEnable", 1) == 1;
	}

	public bool isBGMusicEnable()
	{
		return PlayerPrefs.GetInt("isBGMusicEnable", 1) == 1;
	}

	public int getTillUnlockedTotalLevel()
	{
		return PlayerPrefs.GetInt("tillUnlockedTotalLevel", 1);
	}

	public void setTillUnlockedTotalLevel(int totalLevel)
	{
		PlayerPrefs.SetInt("tillUnlockedTotalLevel", totalLevel);
	}

	public void isReviewDone(bool isDone)
	{
		PlayerPrefs.SetInt("isReviewDone", isDone ? 1 : 0);
	}

	// Saved as "id/name".
	public string getUserFbIdAndName()
	{
		return PlayerPrefs.GetString("userFbIdAndName");
	}

	public void setUserFbIdAndName(string idAndName)
	{
		PlayerPrefs.SetString("userFbIdAndName", idAndName);
	}

	// Saved as friend ids joined by '_'.
	public string getUserFriendsFbIds()
	{
		return PlayerPrefs.GetString("userFriendsFbIds");
	}

	public void setUserFriendsFbIds(string friendsIds)
	{
		PlayerPrefs.SetString("userFriendsFbIds", friendsIds);
	}

	// Stores the time of the last score download, serialized with ToBinary.
	public void setSavedTimeForScoreUpdate()
	{
		PlayerPrefs.SetString("savedTimeForScoreUpdate", System.DateTime.Now.ToBinary().ToString());
	}

	public bool hasInternet()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
