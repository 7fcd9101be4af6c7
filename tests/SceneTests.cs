/*
 * End-to-end tests that drive the example's scenes with Commands script lines (load, wait, tap,
 * key, hit, click, offline, online, show). Results are read back from objects found by name, the
 * captured console and PlayerPrefs. OpenDialog sets ElmevoDialogManager.desideCode before loading
 * the dialog scene additively. In these tests that code chooses the video offer (0), review (1),
 * update (2) or question (3) dialog. Each test checks one feature and then its error or offline
 * path.
 */
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a feature on the example's scenes, driven as the example drives them, then the error paths.</summary>
public class SceneTests : EngineTest
{
	static Vector2 Velocity() { return Find("player").GetComponent<Rigidbody2D>().velocity; }

	static void OpenDialog(int code)
	{
		ElmevoDialogManager.desideCode = code;
		SceneManager.LoadScene("ElmevoDialogScene", LoadSceneMode.Additive);
		// One frame lets the dialog scene set itself up before the test looks for its buttons.
		EngineHost.Frame();
	}

	[Fact]
	public void PushRegistersOnceWithItsAppIdAndASecondMainMenuLeavesOneSetOfManagers()
	{
		Run("load MainMenuHome", "wait 0.1");
		// Loading the main menu again while scene 0's Managers object still exists must leave
		// exactly one such object across all loaded scenes.
		Assert.Single(EngineHost.loadedScenes.SelectMany(s => s.roots), go => go.name == "Managers");
		Assert.Single(Output.Split('\n'), l => l == "[push] registered YOUR_ONESIGNAL_APP_ID with an opened-handler");
	}

	[Fact]
	public void InterimScreenColoursItsPanelPulsesItsMessageAndLoadsTheNextSceneAfterThreeSeconds()
	{
		ElmevoInterimManager.panelColorBG = "#FF000080";
		ElmevoInterimManager.msgInterim = "Get ready";
		ElmevoInterimManager.nextSceneName = "Game";
		Run("load ElmevoInterimScene");
		Color color = Find("bgPanel").GetComponent<Image>().color;
		// #FF000080 is red with alpha 0x80 = 128, and 128/255 is about 0.502, hence the range 0.5
		// to 0.51.
		Assert.Equal((1f, 0f, 0f), (color.r, color.g, color.b));
		Assert.InRange(color.a, 0.5f, 0.51f);
		Assert.Equal("Get ready", Text("textInterim"));
		// The message's alpha follows PingPong(time, 1), rising from 0 to 1 over a second and
		// falling back.
		Assert.Equal(Mathf.PingPong(Time.time, 1), Find("textInterim").GetComponent<Text>().color.a);
		// Not loaded at 2.9 s but loaded by 3.1 s, so the delay is three seconds within a frame or
		// so.
		Run("wait 2.9");
		Assert.False(Loaded("Game"));
		Run("wait 0.2");
		Assert.True(Loaded("Game"));
	}

	[Fact]
	public void UnparsablePanelColourKeepsThePanelsOwn()
	{
		ElmevoInterimManager.panelColorBG = "teal-ish";
		Run("load ElmevoInterimScene");
		// TryParseHtmlString returns false for a string without #, so the Image keeps the white it
		// was created with.
		Assert.Equal(new Color(1, 1, 1), Find("bgPanel").GetComponent<Image>().color);
	}

	[Fact]
	public void PlayingJumpsFromTheEdgeCollectsAndDiesIntoThePauseMenu()
	{
		Run("load Game", "show");
		// The HUD starts at "0 / 0", and its first number is the run's score.
		Assert.Contains("bestScore \"0 / 0\"", Output);
		Run("tap");
		// A tap from the starting edge sends the player down at -30. Touching the bottom road
		// stops it, and space then sends it up at 30.
		Assert.Equal(-30f, Velocity().y);
		Run("hit tag_road_bottom");
		Assert.Equal(0f, Velocity().y);
		Run("key space");
		Assert.Equal(30f, Velocity().y);
		Run("hit tag_coin", "hit tag_diamond", "wait 0.8");
		// One coin plus one diamond make 6 (1 + 5, as the other tests show), seen as score and
		// coin total after the 0.8 s HUD refresh.
		Assert.Equal("6 / 0", Text("bestScore"));
		Assert.Equal("6", Text("totalCoin"));
		ScoreAndCoinManager.tempBestScore = 200;
		Run("tap");
		// With tempBestScore at 200 the same kind of tap gives 42 rather than 30, so the jump
		// speed depends on that value.
		Assert.Equal(42f, Velocity().y);
		Run("hit tag_spike");
		Assert.Null(Find("player"));
		Assert.NotNull(Find("expoEffectDied(Clone)"));
		Assert.Contains("[vibrate]", Output);
		// The pause menu appears between 0.4 and 0.6 s after the death.
		Run("wait 0.4");
		Assert.Null(Find("pauseMenuPanel"));
		Run("wait 0.2");
		Assert.NotNull(Find("pauseMenuPanel"));
	}

