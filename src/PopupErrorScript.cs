/*
 * Single-button popup for errors and notices. The static Instance points at whichever popup ran
 * Awake most recently. The OK button runs the optional callback and then removes the popup panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupErrorScript : MonoBehaviour
{
    public static PopupErrorScript Instance;

    public Text textMessage;
    public Text textTitle;
    private Action popupCallback;
    public GameObject panelPopup;

    private void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        panelPopup.transform.SetAsLastSibling();
    }
    public void SetMessage(string msg)
    {
        // A null or empty message is ignored, so the prefab's own text stays.
        if (textMessage != null && !string.IsNullOrEmpty(msg))
        {
            this.textMessage.text = msg;
        }
    }

    public void SetMessageWithFormat(string key, string msg, params object[] args)
    {
        if (textMessage != null && !string.IsNullOrEmpty(msg) && !string.IsNullOrEmpty(key))
        {
            textMessage.gameObject.GetComponent<TextLanguageComponent>().SetTextWithFormat(key, msg, args);
        }
    }


    public void SetTitle(string title)
    {
        if (textMessage != null && !string.IsNullOrEmpty(title))
        {
            this.textTitle.text = title;
        }
    }

    public void SetOnCallback(Action callback)
    {
        this.popupCallback = callback;
    }

    public void OnButtonOKClicked()
    {
        if (popupCallback != null)
        {
            popupCallback();
        }
        // Detaching first drops the panel from its parent's children at once, because Destroy only
        // takes effect at the end of the frame.
        this.panelPopup.transform.parent = null;
        Destroy(this.panelPopup);
    }
}
