/*
 * Shows the lobby player's name, avatar, VIP level and chip count, and keeps the chip count in
 * step with later changes. onSetUserInfo fills every field from LobbyManager's profile and seeds
 * moneyCurrent. Later chip changes arrive either as GUIManager events or through onUpdateUserInfo,
 * and both paths go through updateMoneyWithAnimation. That method runs one coroutine that counts
 * the label up or down. The event subscriptions are added in OnEnable and removed in OnDisable, so
 * only an enabled component reacts. An avatar is either downloaded from a URL or picked by index
 * from ConstantListGame's sprite list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
public class LobbyUserInfoManager : MonoBehaviour
{
    public Image imgAvatar;
    public Text txUserName, txVip, txChip;
    /// <summary>
    /// The last target chip value, and the starting point of the next animation; it must be seeded
    /// by onSetUserInfo, or the first update counts up from 0.
    /// </summary>
    private double moneyCurrent;
    private Coroutine moneyAnimation;

    void OnEnable()
    {
        GUIManager.Instance.AddGUIEventListener(GUIEvent.GUI_USER_VARIABLE_UPDATE_MONEY, OnUpdateMoney);
        GUIManager.Instance.AddGUIEventListener(GUIEvent.GUI_USER_VARIABLE_UPDATE_AVATAR, OnUpdateAvatar);
    }

    void OnDisable()
    {
        GUIManager.Instance.RemoveGUIEventListener(GUIEvent.GUI_USER_VARIABLE_UPDATE_MONEY, OnUpdateMoney);
        GUIManager.Instance.RemoveGUIEventListener(GUIEvent.GUI_USER_VARIABLE_UPDATE_AVATAR, OnUpdateAvatar);
    }

    public void disableGUI()
    {
    }

    void Update()
    {
    }

    public void onSetUserInfo()
    {
        txUserName.text = TextUtils.FormatName(LobbyManager.Instance.UserProfile.fullName, 15);
        OnLoadAvatar(LobbyManager.Instance.UserProfile.avatar, LobbyManager.Instance.UserProfile.avatarType);
        txVip.text = "VIP " + ServerConnection.Instance.GetUserVip();
        txChip.text = string.Format("{0:n0}", LobbyManager.Instance.UserProfile.money);
        // Seeds the animation baseline so the next update animates from the value just shown
        // rather than from 0.
        moneyCurrent = LobbyManager.Instance.UserProfile.money;
    }

    public void onUpdateUserInfo()
    {
        updateMoneyWithAnimation((long)LobbyManager.Instance.UserProfile.money);
    }

    private void OnUpdateMoney(string guiEventType, object value)
    {
        // The event value must be a boxed double; unboxing any other boxed type throws
        // InvalidCastException.
        double money = (double)value;
        updateMoneyWithAnimation((long)money);
    }

    public void OnUpdateUserName()
    {
        txUserName.text = TextUtils.FormatName(LobbyManager.Instance.UserProfile.fullName, 15);
    }

    private void OnUpdateAvatar(string guiEventType, object value)
    {
        // The event value must be a boxed int holding the avatar index, or -1 for a URL avatar.
        int avatarType = (int)value;
        OnLoadAvatar(LobbyManager.Instance.UserProfile.avatar, avatarType);
    }

    public void updateMoneyWithAnimation(long newMoney)
    {
        // moneyCurrent takes the new target at once, so a later call starts from this target
        // rather than from the number an interrupted animation had reached on screen.
        long oldMoney = (long)moneyCurrent;
        moneyCurrent = newMoney;
        // An unchanged value starts nothing and leaves any running animation alone; a changed
        // value stops the old coroutine so two never write the label at once.
        if (newMoney != oldMoney && moneyAnimation != null)
        {
            StopCoroutine(moneyAnimation);
        }
        if (newMoney > oldMoney)
        {
            moneyAnimation = StartCoroutine(updateMoneyAnimationUp(txChip, newMoney, oldMoney));
        }
        else if (newMoney < oldMoney)
        {
            moneyAnimation = StartCoroutine(updateMoneyAnimationDown(txChip, newMoney, oldMoney));
        }
    }

    private IEnumerator updateMoneyAnimationUp(Text textUserMoney, long newMoney, long oldMoney)
    {
        long deltaMoney = newMoney - oldMoney;
        int scaleMoney = (int)(deltaMoney / 10);
        if (scaleMoney <= 0)
        {
            scaleMoney = 1;
        }
        while (oldMoney <= newMoney)
        {
            oldMoney += scaleMoney;
            string strMoneyTemp = string.Format("{0:n0}", oldMoney);
            textUserMoney.text = strMoneyTemp;
            // One step per frame, so a change takes about eleven frames whatever its size, and a
            // change below 10 moves by 1 per frame.
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
        string strMoney = string.Format("{0:n0}", newMoney);
        textUserMoney.text = strMoney;
    }

    private IEnumerator updateMoneyAnimationDown(Text textUserMoney, long newMoney, long oldMoney)
    {
        long deltaMoney = oldMoney - newMoney;
        // Mirrors the upward case: 1500 to 1000 steps by 50 and ends one step below before the
        // exact value is written.
        int scaleMoney = (int)(deltaMoney / 10);
        if (scaleMoney <= 0)
        {
            scaleMoney = 1;
        }
        while (oldMoney >= newMoney)
        {
            oldMoney -= scaleMoney;
            string strMoneyTemp = string.Format("{0:n0}", oldMoney);
            textUserMoney.text = strMoneyTemp;
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
        string strMoney = string.Format("{0:n0}", newMoney);
        textUserMoney.text = strMoney;
    }

    private void OnLoadAvatar(string url, int avatarType)
    {
        // -1 marks a URL avatar, and an empty URL falls back to the first built-in sprite.
        if (avatarType == -1)
        {
            if (!string.IsNullOrEmpty(url))
            {
                // This download coroutine is not stored, so updateMoneyWithAnimation's
                // StopCoroutine never touches it.
                StartCoroutine(DownloadAvatar(url, imgAvatar));
            }
            else
            {
                imgAvatar.sprite = ConstantListGame.Instance.listAvatarSprite[0];
            }
        }
        else
        {
            int avatarTypeTemp = avatarType;
            // Any index outside the sprite list, including negatives other than -1, falls back to
            // sprite 0.
            if (avatarTypeTemp < 0 || avatarTypeTemp > ConstantListGame.Instance.listAvatarSprite.Count - 1)
            {
                avatarTypeTemp = 0;
            }
            imgAvatar.sprite = ConstantListGame.Instance.listAvatarSprite[avatarTypeTemp];
        }
    }

    IEnumerator DownloadAvatar(string url, Image image)
    {
        WWW www = new WWW(url);
        yield return www;
        // Sprite.Create is given the whole texture, with the pivot at its bottom-left corner.
        image.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
    }
}
