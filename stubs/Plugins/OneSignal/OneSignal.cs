// Stand-in for the OneSignal Unity SDK 2.x (global namespace): keeps its handlers and tags on this machine and sends nothing.
using System.Collections.Generic;

public class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public delegate void NotificationReceived(OSNotification notification);

    public enum OSInFocusDisplayOption
    {
        None,
        InAppAlert,
        Notification
    }

    private static readonly Dictionary<string, string> tags = new Dictionary<string, string>();
    private static UnityBuilder builder;

    private OneSignal()
    {
    }

    public static OSInFocusDisplayOption inFocusDisplayType { get; set; } = OSInFocusDisplayOption.InAppAlert;

    /// <summary>True once EndInit has run.</summary>
    public static bool IsInitialized { get; private set; }

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
    {
        builder = new UnityBuilder(appID, googleProjectNumber);
        return builder;
    }

    /// <summary>Keeps the tag locally; nothing is sent.</summary>
    public static void SendTag(string tagName, string tagValue)
    {
        if (string.IsNullOrEmpty(tagName))
        {
            return;
        }
        tags[tagName] = tagValue;
    }

    /// <summary>Keeps the tags locally; nothing is sent.</summary>
    public static void SendTags(Dictionary<string, string> tagsToSend)
    {
        if (tagsToSend == null)
        {
            return;
        }
        foreach (KeyValuePair<string, string> tag in tagsToSend)
        {
            SendTag(tag.Key, tag.Value);
        }
    }

    public class UnityBuilder
    {
        internal UnityBuilder(string appID, string googleProjectNumber)
        {
            this.appID = appID;
            this.googleProjectNumber = googleProjectNumber;
        }

        public string appID;
        public string googleProjectNumber;
        public NotificationOpened notificationOpenedDelegate;
        public NotificationReceived notificationReceivedDelegate;

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            notificationOpenedDelegate = inNotificationOpenedDelegate;
            return this;
        }

        public UnityBuilder HandleNotificationReceived(NotificationReceived inNotificationReceivedDelegate)
        {
            notificationReceivedDelegate = inNotificationReceivedDelegate;
            return this;
        }

        public void EndInit()
        {
            builder = this;
            IsInitialized = true;
            UnityHost.Engine.Print("OneSignal initialised for app " + appID + " (push is not sent or received on this machine)");
        }
    }
}

public class OSNotificationPayload
{
    public string notificationID;
    public string title;
    public string body;
    public Dictionary<string, object> additionalData;
}

public class OSNotification
{
    public bool isAppInFocus;
    public bool shown;
    public OSNotificationPayload payload;
}

public class OSNotificationAction
{
    public enum ActionType
    {
        Opened,
        ActionTaken
    }

    public string actionID;
    public ActionType type;
}

public class OSNotificationOpenedResult
{
    public OSNotificationAction action;
    public OSNotification notification;
}
