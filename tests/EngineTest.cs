/*
 * Base for the xUnit tests. The constructor gives each test a fresh data folder and proxy, resets
 * the static state of FB, Advertisement, Application and EnergyBar, captures console output and
 * only then calls Commands.Start. Dispose quits the engine host and restores the console. Tests
 * run one at a time because all of this state is process-wide. The helpers turn script lines,
 * object names and scene names into calls on Commands and EngineHost.
 */
using System;
using System.IO;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the example anew (scene 0 loaded, online, signed out) in its own data folder.</summary>
public abstract class EngineTest : IDisposable
{
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;
	protected readonly string dataPath = Directory.CreateTempSubdirectory().FullName;

	protected EngineTest()
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
		// Sends every WWW request to a loopback port where these tests run no server, so nothing
		// reaches the real network unless a test sets another proxy, as ScoreSyncTests does.
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
		Environment.SetEnvironmentVariable("FB_ACCOUNT", null);
		FB.LogOut();
		Advertisement.isInitialized = false;
		Advertisement.nextResult = ShowResult.Finished;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		EnergyBar.minEnergy = 0;
		Console.SetOut(output);
		Commands.Start();
	}

	public virtual void Dispose()
	{
		EngineHost.Quit();
		Console.SetOut(console);
	}

	protected string Output { get { return output.ToString(); } }
	protected static void Run(params string[] lines) { foreach (string line in lines) Commands.Run(line); }
	protected static GameObject Find(string name) { return Commands.Find(name); }
	protected static string Text(string name) { return Find(name).GetComponent<Text>().text; }
	protected static void UseSampleAccount() { Environment.SetEnvironmentVariable("FB_ACCOUNT", Path.Combine(AppContext.BaseDirectory, "sample-account.json")); }
	protected static bool Loaded(string scene) { return EngineHost.loadedScenes.Exists(s => s.name == scene); }
}
