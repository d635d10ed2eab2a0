/*
 * Profile panel that rides on a BasePanelTransition. Each time the transition reports it is shown,
 * the panel highlights the avatar matching the server-side user variable and updates the
 * name-change controls. SetAvatarList builds one item per sprite, and each tap stores its index in
 * currentIndex and forwards it to onSelectCallback. OnButtonSetClicked sends currentIndex to the
 * change-avatar callback when it differs from the server's avatar type. The change-name flow
 * mirrors PanelChangeNameScript, except that the notice popup is parented under the transition
 * panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelProfileScript : MonoBehaviour
{
    public BasePanelTransition basePanelTransition;
    public Text textPanelTitle;
    public GameObject panelName;
    public GameObject imageEdit;
    public GameObject panelAvatar;
    public Image imageVipIcon;
    public Button buttonSetAvatar;

    public GameObject avatarItemPrefab;
    public Transform transformAvatar;

    Action<int> onSelectCallback;
    Action<int> onSetAvatarCallback;

    public GameObject popupChangeName;
    public InputField inputFieldChangeName;
    public Text textNoticeChangeName;
    Action<string> changeNameCallback;
    public GameObject popupNotice;

    /// <summary>
    /// The value -1 means no item has been tapped here yet. The highlight made in OnShow does not
    /// update it.
    /// </summary>
    int currentIndex = -1;
    // Use this for initialization
    void Start()
    {
        textPanelTitle.text = TextDefined.TITLE_PROFILE;
        // This replaces any callback already on the transition, because SetPanelShowingCallback
        // assigns rather than adds.
        basePanelTransition.SetPanelShowingCallback((isShowing) =>
        {
            OnPanelShowing(isShowing);
        });

        inputFieldChangeName.placeholder.GetComponent<Text>().text = LanguageHelper.GetText(LanguageHelper.ENTER_NAME, "Enter name...");
    }

    /// <summary>
    /// Only the shown state triggers work. Hiding does nothing here.
    /// </summary>
    void OnPanelShowing(bool isShowing)
    {
        if (isShowing)
        {
            OnShow();
        }
    }

    /// <summary>
    /// An item's Index is its position in the input list, with null entries counted, so [a, null,
    /// c] gives items 0 and 2. Items are appended and existing children are kept, so every call
    /// adds more.
    /// </summary>
    public void SetAvatarList(List<Sprite> avatars, int currentAvatarType)
    {
        if (avatars != null)
        {
            for (int i = 0; i < avatars.Count; i++)
            {
                if (avatars[i] != null)
                {
                    GameObject avatarItem = Instantiate(avatarItemPrefab) as GameObject;

                    AvatarItemController avatarItemScript = avatarItem.GetComponent<AvatarItemController>();
                    avatarItemScript.img_avatar.sprite = avatars[i];
                    avatarItemScript.Index = i;
                    avatarItemScript.SetOnSelectCallback((idx) =>
                    {
                        currentIndex = idx;
                        if (onSelectCallback != null)
                        {
                            onSelectCallback(idx);
                        }
                    });

                    avatarItem.transform.SetParent(transformAvatar, false);
                }
            }
        }
    }

    public void SetOnSelectedCallback(Action<int> callback)
    {
        this.onSelectCallback = callback;
    }

    /// <summary>
    /// Every child of transformAvatar needs an AvatarItemController. Only the first child whose
    /// Index equals the server avatar type is marked, and the search is skipped while sfs is null.
    /// SetNoticeChangeName then sets the name button and edit icon to the free state, turning them
    /// off when no free change remains.
    /// </summary>
    protected void OnShow()
    {
        if (ServerConnection.Instance.sfs != null)
        {
            foreach (Transform transAvatar in this.transformAvatar.transform)
            {
                if (transAvatar.GetComponent<AvatarItemController>().Index == ServerConnection.Instance.sfs.MySelf.GetVariable(UserDef.USER_AVATAR_TYPE_VARIABLE).GetIntValue())
                {
                    transAvatar.GetComponent<AvatarItemController>().onSetSelectItem(true);
                    break;
                }
            }
        }
        if (ServerConnection.Instance.IsFreeChangeName())
        {
            this.panelName.GetComponent<Button>().interactable = true;
            imageEdit.SetActive(true);
        }
        SetNoticeChangeName(ServerConnection.Instance.IsFreeChangeName());
    }

    public void SetAvatar(string avatar, int avatarType)
    {
        this.panelAvatar.GetComponent<AvatarScript>().LoadAvatar(avatar, avatarType);
    }

    public void SetName( string name )
    {
    }

    public void SetID( int id )
    {
    }
			
    public void OnButtonSetChangeNameClicked()
    {
        if (inputFieldChangeName != null)
        {
            if (!string.IsNullOrEmpty(inputFieldChangeName.text))
            {
                if (changeNameCallback != null)
                {
                    this.changeNameCallback(inputFieldChangeName.text);
                    inputFieldChangeName.text = string.Empty;
                    this.popupChangeName.SetActive(false);
                }
            }
            else
            {
                GameObject popup = Instantiate(popupNotice);
                popup.GetComponent<PopupErrorScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
                popup.GetComponent<PopupErrorScript>().SetMessage(LanguageHelper.GetText(LanguageHelper.PLEASE_ENTER_NEW_NAME, TextDefined.TEXT_MSG_ENTER_NAME));
                popup.transform.SetAsLastSibling();
                popup.transform.SetParent(basePanelTransition.panelBaseTransition.transform, false);
            }
        }
    }

    public void SetNoticeChangeName(bool isFree)
    {
        this.panelName.GetComponent<Button>().interactable = isFree;
        imageEdit.SetActive(isFree);
        if (isFree)
        {
            textNoticeChangeName.text = LanguageHelper.GetText(LanguageHelper.ONE_FREE_TIME_EDIT_NAME, TextDefined.TEXT_LABEL_NOTE_CHANGE_NAME_FREE);
        }
        else
        {
            textNoticeChangeName.text = TextDefined.TEXT_LABEL_NOTE_CHANGE_NAME_GOLD;
        }
    }

    /// <summary>
    /// onSetAvatarCallback must be set through SetOnChangeAvatar before this runs, since it is
    /// invoked without a null check.
    /// </summary>
    public void OnButtonSetClicked()
    {
        if (ServerConnection.Instance.GetAvatarType() != currentIndex)
        {
            onSetAvatarCallback(currentIndex);
        }
    }

    public void SetOnChangeAvatar(Action<int> callback)
    {
        this.onSetAvatarCallback = callback;
    }

    public void SetOnChangeName(Action<string> callback)
    {
        this.changeNameCallback = callback;
    }
}
