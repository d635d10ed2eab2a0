/*
 * Settings panel that shows the user id, toggles sound and starts logout or account linking. The
 * sound state is kept in the PlayerPrefs key "SELRILIA.Music", which SoundManager also reads at
 * start. Toggling flips the stored value and the icon, then tells SoundManager to flip its own
 * flag.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Facebook.Unity;

using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Util;
using Sfs2X.Entities;
using Sfs2X.Requests.Game;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Invitation;
using Sfs2X.Logging;

public class SettingController : MonoBehaviour
{
    public Animator animatorControll;
    public Image img_setting_sound;
    public Sprite spriteSoundOn, spriteSoundOff;
    public GameObject panelLinkAccount;
    public Text txUserId;

    // Use this for initialization
    void Start()
    {
        txUserId.text = LobbyManager.Instance.UserProfile.userId + string.Empty;
        // The icon is chosen from the stored preference.
        if (PlayerPrefs.GetInt("SELRILIA.Music") == ConstantData.SWITCH_ON)
        {
            img_setting_sound.sprite = spriteSoundOn;
        }
        else
        {
            img_setting_sound.sprite = spriteSoundOff;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onShowSetting()
    {
        gameObject.SetActive(true);
        animatorControll.SetBool("isshow", true);
    }

    public void onClickCloseSetting()
    {
        gameObject.SetActive(false);
        animatorControll.SetBool("isshow", false);
    }

    public void onClickSoundSetting()
    {
        if (PlayerPrefs.GetInt("SELRILIA.Music") == ConstantData.SWITCH_ON)
        {
            img_setting_sound.sprite = spriteSoundOff;
            PlayerPrefs.SetInt("SELRILIA.Music", ConstantData.SWITCH_OFF);
        }
        else
        {
            img_setting_sound.sprite = spriteSoundOn;
            PlayerPrefs.SetInt("SELRILIA.Music", ConstantData.SWITCH_ON);
        }
        // SoundManager flips its own flag rather than reading the preference again, so the two
        // stay in step only if they started in step.
        SoundManager.Instance.onChangeOnOffSoundNew();
    }

    public void OnButtonLogoutClicked()
    {
        // Without a SmartFox connection object, the click does nothing and the panel stays open.
        if (ServerConnection.Instance.sfs != null)
        {
            onClickCloseSetting();
            ListGameManager.Instance.ShowLoading(true);
            // The LOGOUT listener is registered before the request is sent, so the server's reply
            // is not missed.
            ServerConnection.Instance.sfs.AddEventListener(SFSEvent.LOGOUT, ServerConnection.Instance.OnLogout);
            ServerConnection.Instance.sfs.Send(new LogoutRequest());
        }
    }

    public void onClickLinkAccountEmail()
    {
        // The settings panel is hidden before the link-account panel is shown.
        this.gameObject.SetActive(false);
        panelLinkAccount.GetComponent<LinkAccountController>().onShowRegisterAccount();
    }
}
