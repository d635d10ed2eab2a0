/*
 * Drives a change-name popup. Start localizes the input placeholder, and SetNoticeChangeName shows
 * either the free-change note or the gold note. On confirm, non-empty input goes to the callback
 * set by SetChangeNameCallback, after which the field is cleared and the popup hidden. Empty input
 * opens a notice popup instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PanelChangeNameScript : MonoBehaviour
{
    public GameObject popupChangeName;
    public InputField inputFieldChangeName;
    public Text textNoticeChangeName;
    public GameObject popupNotice;

    Action<string> changeNameCallback;

    // Use this for initialization
    void Start()
    {
        inputFieldChangeName.placeholder.GetComponent<Text>().text = LanguageHelper.GetText(LanguageHelper.ENTER_NAME, "Enter name...");
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetNoticeChangeName(bool isFree)
    {
        if (isFree)
        {
            // The free note goes through LanguageHelper with a TextDefined fallback, while the
            // gold note below uses the TextDefined string directly.
            textNoticeChangeName.text = LanguageHelper.GetText(LanguageHelper.ONE_FREE_TIME_EDIT_NAME, TextDefined.TEXT_LABEL_NOTE_CHANGE_NAME_FREE);
        }
        else
        {
            textNoticeChangeName.text = TextDefined.TEXT_LABEL_NOTE_CHANGE_NAME_GOLD;
        }
    }

    public void OnButtonSetChangeNameClicked()
    {
        if (inputFieldChangeName != null)
        {
            if (!string.IsNullOrEmpty(inputFieldChangeName.text))
            {
                // Without a callback, non-empty input is left as typed and the popup stays open.
                if (changeNameCallback != null)
                {
                    this.changeNameCallback(inputFieldChangeName.text);
                    inputFieldChangeName.text = string.Empty;
                    this.popupChangeName.SetActive(false);
                }
            }
            else
            {
                // The notice is parented under the change-name popup, so deactivating that popup
                // hides the notice too.
                GameObject popup = Instantiate(popupNotice);
                popup.GetComponent<PopupErrorScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
                popup.GetComponent<PopupErrorScript>().SetMessage(LanguageHelper.GetText(LanguageHelper.PLEASE_ENTER_NEW_NAME, TextDefined.TEXT_MSG_ENTER_NAME));
                popup.transform.SetAsLastSibling();
                popup.transform.SetParent(popupChangeName.transform, false);
            }
        }
    }

    public void SetChangeNameCallback(Action<string> callback)
    {
        changeNameCallback = callback;
    }
}
