/*
 * Profile panel built on PanelTransition that lists avatars, tracks the picked index, scrolls the
 * list with held arrow buttons and handles name changes. SetAvatarList creates items whose select
 * callback stores the index and forwards it; OnShow highlights the avatar stored in the server
 * user variable; the set button sends the stored index. Arrow presses raise flags that Update
 * turns into per-frame scrolling until the mouse button is released.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ProfileScript : PanelTransition {

    public GameObject panelProfile;
    public Text textPlayerName;
    public Text textUserId;
    public Image imageVipIcon;
    public GameObject avatarItemPrefab;
    public Transform panelContentListAvatar;
    public Image imageAvatar;

    private Action<int> onSelectCallback;
    private Action<int> onSetCallback;
    /// <summary>
    /// Stays -1 until an item is picked, and OnButtonSetClicked passes it as is.
    /// </summary>
    private int currentIndex = -1;

    public GameObject buttonArrowLeft;
    public GameObject buttonArrowRight;
    private bool isArrowLeftDown;
    private bool isArrowRightDown;

    public InputField inputFieldChangeName;
    public Text textNoticeChangeName;
    private Action<string> changeNameCallback;

    protected override Vector3 GetOriginalPos() {
        // Returned to PanelTransition as the panel's original position, 1000 units up on y.
        return new Vector3(0, 1000, 0);
    }

    protected override GameObject GetPanel() {
        return panelProfile;
    }

    protected override void OnStart() {
    }

    private void Update()
    {
        // Left wins when both flags are set.
        if (isArrowLeftDown)
        {
            ScrollLeft();
        }
        else if (isArrowRightDown)
        {
            ScrollRight();
        }
    }

    public void SetAvatarList(List<Sprite> avatars, int currentAvatarType)
    {
        if (avatars != null)
        {
            for (int i = 0; i < avatars.Count; i++)
            {
                // Null sprites are skipped but Index keeps i, so indices match the sprite list
                // even with gaps.
                if (avatars[i] != null)
                {
                    GameObject avatarItem = Instantiate(avatarItemPrefab);
                    AvatarItemController avatarItemScript = avatarItem.GetComponent<AvatarItemController>();
                    avatarItemScript.img_avatar.sprite = avatars[i];
                    avatarItemScript.Index = i;
                    // The callback only stores and forwards the index; it does not change any
                    // highlight.
                    avatarItemScript.SetOnSelectCallback(delegate (int idx){
                        currentIndex = idx;
                        if (onSelectCallback != null)
                        {
                            onSelectCallback(idx);
                        }
                    });
                    avatarItem.transform.SetParent(panelContentListAvatar, false);
                }
            }
        }
    }

    protected override void OnShow()
    {
        // With no sfs connection neither the highlight nor the name-change notice is refreshed.
        if (ServerConnection.Instance.sfs != null)
        {
            foreach (Transform item in panelContentListAvatar.transform)
            {
                // set avatar da chon
                if (item.GetComponent<AvatarItemController>().Index == ServerConnection.Instance.sfs.MySelf.GetVariable("avatarType").GetIntValue())
                {
                    item.GetComponent<AvatarItemController>().onSetSelectItem(true);
                    // Stops at the first match and turns no other item off.
                    break;
                }
            }
            SetNoticeChangeName(ServerConnection.Instance.IsFreeChangeName());
        }
    }

    public void OnButtonSetClicked()
    {
        if (onSetCallback != null)
        {
            onSetCallback(currentIndex);
        }
    }

    public void SetOnSelectedCallback(Action<int> callback)
    {
        onSelectCallback = callback;
    }

    public void SetOnSetAvatarCallback(Action<int> callback)
    {
        onSetCallback = callback;
    }

    public void ToogleShowHideButtonArrow()
    {
        // With 10 or fewer avatars the arrows keep whatever state they had.
        if (IsShowButtonArrow())
        {
            // tinh toan khi scroll bar o right
            if (panelContentListAvatar.parent.GetComponent<ScrollRect>().horizontalNormalizedPosition < 0.99)
            {
                buttonArrowRight.SetActive(true);
            }
            else
            {
                buttonArrowRight.SetActive(false);
            }
            // scroll bar o left
            if (panelContentListAvatar.parent.GetComponent<ScrollRect>().horizontalNormalizedPosition > 0.01)
            {
                buttonArrowLeft.SetActive(true);
            }
            else
            {
                buttonArrowLeft.SetActive(false);
            }

        }
    }

    private bool IsShowButtonArrow()
    {
        return (panelContentListAvatar.childCount > 10);
    }

    public void OnPointerDownArrowLeft()
    {
        isArrowLeftDown = true;
    }

	public void OnPointerDownArrowRight()
    {
        isArrowRightDown = true;
    }

    public void OnPointerUpArrow()
    {
    }

    public void ScrollLeft()
    {
        // GetMouseButtonUp is true only in the frame of release, so that frame clears the flag and
        // skips the step.
        if (Input.GetMouseButtonUp(0))
        {
            isArrowLeftDown = false;
            return;
        }
        // A step of 0.01 per frame needs about 100 frames to cross the whole list, so scroll speed
        // depends on frame rate.
        panelContentListAvatar.parent.GetComponent<ScrollRect>().horizontalNormalizedPosition -= 0.01f;
    }

    public void ScrollRight()
    {
        if (Input.GetMouseButtonUp(0))
        {
            isArrowRightDown = false;
            return;
        }
        panelContentListAvatar.parent.GetComponent<ScrollRect>().horizontalNormalizedPosition += 0.01f;
    }

    public void SetOnChangeNameCallback(Action<string> callback)
    {
        changeNameCallback = callback;
    }

    public void OnButtonSetChangeNameClicked()
    {
        if (inputFieldChangeName != null && !String.IsNullOrEmpty(inputFieldChangeName.text))
        {
            if (changeNameCallback != null)
            {
                // The text is cleared only when a callback is set and has run.
                changeNameCallback(inputFieldChangeName.text);
                inputFieldChangeName.text = String.Empty;
            }
        }
        // The notice is refreshed even when nothing was sent.
        SetNoticeChangeName(ServerConnection.Instance.IsFreeChangeName());
    }

    public void SetNoticeChangeName(bool isFree)
    {
        if (isFree)
        {
            // The free label comes from LanguageHelper, with TEXT_LABEL_NOTE_CHANGE_NAME_FREE also
            // passed; the gold label is fixed text.
            textNoticeChangeName.text = LanguageHelper.GetText(LanguageHelper.ONE_FREE_TIME_EDIT_NAME, TextDefined.TEXT_LABEL_NOTE_CHANGE_NAME_FREE);
        }
        else
        {
            textNoticeChangeName.text = TextDefined.TEXT_LABEL_NOTE_CHANGE_NAME_GOLD;
        }
    }
}
