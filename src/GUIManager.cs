/*
 * Provides a process-wide event hub for UI code. GUIEvent holds the event-type strings, and
 * GUIManager keeps an ordered list of listeners for each event type, which NotifyGUIEvent calls in
 * registration order. The single instance is created and initialized on first access to Instance.
 */
using System.Collections.Generic;

public class GUIEvent
{
    /// <summary>
    /// Listeners are matched on the string values, which for the connection retry and resume events
    /// differ from the field names.
    /// </summary>
    public static readonly string GUI_NOTIFY_NO_INTERNET_CONNECTION = "GUI_NOTIFY_NO_INTERNET_CONNECTION";
    public static readonly string GUI_NOTIFY_CONNECTION_RETRY = "CONNECTION_RETRY";
    public static readonly string GUI_NOTIFY_CONNECTION_RESUME = "CONNECTION_RESUME";
    public static readonly string GUI_BUDDY_MESSAGE = "GUI_BUDDY_MESSAGE";
    public static readonly string GUI_BUDDY_NEW_REQUEST = "GUI_BUDDY_NEW_REQUEST";

    public static readonly string GUI_USER_VARIABLE_UPDATE_NAME = "GUI_USER_VARIABLE_UPDATE_NAME"; // GUI lắng nghe event update user name
    public static readonly string GUI_USER_VARIABLE_UPDATE_VIP = "GUI_USER_VARIABLE_UPDATE_VIP"; // GUI lắng nghe event update user vip
    public static readonly string GUI_USER_VARIABLE_UPDATE_MONEY = "GUI_USER_VARIABLE_UPDATE_MONEY"; // GUI lắng nghe event update user money
    public static readonly string GUI_USER_VARIABLE_UPDATE_INBOX = "GUI_USER_VARIABLE_UPDATE_INBOX"; // GUI lắng nghe event update user inbox
    public static readonly string GUI_USER_VARIABLE_UPDATE_REWARDS = "GUI_USER_VARIABLE_UPDATE_REWARDS"; // GUI lắng nghe event update user rewards
    public static readonly string GUI_USER_VARIABLE_UPDATE_AVATAR = "GUI_USER_VARIABLE_UPDATE_AVATAR"; // GUI lắng nghe event update user avatar

    public static readonly string GUI_INGAME_NOTIFY = "GUI_INGAME_NOTIFY";
    public static readonly string GUI_LIFE_TIME_FREE_CHIP = "GUI_LIFE_TIME_FREE_CHIP";
    public static readonly string GUI_REWARD_ADS_REMAINING = "GUI_REWARD_ADS_REMAINING";

    public static readonly string GUI_REVEIVED_LIST_MAIL = "GUI_REVEIVED_LIST_MAIL";
}

// Delegate
public delegate void GUIListenerDelegate<T>(string eventType, T param);

public class GUIManager
{
    private static GUIManager m_sInstance;

    public static GUIManager Instance
    {
        get
        {
            // Creation is lazy, and Initialize must run before any listener method because they
            // all use listenersDelegate.
            if (m_sInstance == null)
            {
                m_sInstance = new GUIManager();
                m_sInstance.Initialize();
            }
            return m_sInstance;
        }
    }

    Dictionary<string, List<GUIListenerDelegate<object>>> listenersDelegate;

    void Initialize()
    {
        listenersDelegate = new Dictionary<string, List<GUIListenerDelegate<object>>>();
    }

    /// <summary>
    /// Duplicates are not checked, so a listener added twice is called twice per notification.
    /// </summary>
    public void AddGUIEventListener(string eventType, GUIListenerDelegate<object> listener)
    {
        if (this.listenersDelegate.ContainsKey(eventType))
        {
            this.listenersDelegate[eventType].Add(listener);
        }
        else
        {
            List<GUIListenerDelegate<object>> list = new List<GUIListenerDelegate<object>>();
            list.Add(listener);
            this.listenersDelegate.Add(eventType, list);
        }
    }

    public void RemoveGUIEventListener(string eventType, GUIListenerDelegate<object> listener)
    {
        // List.Remove takes out only the first matching entry, and an unknown type or listener is
        // ignored. Emptied lists stay in the dictionary.
        if (this.listenersDelegate.ContainsKey(eventType) && this.listenersDelegate[eventType].Contains(listener))
        {
            this.listenersDelegate[eventType].Remove(listener);
        }
    }

    public void RemoveAllGUIEventListener()
    {
        // Drops every listener for every event type at once.
        this.listenersDelegate.Clear();
    }

    public void NotifyGUIEvent(string eventType, object obj = null)
    {
        if (this.listenersDelegate.ContainsKey(eventType))
        {
            // The list is enumerated directly, so a listener must not add or remove listeners for
            // this same event type during the call, or List throws. Types with no listeners are
            // ignored, and obj defaults to null.
            foreach (GUIListenerDelegate<object> del in this.listenersDelegate[eventType])
            {
                del(eventType, obj);
            }
        }
    }
}
