// Stand-in for the OneSignal push service: registration is printed; no notification ever arrives.
using System;

public class OSNotificationOpenedResult { }

public static class OneSignal
{
	public delegate void NotificationOpened(OSNotificationOpenedResult result);

	public class Builder
	{
		internal string appId;
		internal NotificationOpened opened;
		public Builder HandleNotificationOpened(NotificationOpened handler) { opened = handler; return this; }
		public void EndInit() { Console.WriteLine("[push] registered " + appId + (opened != null ? " with an opened-handler" : "")); }
	}

	public static Builder StartInit(string appId) { return new Builder { appId = appId }; }
}

namespace OneSignalPush.MiniJSON
{
	// The namespace that the push script imports; nothing in it is called.
	public static class Json { }
}
