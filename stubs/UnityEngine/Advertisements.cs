// Stand-in for the Unity Ads service: no ads are fetched; Show prints that an ad was shown and reports
// Finished, unless a test's own call set another result in nextResult.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool isInitialized;
		public static ShowResult nextResult = ShowResult.Finished;

		public static void Initialize(string gameId, bool testMode) { isInitialized = true; Console.WriteLine("[ads] initialized " + gameId); }
		public static bool IsReady(string placementId = null) { return isInitialized; }
		public static void Show(string placementId = null, ShowOptions showOptions = null)
		{
			Console.WriteLine("[ads] shown " + (placementId ?? "ad"));
			showOptions?.resultCallback?.Invoke(nextResult);
		}
	}
}
