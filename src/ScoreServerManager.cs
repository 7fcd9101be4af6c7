/*
 * Keeps the player's best score for each level and a cached leaderboard of the player and friends
 * on the device, and syncs both with a score server. uploadDownloadScoreOnServer chains the two
 * coroutines: the upload sends the local score string, then the download fetches rows for the
 * player and friends, merges the player's own row into the local string and rewrites the cached
 * list. Local state lives in two BinaryFormatter files under persistentDataPath. One holds a
 * single underscore-joined string such as "120_80_0", where level N is entry N-1; the other holds
 * a List<PlayerData>. Reads go through ScoreFileBinder, and the user and friend ids come from
 * DataPreferance.instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class ScoreServerManager : MonoBehaviour
{
	/// <summary>
	/// One leaderboard row: a user's id, name and best score for each of levels 1 to 9, as cached
	/// in the all-player file.
	/// </summary>
	[System.Serializable]
	public class PlayerData
	{
		public string main_id;
		public string user_fb_id;
		public string user_name;
		public int level_1;
		public int level_2;
		public int level_3;
		public int level_4;
		public int level_5;
		public int level_6;
		public int level_7;
		public int level_8;
		public int level_9;
		public string updated_time;
	}

	// Only lets the score files load the types they were written with.
	private class ScoreFileBinder : SerializationBinder
	{
		/// <summary>
		/// Returns a type only when the requested full name matches one of the four listed types;
		/// anything else throws SerializationException, which escapes from the Deserialize calls in
		/// the getters below.
		/// </summary>
		public override Type BindToType (string assemblyName, string typeName)
		{
			Type[] allowed = { typeof (string), typeof (PlayerData), typeof (PlayerData[]), typeof (List<PlayerData>) };
			foreach (Type t in allowed) {
				if (t.FullName == typeName) {
					return t;
				}
			}
			throw new SerializationException ("Unexpected type in score file: " + typeName);
		}
	}

	/// <summary>
	/// Set by the first Awake only; later instances neither replace it nor get destroyed.
	/// </summary>
	public static ScoreServerManager instance;

	/// <summary>
	/// Both file names are joined to Application.persistentDataPath at each use.
	/// </summary>
	static string file_only_my_score = "only_my_score.dat";
	static string file_all_player_score = "all_player_score.dat";

	void Awake ()
	{
		if (instance == null) {
			instance = this;
		}
	}

	// Use this for initialization
	void Start ()
	{
	}

	/// <summary>
	/// The display callback runs only after the download finishes, so it is skipped when the upload
	/// reports status 0 or the server answers "update", because the upload then never calls back.
	/// </summary>
	public void uploadDownloadScoreOnServer (UnityAction callBackDisplayingScore)
	{
			StartCoroutine (uploadScoreToMyServer (delegate(int status) {
					if (status != 0) {
							StartCoroutine (downloadAllScoreFromMyServer (delegate(int howManyUser) {
									print ("How Many User---: " + howManyUser);
									callBackDisplayingScore ();
							}));
					}
			}));
	}

	/// <summary>
	/// Status passed to the callback: 1 for a WWW error, 2 for an empty body, 3 for a non-empty
	/// body.
	/// </summary>
	public IEnumerator uploadScoreToMyServer (UnityAction<int> myCallBack)
	{
		int statusInt = 0;
		string allLevelScore = getMyBestScoreOfAllLevel ();
		// With no local score file the string is empty, so a single "0" is sent as the score path
		// segment.
		if (string.IsNullOrEmpty (allLevelScore)) {
			allLevelScore = "0";
		}
		string url = "http://gamescores.example/aaa_gamescore/api_gamescore/save_new_user_score_for/" + DataPreferance.instance.getUserFbIdAndName () + "/" + allLevelScore;
		print ("Elmevo91---- " + url);
		WWW webData = new WWW (url);
		yield return webData;
		if (string.IsNullOrEmpty (webData.error)) {
			if (!string.IsNullOrEmpty (webData.text)) {
				statusInt = 3; //= Got the Data
				print ("Elmevo92---- " + webData.text);
			} else {
				statusInt = 2; //= No data returned
			}
		} else {
			print (webData.error);
			statusInt = 1; //= "WWW Error"
		}

		// This check runs even after an error. A body of exactly "update" sets
		// ElmevoDialogManager.desideCode to 2, adds the dialog scene and unloads the loading scene
		// instead of calling back.
		if (webData.text == "update") {
			ElmevoDialogManager.desideCode = 2;
			SceneManager.LoadScene ("ElmevoDialogScene", LoadSceneMode.Additive);
			SceneManager.UnloadScene ("ElmevoLoadingScene");
		} else {
			myCallBack (statusInt);
		}
	}
	
	private IEnumerator downloadAllScoreFromMyServer (UnityAction<int> myCallBack)
	{
		string all_friends_id = DataPreferance.instance.getUserFriendsFbIds ();
		// With friend ids the path ends in "<own id>_<friend ids>"; without them it is the own id
		// alone.
		if (!string.IsNullOrEmpty (all_friends_id)) {
			all_friends_id = "_" + DataPreferance.instance.getUserFriendsFbIds ();
		}
		// The own id is the part of getUserFbIdAndName before its first '/'.
		string url = "http://gamescores.example/aaa_gamescore/api_gamescore/all_score_of/" + DataPreferance.instance.getUserFbIdAndName ().Split ('/') [0] + all_friends_id;
		print ("Elmevo93---- " + url);
		WWW fromWeb = new WWW (url);
		yield return fromWeb;
		
		//Check WWW result
		if (fromWeb.error == null)
			Debug.Log ("WWW Ok!: " + fromWeb.text);
		else
			Debug.Log ("WWW Error: " + fromWeb.error);   
		
		// The body is parsed even after a WWW error. A missing or non-object body leaves dict
		// null, which counts as no rows, so the cache is kept and the callback still runs.
		var dict = Json.Deserialize (fromWeb.text) as Dictionary<string, object>;
		
		var datas = dict == null ? new List<object> () : (List<object>)dict ["game_score"];
		if (datas.Count > 0) {
			var playerObject = new List<PlayerData> ();
			for (int i = 0; i < datas.Count; i++) {
				var data = datas [i] as Dictionary<string, object>;
				var myData = new PlayerData ();
				// Each level field is read through ToString and int.Parse, so numbers sent as JSON
				// strings or as numbers both parse.
				myData.user_fb_id = data ["user_fb_id"].ToString ();
				myData.user_name = data ["user_name"].ToString ();
				myData.level_1 = int.Parse (data ["level_1"].ToString ());
				myData.level_2 = int.Parse (data ["level_2"].ToString ());
				myData.level_3 = int.Parse (data ["level_3"].ToString ());
				myData.level_4 = int.Parse (data ["level_4"].ToString ());
				myData.level_5 = int.Parse (data ["level_5"].ToString ());
				myData.level_6 = int.Parse (data ["level_6"].ToString ());
				myData.level_7 = int.Parse (data ["level_7"].ToString ());
				myData.level_8 = int.Parse (data ["level_8"].ToString ());
				myData.level_9 = int.Parse (data ["level_9"].ToString ());
				playerObject.Add (myData);
				string saved_user_fb_id = DataPreferance.instance.getUserFbIdAndName ().Split ('/') [0];
				// The server row is taken only when its level 1 score is at least the local level 1
				// score; each level then keeps the higher of the server and local scores.
				if (myData.user_fb_id == saved_user_fb_id) {
					if (getMyBestScoreOfLevel (1) <= myData.level_1) {
						string all_score = Math.Max (myData.level_1, getMyBestScoreOfLevel (1)) + "_" + Math.Max (myData.level_2, getMyBestScoreOfLevel (2)) + "_"
						+ Math.Max (myData.level_3, getMyBestScoreOfLevel (3)) + "_" + Math.Max (myData.level_4, getMyBestScoreOfLevel (4)) + "_"
						+ Math.Max (myData.level_5, getMyBestScoreOfLevel (5)) + "_" + Math.Max (myData.level_6, getMyBestScoreOfLevel (6)) + "_"
						+ Math.Max (myData.level_7, getMyBestScoreOfLevel (7)) + "_" + Math.Max (myData.level_8, getMyBestScoreOfLevel (8)) + "_"
						+ Math.Max (myData.level_9, getMyBestScoreOfLevel (9));
						setMyBestScoreAllLevel (all_score);
						print ("Elmevo93---allScore- " + all_score);
					}
				}
			}

			// The cache file is replaced wholesale, and the saved update time refreshed, only when
			// at least one row came back.
			BinaryFormatter formatter = new BinaryFormatter ();
			FileStream saveFile = File.Create (Application.persistentDataPath + "/" + file_all_player_score);
			formatter.Serialize (saveFile, playerObject);
			saveFile.Close ();
			DataPreferance.instance.setSavedTimeForScoreUpdate ();
		}
		// The callback gets the row count, which is 0 after an error or an empty result.
		myCallBack (datas.Count);
	}


	// The following methods get and set scores on the local device.

	public List<PlayerData> getLoadAllPlayerScore ()
	{
		// Returns an empty list when no cache file exists yet.
		List<PlayerData> playerObjects = new List<PlayerData> ();
		if (File.Exists (Application.persistentDataPath + "/" + file_all_player_score)) {
			
			BinaryFormatter bf = new BinaryFormatter ();
			bf.Binder = new ScoreFileBinder ();
			FileStream file = File.Open (Application.persistentDataPath + "/" + file_all_player_score, FileMode.Open);
			playerObjects = (List<PlayerData>)bf.Deserialize (file);
			
			file.Close ();
			return playerObjects;
		}
		return playerObjects;
	}

	/// <summary>
	/// Raises one level of the player's own cached rows only when theScore is higher, then rewrites
	/// the whole file; a levelNum outside 1 to 9 changes nothing but still rewrites.
	/// </summary>
	public void setMyBestScoreOfLevelToAllOthers (int theScore, int levelNum)
	{
		List<PlayerData> playerObjects = new List<PlayerData> ();
		if (File.Exists (Application.persistentDataPath + "/" + file_all_player_score)) {
			
			BinaryFormatter bf = new BinaryFormatter ();
			bf.Binder = new ScoreFileBinder ();
			FileStream file = File.Open (Application.persistentDataPath + "/" + file_all_player_score, FileMode.Open);
			playerObjects = (List<PlayerData>)bf.Deserialize (file);
			Debug.Log ("Elmevo72---- " + playerObjects.Count);
			for (int i = 0; i < playerObjects.Count; i++) {
				Debug.Log ("Elmevo73-level1--- " + playerObjects [i].level_1);
				string saved_user_fb_id = DataPreferance.instance.getUserFbIdAndName ().Split ('/') [0];
				if (playerObjects [i].user_fb_id == saved_user_fb_id) {
					switch (levelNum) {
					case 1:
						if (playerObjects [i].level_1 < theScore) {
							playerObjects [i].level_1 = theScore;
						}
						break;
					case 2:
						if (playerObjects [i].level_2 < theScore) {
							playerObjects [i].level_2 = theScore;
						}
						break;
					case 3:
						if (playerObjects [i].level_3 < theScore) {
							playerObjects [i].level_3 = theScore;
						}
						break;
					case 4:
						if (playerObjects [i].level_4 < theScore) {
							playerObjects [i].level_4 = theScore;
						}
						break;
					case 5:
						if (playerObjects [i].level_5 < theScore) {
							playerObjects [i].level_5 = theScore;
						}
						break;
					case 6:
						if (playerObjects [i].level_6 < theScore) {
							playerObjects [i].level_6 = theScore;
						}
						break;
					case 7:
						if (playerObjects [i].level_7 < theScore) {
							playerObjects [i].level_7 = theScore;
						}
						break;
					case 8:
						if (playerObjects [i].level_8 < theScore) {
							playerObjects [i].level_8 = theScore;
						}
						break;
					case 9:
						if (playerObjects [i].level_9 < theScore) {
							playerObjects [i].level_9 = theScore;
						}
						break;
					}
				}
			}
			// The read stream is closed before File.Create reopens the same path for writing.
			file.Close ();
			FileStream file2 = File.Create (Application.persistentDataPath + "/" + file_all_player_score);
			bf.Serialize (file2, playerObjects);
			file2.Close ();
		}
	}

	/// <summary>
	/// Overwrites the local score string exactly as given; the download merge passes in a full
	/// nine-entry string.
	/// </summary>
	public void setMyBestScoreAllLevel (string all_score)
	{
		BinaryFormatter bf = new BinaryFormatter ();
		FileStream file = File.Create (Application.persistentDataPath + "/" + file_only_my_score);
		bf.Serialize (file, all_score);
		file.Close ();
	}

	/// <summary>
	/// Rebuilds the local string with max(stored entries, levelNum) entries and replaces the target
	/// entry only when theScore is at least the stored one. Example: stored "100_50", score 70 for
	/// level 4 gives "100_50" + "_0" + "_70" = "100_50_0_70". With no file the stored string is
	/// empty, which splits to one empty entry read as 0, so level 1 with 30 gives "30".
	/// </summary>
	public void setMyBestScoreOfLevel (int theScore, int levelNum)
	{
		string allLevelScore = string.Empty;
		string fromStoreAllLevelScore = getMyBestScoreOfAllLevel ();
		string[] split_score = fromStoreAllLevelScore.Split ('_');
		int searchCounter = 0;
		if (levelNum < split_score.Length) {
			searchCounter = split_score.Length;
		} else {
			searchCounter = levelNum;
		}
		for (int i = 0; i < searchCounter; i++) {
			// The first entry is written without a leading underscore, and every later entry adds
			// "_" before its value.
			if (i == 0) {
				if (i < split_score.Length) {
					int myStoredScore = 0;
					if (!string.IsNullOrEmpty (split_score [0])) {
						myStoredScore = int.Parse (split_score [0]);
					}
					if (i == levelNum - 1 && myStoredScore <= theScore) {
						allLevelScore = theScore + string.Empty;
					} else {
						allLevelScore = myStoredScore + string.Empty;
					}
				} else {
					allLevelScore = "0";
				}
			} else {
				if (i < split_score.Length) {
					int myStoredScore = 0;
					if (!string.IsNullOrEmpty (split_score [i])) {
						myStoredScore = int.Parse (split_score [i]);
					}
					if (i == levelNum - 1 && myStoredScore <= theScore) {
						allLevelScore += "_" + theScore;
					} else {
						allLevelScore += "_" + myStoredScore;
					}
				} else if (i == levelNum - 1) {
					allLevelScore += "_" + theScore;
				} else {
					allLevelScore += "_" + 0;
				}
			}
		}
		BinaryFormatter bf = new BinaryFormatter ();
		FileStream file = File.Create (Application.persistentDataPath + "/" + file_only_my_score);
		bf.Serialize (file, allLevelScore);
		file.Close ();
	}
	

	/// <summary>
	/// Returns 0 when there is no file or the string has fewer than levelNum entries.
	/// </summary>
	public int getMyBestScoreOfLevel (int levelNum)
	{
		int theScoreToReturn = 0;
		if (File.Exists (Application.persistentDataPath + "/" + file_only_my_score)) {
			
			BinaryFormatter bf = new BinaryFormatter ();
			bf.Binder = new ScoreFileBinder ();
			FileStream file = File.Open (Application.persistentDataPath + "/" + file_only_my_score, FileMode.Open);
			string fullAllLevelScore = (string)bf.Deserialize (file);
			string[] mySplit = fullAllLevelScore.Split ('_');
			if (mySplit.Length > levelNum - 1) {
				theScoreToReturn = int.Parse (mySplit [levelNum - 1]);
			}
			
			file.Close ();
		}
		return theScoreToReturn;
	}

	/// <summary>
	/// Returns an empty string when the file does not exist, and callers test for that.
	/// </summary>
	public string getMyBestScoreOfAllLevel ()
	{
		string all_score = string.Empty;
		if (File.Exists (Application.persistentDataPath + "/" + file_only_my_score)) {
			BinaryFormatter bf = new BinaryFormatter ();
			bf.Binder = new ScoreFileBinder ();
			FileStream file = File.Open (Application.persistentDataPath + "/" + file_only_my_score, FileMode.Open);
			all_score = (string)bf.Deserialize (file);
			file.Close ();
		}
		return all_score;
	}
    
}