	[Fact]
	public void PowerDestroysASpikeForFiveAndRunsOutAfterTenSeconds()
	{
		Run("load Game", "hit tag_power", "wait 0.1");
		// The power pickup swaps the player's sprite and adds a playerPower object. While it
		// lasts, an enemy is destroyed for 5 points and 5 coins instead of killing the player.
		Assert.Equal("poweredImage", Find("player").GetComponent<SpriteRenderer>().sprite.name);
		Assert.NotNull(Find("playerPower"));
		Run("hit tag_enemy", "wait 0.8");
		Assert.Equal("5 / 0", Text("bestScore"));
		Assert.Equal(5, DataPreferance.availableTotalCoin);
		Assert.NotNull(Find("player"));
		// At 0.1 + 0.8 + 9.2 = 10.1 s after the pickup the power is gone, and a spike kills again.
		Run("wait 9.2", "hit tag_spike");
		Assert.Null(Find("player"));
	}

	[Fact]
	public void HudRefreshesInRealTimeAndABeatenBestIsSavedForTheLevelOnLeaving()
	{
		DataPreferance.currentLevelNumber = 2;
		Run("load Game");
		// With timeScale 0 the HUD still shows the coin after 0.9 s, so it refreshes on real time.
		Time.timeScale = 0;
		Run("hit tag_coin", "wait 0.9");
		Assert.Equal("1 / 0", Text("bestScore"));
		Time.timeScale = 1;
		Run("load MainMenuHome");
		DataPreferance.currentLevelNumber = 1;
		// The run's 1 on level 2 was saved when the Game scene was left; level 1 stays 0, giving
		// 0_1.
		Assert.Equal("0_1", ScoreServerManager.instance.getMyBestScoreOfAllLevel());
	}

	[Fact]
	public void SoundFollowsThePreferencesAndTheMusicIsLoweredWhileAPlayerExists()
	{
		AudioSource music = Find("Managers").GetComponent<AudioSource>();
		// The same call starts the music while isBGMusicEnable allows it and leaves it stopped
		// once that preference is 0.
		SoundManagerGame.instance.playStopBgMusic(true);
		Assert.True(music.isPlaying);
		PlayerPrefs.SetInt("isBGMusicEnable", 0);
		SoundManagerGame.instance.playStopBgMusic(true);
		Assert.False(music.isPlaying);
		Run("load Game", "wait 0.5", "hit tag_coin");
		// While a player exists the music is at most 0.15. With isGameSFXEnable false the
		// explosion clip never plays, and once the player is gone the volume is back to at least
		// 0.5.
		Assert.True(music.volume <= 0.15f);
		Assert.Contains("[sound] play clipCollectCoin", Output);
		SoundManagerGame.isGameSFXEnable = false;
		Run("hit tag_spike", "load MainMenuHome", "wait 0.5");
		Assert.DoesNotContain("clipExplosionBlast", Output);
		Assert.True(music.volume >= 0.5f);
	}

	[Fact]
	public void SignInScreenDrawsItsStatusBlinksGoesBackAndStaysOnACancelledSignIn()
	{
		Run("load FacebookTransition", "wait 1");
		// GUI.Label prints only changed text, so this line shows the status was drawn. The second
		// button's alpha below 1 after a second shows it is blinking.
		Assert.Contains("[gui] ready", Output);
		Assert.InRange(Find("btnFBLogin2").GetComponent<CanvasGroup>().alpha, 0.6f, 0.99f);
		// With FB_ACCOUNT cleared in EngineTest the sign-in is cancelled, so the scene stays.
		Run("click btnFBLogin1");
		Assert.True(Loaded("FacebookTransition"));
		// Back replaces the sign-in scene with MainMenuHome rather than adding it.
		Run("click btnBack");
		Assert.True(Loaded("MainMenuHome"));
		Assert.False(Loaded("FacebookTransition"));
	}

	[Fact]
	public void SignInWhileOfflineShowsTheToastThatGoesAway()
	{
		Run("offline", "load FacebookTransition", "click btnFBLogin2");
		Assert.Equal("Check your internet connection!", Text("textToast"));
		// After 3.1 s the toast scene is unloaded while the sign-in scene under it stays.
		Run("wait 3.1");
		Assert.False(Loaded("ElmevoToastScene"));
		Assert.True(Loaded("FacebookTransition"));
	}

