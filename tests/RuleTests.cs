/*
 * Tests that call DataPreferance, ScoreServerManager, EnergyBar and ElmevoUtilities directly
 * rather than through clicks. WriteFile plants score files in the test's data folder with
 * BinaryFormatter, the format these tests expect the score manager to read. Frames are advanced by
 * hand through EngineHost where timing matters.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

/// <summary>The rules the features rest on, through the real classes as the scripts use them.</summary>
public class RuleTests : EngineTest
{
	static ScoreServerManager Scores { get { return ScoreServerManager.instance; } }

	void WriteFile(string file, object graph)
	{
		using (FileStream stream = File.Create(Path.Combine(dataPath, file))) new BinaryFormatter().Serialize(stream, graph);
	}

	[Fact]
	public void CoinTotalIsAddedAndSaved()
	{
		DataPreferance.instance.addToAvailableCoin(5);
		DataPreferance.instance.addToAvailableCoin(600);
		Assert.Equal(605, DataPreferance.availableTotalCoin);
		Assert.Equal(605, PlayerPrefs.GetInt("availableTotalCoin"));
	}

	[Fact]
	public void LevelBestIsSetWithPaddingAndReadBack()
	{
		Assert.Equal("", Scores.getMyBestScoreOfAllLevel());
		Scores.setMyBestScoreOfLevel(120, 1);
		Scores.setMyBestScoreOfLevel(45, 3);
		// Level 2 was never set, so the joined string pads it with 0: bests of 120 and 45 at
		// levels 1 and 3 give 120_0_45, and an unset level 7 reads as 0.
		Assert.Equal("120_0_45", Scores.getMyBestScoreOfAllLevel());
		Assert.Equal(45, Scores.getMyBestScoreOfLevel(3));
		Assert.Equal(0, Scores.getMyBestScoreOfLevel(7));

		// A lower score does not replace the stored best: 10 after 120 leaves 120.
		Scores.setMyBestScoreOfLevel(10, 1);
		Assert.Equal(120, Scores.getMyBestScoreOfLevel(1));
		Scores.setMyBestScoreOfLevel(45, 3);
		Scores.setMyBestScoreOfLevel(7, 5);
		Assert.Equal("120_0_45_0_7", Scores.getMyBestScoreOfAllLevel());
	}

	[Fact]
	public void OnlyThePlayersOwnCachedRowIsRaised()
	{
		DataPreferance.instance.setUserFbIdAndName("111/Alice");
		WriteFile("all_player_score.dat", new List<ScoreServerManager.PlayerData> {
			new ScoreServerManager.PlayerData { user_fb_id = "111", level_2 = 50 },
			new ScoreServerManager.PlayerData { user_fb_id = "222", level_2 = 10 } });
		// Only row 111, the id set above, changes, and only upward: 60 replaces 50, the later 20
		// is ignored, and row 222 keeps its 10.
		Scores.setMyBestScoreOfLevelToAllOthers(60, 2);
		Scores.setMyBestScoreOfLevelToAllOthers(20, 2);
		List<ScoreServerManager.PlayerData> rows = Scores.getLoadAllPlayerScore();
		Assert.Equal(new[] { 60, 10 }, rows.ConvertAll(r => r.level_2));
	}

	[Fact]
	public void ScoreFilesOfAnotherTypeAreRefused()
	{
		WriteFile("only_my_score.dat", new List<int> { 1 });
		Assert.Throws<SerializationException>(() => Scores.getMyBestScoreOfAllLevel());
	}

	[Fact]
	public void EnergyDrainsByFrameTimeToZero()
	{
		Run("load Game");
		EnergyBar.minEnergy = 10;
		Run("wait 4");
		// From 10, about 6 is left after 4 seconds, so energy falls by one unit per second of
		// frame time. After 7 more seconds it stops at 0 rather than going negative.
		Assert.InRange(EnergyBar.minEnergy, 5.9f, 6.1f);
		Assert.InRange(Find("energyBar").GetComponent<UnityEngine.UI.Image>().fillAmount, 0.59f, 0.61f);
		Run("wait 7");
		Assert.Equal(0, EnergyBar.minEnergy);
	}

	[Fact]
	public void WaitForRealTimeRunsWhileTimeIsStopped()
	{
		Time.timeScale = 0;
		float start = Time.time;
		var routine = ElmevoUtilities.WaitForRealTime(1f);
		int frames = 0;
		while (routine.MoveNext()) { EngineHost.Frame(); frames++; }
		// Time.time stays put while timeScale is 0, yet the routine ends after 49 to 51 frames, so
		// one second of its real-time clock is about 50 host frames, roughly 20 ms each.
		Assert.InRange(frames, 49, 51);
		Assert.Equal(start, Time.time);
	}
}
