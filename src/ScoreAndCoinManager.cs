/*
 * Compares the current run's score with the stored best for the current level and shows both, plus
 * the total coins. It submits a new best when the object is destroyed. The scores are static, so
 * PlayerManager adds to them directly.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ScoreAndCoinManager : MonoBehaviour {
	
	// _______ Singleton Instance ______________
	public static ScoreAndCoinManager instance = null;
    // ________ Player's Pref ______________
	public Text bestScore;
	public Text totalCoin;
    
	// _________ manage score _________________
	public static int tempBestScore;
	public static int orginalBestScore;
    
	void Awake ()
    {
	    // ________ assign instance __________
		if (instance == null) {
			instance = this;
		}
		
    }
    
	// Use this for initialization
    void Start()
    {
		// The resume flag is read before it is cleared. A run resumed by ads or a life keeps its
		// score, and the next run starts at zero.
		if(!DataPreferance.instance.isResumeByAdsOrLife()){
			tempBestScore = 0;
		}
		DataPreferance.instance.isResumeByAdsOrLife(false);

		orginalBestScore = ScoreServerManager.instance.getMyBestScoreOfLevel(DataPreferance.currentLevelNumber);
		
		StartCoroutine(updateGameScoreText());
	}
    
	IEnumerator updateGameScoreText ()
    {


		// The labels are refreshed until this object is destroyed, with a 0.8 second wait between
		// updates.
		while (true)
		{
			bestScore.text  = tempBestScore+" / "+orginalBestScore;
			totalCoin.text = DataPreferance.availableTotalCoin+"";
			yield return StartCoroutine(ElmevoUtilities.WaitForRealTime(0.8f));
		}
	}
	
	void OnDestroy(){
		if(tempBestScore>orginalBestScore){
			ScoreServerManager.instance.setMyBestScoreOfLevel(tempBestScore , DataPreferance.currentLevelNumber);
			ScoreServerManager.instance.setMyBestScoreOfLevelToAllOthers(tempBestScore , DataPreferance.currentLevelNumber);
			// The upload runs on the ScoreServerManager, so it is not stopped when this object is
			// destroyed.
			ScoreServerManager.instance.StartCoroutine(ScoreServerManager.instance.uploadScoreToMyServer(delegate(int status) {}));
		}
	}
}
