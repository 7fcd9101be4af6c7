using UnityEngine;
using System.Collections;

public class ElmevoUtilities
{
	/// <summary>
	/// Waits in real time, so it runs on while Time.timeScale is 0.
	/// </summary>
	public static IEnumerator WaitForRealTime(float delay)
	{
		float pauseEndTime = Time.realtimeSinceStartup + delay;
		while (Time.realtimeSinceStartup < pauseEndTime)
		{
			yield return null;
		}
	}
}
