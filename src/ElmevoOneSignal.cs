using UnityEngine;
using OneSignalPush.MiniJSON;


public class ElmevoOneSignal : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // Opening a notification only brings up the app; the handler does nothing more.
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")
          .HandleNotificationOpened(HandleNotificationOpened)
          .EndInit();
    }

    // Gets called when the player opens the notification.
    private static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
    }
}
