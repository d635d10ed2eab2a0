using UnityEngine;
using OneSignalPush.MiniJSON;

public class OneSignalController : MonoBehaviour
{
    public static OneSignalController Intance;

    static OneSignal.NotificationOpened jh;

    // Use this for initialization
    void Awake()
    {
        Intance = this;
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        OneSignal.UnityBuilder i = OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID");
        if (jh == null)
        {
            jh = new OneSignal.NotificationOpened(HandleNotificationOpened);
        }
        i.HandleNotificationOpened(jh).
            EndInit();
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