	[Fact]
	public void SignInOpensTheLeaderboardAtOnceWhenTheScoreServerFailsAndTheLoadingOverlayGoesAfterNineSeconds()
	{
		UseSampleAccount();
		// With the proxy on a port without a server the score request fails, so the leaderboard
		// opens at once and no loading overlay is left.
		Run("load FacebookTransition", "click btnFBLogin1", "wait 0.5");
		Assert.True(Loaded("FaceBookLedBoard"));
		Assert.False(Loaded("ElmevoLoadingScene"));
		Assert.Equal("LEVEL-1", Text("textLevelName"));
		// Loaded by hand, the overlay is still there at 0.5 + 8.3 = 8.8 s and gone at 9.1 s, so it
		// closes itself after about nine seconds.
		SceneManager.LoadScene("ElmevoLoadingScene", LoadSceneMode.Additive);
		Run("wait 0.5");
		Assert.Equal("Loading score...", Text("textLoading"));
		Assert.Equal("Internet might required", Text("textInfo"));
		Assert.Equal(Mathf.PingPong(Time.time, 1), Find("textLoading").GetComponent<Text>().color.a);
		Run("wait 8.3");
		Assert.True(Loaded("ElmevoLoadingScene"));
		Run("wait 0.3");
		Assert.False(Loaded("ElmevoLoadingScene"));
		Assert.True(Loaded("FaceBookLedBoard"));
	}

	[Fact]
	public void ExistingSessionGoesStraightToTheLeaderboard()
	{
		UseSampleAccount();
		// Signing in before the scene loads and then going offline shows that an existing session
		// skips the sign-in screen without the network.
		FB.LogInWithReadPermissions(null, result => { });
		Run("offline", "load FacebookTransition", "wait 0.1");
		Assert.True(Loaded("FaceBookLedBoard"));
		Assert.False(Loaded("FacebookTransition"));
	}

	[Fact]
	public void FailedIdLookUpsCountUpToAToastAndThenALogout()
	{
		Run("load FaceBookLedBoard", "wait 0.1");
		// Each failed lookup with no account is counted in fbIdCollected. After one load it reads
		// 4 and a toast shows; after two more loads it reads 6 with a toast again. The next load
		// returns to the sign-in scene.
		Assert.Equal(4, PlayerPrefs.GetInt("fbIdCollected"));
		Assert.Equal("Something went wrong --- Try after sometimes :)", Text("textToast"));
		Run("load FaceBookLedBoard", "load FaceBookLedBoard", "wait 0.1");
		Assert.Equal(6, PlayerPrefs.GetInt("fbIdCollected"));
		Assert.True(Loaded("ElmevoToastScene"));
		Run("load FaceBookLedBoard", "wait 0.1");
		Assert.True(Loaded("FacebookTransition"));
	}

	[Fact]
	public void FacebookScoresArePostedAndListed()
	{
		UseSampleAccount();
		FB.LogInWithReadPermissions(null, result => { });
		Run("offline", "load FaceBookLedBoard");
		ElmevoFacebookLedBoard board = Find("FacebookLedBoard").GetComponent<ElmevoFacebookLedBoard>();
		// Even offline, posting and querying fill the rows highest first (Bob 40, Md 23), and with
		// so few friends the promo text asks for more.
		board.postBestScoreToFacebook();
		board.QueryScoreAndDisplayTheList();
		var rows = Find("PanelContainer").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
			.Select(t => t.Find("FriendName").GetComponent<Text>().text + " " + t.Find("FriendScore").GetComponent<Text>().text);
		Assert.Equal(new[] { "Bob 40", "Md 23" }, rows);
		Assert.Equal("More friends more FUN! \nInvite more friends", Text("textPromo"));
		Run("click btnInviteFriends");
		// The invite button hands the game's page link to the Facebook layer, which prints it.
		Assert.Contains("[facebook] invite to http://games.example/aa_games/ballclap.php", Output);
	}

	[Fact]
	public void VideoOfferClosesOrShowsTheCoinAd()
	{
		// The 3.1 s wait lets the ads script initialise, which the ads test below shows happens
		// within three seconds online.
		Run("wait 3.1");
		OpenDialog(0);
		Assert.Contains("plays LockLevelVideoOffer", Output);
		Run("click btnVideoShow");
		Assert.False(Loaded("ElmevoDialogScene"));
		// A finished rewarded video adds 600 coins to the empty total, closes the dialog and shows
		// the award toast.
		Assert.Equal(600, DataPreferance.availableTotalCoin);
		Assert.Equal("Congratulations! Awarded 600 coin!", Text("textToast"));
		OpenDialog(0);
		Run("click btnVideoOfferClose");
		Assert.False(Loaded("ElmevoDialogScene"));
	}

