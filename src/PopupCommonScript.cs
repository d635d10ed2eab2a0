/*
 * Two-button popup that reports POSITIVE or NEGATIVE through the callback set with
 * SetEventCallback. Clicks only notify the callback; nothing here hides or destroys the popup. The
 * setters write title, message and button labels, and SetMessageWithFormat hands localized
 * formatting to a TextLanguageComponent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupCommonScript : MonoBehaviour
{
    public Text textTitle;
    public Text textMessage;
    Action<EventType> popupCallback;
    public GameObject panelPopup;
    public Text textPositive;
    public Text textNegative;
    public enum EventType
    {
        NEGATIVE,
        POSITIVE
    }

    // Use this for initialization
    void Start()
    {
        // Moving it to the last sibling draws the popup above the other children of its parent.
        panelPopup.transform.SetAsLastSibling();
    }
    public void SetEventCallback(Action<EventType> callback)
    {
        popupCallback = callback;
    }

    public void OnButtonPositiveClicked()
    {
        if (popupCallback != null)
        {
            popupCallback(EventType.POSITIVE);
        }
    }

    public void OnButtonNegativeClicked()
    {
        if (popupCallback != null)
        {
            popupCallback(EventType.NEGATIVE);
        }
    }

    public void SetMessage(string msg)
    {
        textMessage.text = msg;
    }

    /// <summary>
    /// The message object must carry a TextLanguageComponent. An empty key or msg leaves the
    /// current text as it is.
    /// </summary>
    public void SetMessageWithFormat(string key, string msg, params object[] args)
    {
        if (textMessage != null && !string.IsNullOrEmpty(msg) && !string.IsNullOrEmpty(key))
        {
            textMessage.gameObject.GetComponent<TextLanguageComponent>().SetTextWithFormat(key, msg, args);
        }
    }

    public void SetTitle(string title)
    {
        textTitle.text = title;
    }

    public void SetPositiveLabel(string label)
    {
        textPositive.text = label;
    }

    public void SetNegativeLabel(string label)
    {
        textNegative.text = label;
    }
}
