// Stand-in for the OneSignal Unity SDK 2.x (global namespace): keeps its handler on this machine and sends nothing.
public class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public enum OSInFocusDisplayOption
    {
        None,
        InAppAlert,
        Notification
    }

    private static UnityBuilder builder;

    private OneSignal()
    {
    }

    public static OSInFocusDisplayOption inFocusDisplayType { get; set; } = OSInFocusDisplayOption.InAppAlert;

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
    {
        return new UnityBuilder(appID);
    }

    public class UnityBuilder
    {
        private readonly string appID;
        private NotificationOpened notificationOpenedDelegate;

        internal UnityBuilder(string appID)
        {
            this.appID = appID;
        }

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            notificationOpenedDelegate = inNotificationOpenedDelegate;
            return this;
        }

        public void EndInit()
        {
            builder = this;
            UnityHost.Engine.Print("OneSignal initialised for app " + appID + " (push is not sent or received on this machine)");
        }
    }
}

/// <summary>What a tapped notification carries; nothing arrives on this machine.</summary>
public class OSNotificationOpenedResult
{
}