	[Fact]
	public void ReviewLightsTheStarsUpToTheOneClickedAndOpensTheStoreFromThree()
	{
		OpenDialog(1);
		Run("click btnStarArray4");
		// Clicking star 4 lights stars 1 to 4 and leaves star 5 off. Reviewing with three or more
		// stars opens the store, closes the dialog and sets isReviewDone to 1.
		Assert.Equal("starImageOn starImageOn starImageOn starImageOn starImageOff",
			string.Join(" ", Enumerable.Range(1, 5).Select(i => Find("btnStarArray" + i).GetComponent<Image>().sprite.name)));
		Run("click btnReview");
		Assert.Contains("[open url] YOUR_IOS_STORE_URL", Output);
		Assert.False(Loaded("ElmevoDialogScene"));
		Assert.Equal(1, PlayerPrefs.GetInt("isReviewDone"));
	}

	[Fact]
	public void ReviewWithTwoStarsOrNoneOnlyCloses()
	{
		OpenDialog(1);
		Run("click btnReview");
		Assert.False(Loaded("ElmevoDialogScene"));
		OpenDialog(1);
		Run("click btnStarArray2", "click btnReview");
		Assert.False(Loaded("ElmevoDialogScene"));
		Assert.DoesNotContain("[open url]", Output);
	}

	[Fact]
	public void UpdateDialogOpensTheStoreOrLoadsSceneZero()
	{
		OpenDialog(2);
		// Yes opens the store and closes the dialog.
		Run("click btnUpdateYes");
		Assert.Contains("[open url] YOUR_IOS_STORE_URL", Output);
		Assert.False(Loaded("ElmevoDialogScene"));
		Run("load FacebookTransition");
		OpenDialog(2);
		// No loads scene 0, MainMenuHome, in place of the sign-in scene it was opened over.
		Run("click btnUpdateNo");
		Assert.True(Loaded("MainMenuHome"));
		Assert.False(Loaded("FacebookTransition"));
	}

	[Fact]
	public void ShowDialogSetsTheQuestionAndEachButtonClosesTheDialog()
	{
		OpenDialog(3);
		bool yes = false, no = false;
		// showDialog works on the open question dialog. Its yes button runs only the yes action
		// and then closes the dialog.
		ElmevoDialogManager.instance.showDialog("Quit?", () => yes = true, () => no = true);
		Assert.Equal("Quit?", Text("textInfo"));
		Run("click yesButton");
		Assert.True(yes);
		Assert.False(no);
		Assert.False(Loaded("ElmevoDialogScene"));
	}

	[Fact]
	public void AdsInitialiseOnceOnlineShowAndStartACooldown()
	{
		// Four seconds offline leave the ads uninitialised; within three seconds of going online
		// they initialise.
		Run("offline", "wait 4");
		Assert.False(Advertisement.isInitialized);
		Run("online", "wait 3");
		Assert.True(Advertisement.isInitialized);
		AdsScriptUnity.instance.ShowUnityAd();
		Assert.Contains("[ads] shown ad", Output);
		AdsScriptUnity.instance.ShowUnityRewardedAdForCoin();
		Run("wait 1");
		Assert.Equal(600, DataPreferance.availableTotalCoin);
		// A finished rewarded ad gives 600 coins and starts a cooldown of about 60 minutes in
		// timeLeftForVideoAds.
		Assert.InRange(AdsScriptUnity.timeLeftForVideoAds.TotalMinutes, 59, 60);
		Assert.Equal("Loaded", AdsScriptUnity.status_text);
	}

	[Fact]
	public void LevelUnlockAdUnlocksOneLevelAndReloadsTheScene()
	{
		// After the player dies, a finished level-unlock ad raises the unlocked count to 2 and
		// reloads Game, so a player exists again.
		Run("load Game", "wait 3.1", "hit tag_spike");
		AdsScriptUnity.instance.ShowUnityRewardedAdForLevelUnlock();
		Run("wait 0.1");
		Assert.Equal(2, DataPreferance.instance.getTillUnlockedTotalLevel());
		Assert.Equal("Congratulations! Level Unlocked!", ElmevoToastManager.msgToast);
		Assert.NotNull(Find("player"));
	}

	[Fact]
	public void SkippedAdGivesNothingButTheToastAndStillStartsTheCooldown()
	{
		Run("wait 3.1");
		// Sets the result the Advertisement layer reports for the next ad; a skip still starts the
		// cooldown but adds no coins.
		Advertisement.nextResult = ShowResult.Skipped;
		AdsScriptUnity.instance.ShowUnityRewardedAdForCoin();
		Run("wait 1");
		Assert.Equal(0, DataPreferance.availableTotalCoin);
		Assert.True(Loaded("ElmevoToastScene"));
		Assert.InRange(AdsScriptUnity.timeLeftForVideoAds.TotalMinutes, 59, 60);
	}
}
