/*
 * Tests of score syncing over HTTP. ScoreServerFixture starts ScoreServer.dll once for the class
 * on a free loopback port, seeded with the sample friends. Each test aims http_proxy at that
 * server, so the example's requests reach it whatever host they name. Serve instead answers on its
 * own port with a function of the request line and records each line, for replies the seeded
 * server would not give. Rows reads the visible leaderboard entries as "name score".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The score-server stand-in on a free loopback port, seeded with the sample friends' rows.</summary>
public class ScoreServerFixture : IDisposable
{
	readonly Process process;
	public readonly string url;

	public ScoreServerFixture()
	{
		url = "http://127.0.0.1:" + ScoreSyncTests.FreePort();
		process = Process.Start(new ProcessStartInfo("dotnet", "ScoreServer.dll --urls " + url + " --seed sample-seed.json --Logging:LogLevel:Default=Warning")
			{ WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true });
		// Polls up to 300 times at 100 ms, about 30 s, until a request succeeds; a refused
		// connection surfaces from .Result as an AggregateException.
		for (int i = 0; i < 300; i++)
		{
			try { Get("all_score_of/0"); return; }
			catch (AggregateException) { Thread.Sleep(100); }
		}
		throw new InvalidOperationException("the score server did not start");
	}

	public string Get(string call)
	{
		// UseProxy is false because HttpClient otherwise honours the http_proxy setting, which the
		// tests point at port 9 or at a Serve listener.
		using (var client = new HttpClient(new HttpClientHandler { UseProxy = false })) return client.GetStringAsync(url + "/aaa_gamescore/api_gamescore/" + call).Result;
	}

	public void Dispose() { process.Kill(); }
}

public class ScoreSyncTests : EngineTest, IClassFixture<ScoreServerFixture>
{
	readonly ScoreServerFixture server;

	public ScoreSyncTests(ScoreServerFixture server)
	{
		this.server = server;
		Environment.SetEnvironmentVariable("http_proxy", server.url);
		UseSampleAccount();
	}

	internal static int FreePort()
	{
		// Port 0 lets the system pick a free port, which is read and released for the caller.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	static IEnumerable<string> Rows()
	{
		return Find("PanelContainer").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
			.Select(t => t.Find("FriendName").GetComponent<Text>().text + " " + t.Find("FriendScore").GetComponent<Text>().text);
	}

	/// <summary>Answers each request on a loopback port with answer(request line), as the score server would.</summary>
	static List<string> Serve(Func<string, string> answer)
	{
		var requests = new List<string>();
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		new Thread(() =>
		{
			while (true)
				using (TcpClient client = listener.AcceptTcpClient())
				{
					var reader = new StreamReader(client.GetStream());
					string request = reader.ReadLine();
					// Skips the header lines up to the blank line that ends them.
					while (reader.ReadLine() != "") { }
					lock (requests) requests.Add(request);
					byte[] body = Encoding.UTF8.GetBytes(answer(request));
					// Connection: close with a Content-Length lets WWW read the whole body, and
					// the client is disposed after each reply, so each connection carries one
					// request.
					client.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nConnection: close\r\nContent-Length: " + body.Length + "\r\n\r\n").Concat(body).ToArray());
				}
		}) { IsBackground = true }.Start();
		return requests;
	}

	static string OwnRow(int level1, int level2)
	{
		// A game_score reply holding only row 111, with the given first two levels and zeros
		// elsewhere.
		return "{\"game_score\": [{\"user_fb_id\": \"111\", \"user_name\": \"Alice\", \"level_1\": " + level1 + ", \"level_2\": " + level2
			+ ", \"level_3\": 0, \"level_4\": 0, \"level_5\": 0, \"level_6\": 0, \"level_7\": 0, \"level_8\": 0, \"level_9\": 0}]}";
	}

	[Fact]
	public void SignInSyncsThenListsPagesAndOfflineShowsTheCache()
	{
		// The level-1 best of 20 set before sign-in is uploaded. Alice then ranks 2 between the
		// seeded Bob 40 and Carol 15, and the server's row for 111 carries her name.
		ScoreServerManager.instance.setMyBestScoreOfLevel(20, 1);
		Run("load FacebookTransition", "click btnFBLogin1", "wait 2");
		Assert.Equal("LEVEL-1", Text("textLevelName"));
		Assert.Equal(new[] { "Bob 40", "Alice 20", "Carol 15" }, Rows());
		Assert.Equal("2", Text("textPlayerRank"));
		Assert.Null(Find("textPromo"));
		Assert.Equal("picture of 222", Find("FriendImage").GetComponent<Image>().sprite.name);
		Assert.Contains("\"user_name\":\"Alice\"", server.Get("all_score_of/111"));
		// Previous then Next ends on level 2, where Alice's 0 ranks her 3.
		Run("click btnPrevious", "click btnNext");
		Assert.Equal("LEVEL-2", Text("textLevelName"));
		Assert.Equal(new[] { "Carol 30", "Bob 5", "Alice 0" }, Rows());
		Assert.Equal("3", Text("textPlayerRank"));

		// Offline, the leaderboard is rebuilt from the cached rows in the same level-1 order.
		Run("offline", "click btnPlay", "load FaceBookLedBoard");
		Assert.Equal(new[] { "Bob 40", "Alice 20", "Carol 15" }, Rows());
		Run("click btnLogout");
		Assert.True(Loaded("FacebookTransition"));
	}

	[Fact]
	public void ABeatenBestIsRaisedInTheCacheAndUploadedWhenTheGameSceneIsLeft()
	{
		Run("load FacebookTransition", "click btnFBLogin1", "wait 2");
		Run("load Game", "hit tag_diamond", "hit tag_coin", "load MainMenuHome");
		// Diamond 5 plus coin 1 give 6 on level 1, uploaded when Game is left and also raised in
		// the cached row for 111.
		Assert.Contains("\"level_1\":6", server.Get("all_score_of/111"));
		Assert.Equal(6, ScoreServerManager.instance.getLoadAllPlayerScore().Single(r => r.user_fb_id == "111").level_1);
	}

	[Fact]
	public void SyncAdoptsTheServersOwnRowOnlyWhenItsLevelOneIsAtLeastTheLocalOne()
	{
		DataPreferance.instance.setUserFbIdAndName("111/Alice");
		ScoreServerManager.instance.setMyBestScoreOfLevel(10, 1);
		int level1 = 12, calls = 0;
		// Only the download of row 111 gets OwnRow; every other request, such as the upload, gets
		// "saved".
		List<string> requests = Serve(request => request.Contains("all_score_of/111 ") ? OwnRow(level1, 7) : "saved");
		ScoreServerManager.instance.uploadDownloadScoreOnServer(() => calls++);
		Run("wait 0.1");
		Assert.Equal(1, calls);
		// The server's level 1 of 12 is at least the local 10, so its whole row (12 and 7)
		// replaces the local bests; the upload before it sent 10.
		Assert.Equal("12_7_0_0_0_0_0_0_0", ScoreServerManager.instance.getMyBestScoreOfAllLevel());
		Assert.Contains("save_new_user_score_for/111/Alice/10 ", requests[0]);
		Assert.NotEqual("", PlayerPrefs.GetString("savedTimeForScoreUpdate"));

		// Now the server's 11 is below the local 12, so nothing is adopted, the callback still
		// runs and the cache keeps one row.
		level1 = 11;
		ScoreServerManager.instance.uploadDownloadScoreOnServer(() => calls++);
		Run("wait 0.1");
		Assert.Equal(2, calls);
		Assert.Equal("12_7_0_0_0_0_0_0_0", ScoreServerManager.instance.getMyBestScoreOfAllLevel());
		Assert.Single(ScoreServerManager.instance.getLoadAllPlayerScore());
	}

	[Fact]
	public void AnUpdateReplyOpensTheUpdateDialogInsteadOfTheDownload()
	{
		// Every reply is "update". The upload after leaving Game has empty id and name parts,
		// since nobody is signed in, and a score of 1. It opens the update dialog and no download
		// follows.
		List<string> requests = Serve(request => "update");
		Run("load Game", "hit tag_coin", "load MainMenuHome", "wait 0.1");
		Assert.True(Loaded("ElmevoDialogScene"));
		Assert.Contains("save_new_user_score_for//1 ", requests.Single());
		Run("load MainMenuHome");
		requests.Clear();
		bool called = false;
		ScoreServerManager.instance.uploadDownloadScoreOnServer(() => called = true);
		Run("wait 0.1");
		Assert.True(Loaded("ElmevoDialogScene"));
		Assert.Contains("plays UpdateAppSlideIn", Output);
		// A direct sync also stops after its single upload request and never runs its callback.
		Assert.Single(requests);
		Assert.False(called);
	}
}
