/*
 * Sets up OneSignal push notifications from a singleton that persists across scenes, and logs when
 * a user opens a notification.
 */
using UnityEngine;
using OneSignalPush.MiniJSON;

public class OneSignalController : MonoBehaviour
{
    public static OneSignalController Instance;

    static OneSignal.NotificationOpened notificationOpened;

    // Use this for initialization
    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        OneSignal.UnityBuilder builder = OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID");
        // The open handler is kept in a static field, so later instances reuse the same delegate
        // rather than creating another.
        if (notificationOpened == null)
        {
            notificationOpened = new OneSignal.NotificationOpened(HandleNotificationOpened);
        }
        builder.HandleNotificationOpened(notificationOpened).
            EndInit();
        // Notifications that arrive while the app is in the foreground are still shown as system
        // notifications.
        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
    }

    // Update is called once per frame
    void Update()
    {

    }

    static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
        Debug.Log("Tab notication one signal");
    }

    public void sendTagOneSignal(UserProfileEntity userProfile)
    {

    }


}
