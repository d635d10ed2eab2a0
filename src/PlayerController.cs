/*
 * Drives one table seat from a SmartFoxServer user. It reads the user's variables to fill in the
 * name, money, VIP level and avatar, which is either a built-in sprite or a downloaded image. It
 * also counts money up or down over frames, drains a turn-timer slider, shows a chat bubble that
 * hides itself, dims the seat, spins the avatar through the Animator and opens a user-info popup.
 * PlayerSmartFox must be set before any method that reads variables. Start caches the slider and
 * Animator used later. moneyCurrent records the last amount set and is the starting point for the
 * next money animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// The server user this seat displays; assigned from outside through PlayerSmartFox.
    /// </summary>
    private User playerSmartFox;
    private int indexSeat;
    public Sfs2X.Entities.User PlayerSmartFox
    {
        get { return playerSmartFox; }
        set { playerSmartFox = value; }
    }

    public int IndexSeat
    {
        get { return indexSeat; }
        set { indexSeat = value; }
    }
    /// <summary>
    /// Handles to running coroutines, kept so a new countdown, money count or chat timer can stop the old one.
    /// </summary>
    IEnumerator coroutineCountDown;
    IEnumerator coroutineMoney;
    IEnumerator coroutineTimeHideChat;
    /// <summary>
    /// Alpha applied by onDimPlayer; onUnDimPlayer restores 1.
    /// </summary>
    public float dimValue = 0.3f;

    const string NODE_IMG_PLAYER_AVATAR = "img_player_avatar";
    const string NODE_PANEL_AVATAR = "panel_avatar";
    const string NODE_PLAYER_NAME = "tx_player_name";
    const string NODE_PANEL_PLAYER_INFO = "panel_player_info";
    const string NODE_PANEL_PLAYER_MONEY = "panel_player_money";
    const string NODE_PLAYER_MONEY = "tx_player_money";
    const string NODE_STROKE_BG = "slider_stroke";
    const string NODE_PLAYER_VIP = "tx_vip";
    const string NODE_IMG_VIP = "img_vip";
    const string NODE_IMG_CHAT_MSG = "img_chat_bg";
    const string NODE_BT_CHAT = "bt_player_chat";
    /// <summary>
    /// Makes viewInfo a one-time fill; after it succeeds, later calls do nothing.
    /// </summary>
    private bool isLoadedInfo = false;
    /// <summary>
    /// When set and the user has a player-info variable, every money update takes the in-game money
    /// from that object and ignores the amount passed in.
    /// </summary>
    public bool isMoneyInDeck = false;
    /// <summary>
    /// Built-in avatars, indexed by the user's avatar type.
    /// </summary>
    public List<Sprite> listFaceAvatar;
    private GameObject sliderStroke;
    private long moneyCurrent = 0;
    public UnityEngine.UI.Image img_avatar;
    public UnityEngine.UI.Image img_bg_stroke;
    public UnityEngine.UI.Image img_stroke;
    public UnityEngine.UI.Text tx_playerName;
    public UnityEngine.UI.Image img_vip;
    public UnityEngine.UI.Text tx_money;
    public UnityEngine.GameObject img_chat_msg;
    public UnityEngine.UI.Text tx_vip;
    public Canvas canvasChat;
    Animator animator;
    // Use this for initialization
    void Start()
    {
        // Start must run before loadCountDown and stopCountDown, which read this slider, and
        // before RotateAvatar, which uses the Animator.
        sliderStroke = transform.GetChild(0).Find(NODE_STROKE_BG).gameObject;
        animator = GetComponent<Animator>();

    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// The casts require each variable to exist and hold exactly string, double, string, int or int
    /// respectively.
    /// </summary>
    public void viewInfo()
    {
        if (!isLoadedInfo)
        {
            string strPlayerName = (string)playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_FULLNAME).Value;
            double money = (double)playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_MONEY).Value;
            string faceURL = (string)playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_AVATAR).Value;
            int faceType = (int)playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_AVATARTYPE).Value;
            int vip = (int)playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_VIP).Value;

            if (isMoneyInDeck && playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO) != null)
            {
                ISFSObject playerInfoVar = (Sfs2X.Entities.Data.SFSObject)playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO).Value;
                money = playerInfoVar.GetLong(ConstantData.USER_VARIABLE_PLAYER_INFO_MONEY_INGAME);
            }
            Text textUserName = transform.GetChild(0).Find(NODE_PANEL_PLAYER_INFO).Find(NODE_PLAYER_NAME).GetComponent<Text>();
            Text textUserMoney = transform.GetChild(0).Find(NODE_PANEL_PLAYER_MONEY).Find(NODE_PLAYER_MONEY).GetComponent<Text>();
            Text textUserVip = transform.GetChild(0).Find(NODE_PANEL_PLAYER_INFO).Find(NODE_IMG_VIP).Find(NODE_PLAYER_VIP).GetComponent<Text>();

            textUserName.text = strPlayerName;

            // The double is truncated to a whole number to seed the money animations.
            moneyCurrent = (long)money;
            // "n0" adds group separators and no decimals. For example, 1234567 shows as "$
            // 1,234,567", with separators following the current culture.
            string strMoney = string.Format("{0:n0}", money);
            textUserMoney.text = "$ " + strMoney;
            textUserVip.text = "V" + vip;
            // A negative type means a custom image. With a URL, the image downloads asynchronously
            // and the list branch below is skipped. With an empty URL, the type falls back to
            // sprite 0. A type at or past the list's end leaves the avatar unchanged.
            if (faceType < 0)
            {
                if (faceURL != string.Empty)
                {
                    StartCoroutine(loadAvatar(faceURL));
                }
                else
                {
                    faceType = 0;
                }
            }
            if (faceType >= 0 && faceType < listFaceAvatar.Count)
            {
                Image imgUserAvatar = transform.GetChild(0).GetChild(0).Find(NODE_PANEL_AVATAR).Find(NODE_IMG_PLAYER_AVATAR).GetComponent<Image>();
                imgUserAvatar.sprite = listFaceAvatar[faceType];
            }


            isLoadedInfo = true;
            // Only the local player's seat keeps its chat button.
            if (!playerSmartFox.IsItMe)
            {
                GameObject buttonChat = transform.GetChild(0).Find(NODE_BT_CHAT).gameObject;
                Destroy(buttonChat);
            }
        }

    }
    /// <summary>
    /// Waits for the download, then wraps the whole texture in a sprite with its pivot at the
    /// bottom-left corner.
    /// </summary>
    IEnumerator loadAvatar(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        Image imgUserAvatar = transform.GetChild(0).GetChild(0).Find(NODE_PANEL_AVATAR).Find(NODE_IMG_PLAYER_AVATAR).GetComponent<Image>();
        imgUserAvatar.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
    }
    /// <summary>
    /// Equal amounts start no animation. moneyCurrent is set to the target at once, so a call made
    /// mid-animation starts counting from the new target rather than from the number on screen.
    /// </summary>
    public void updateMoneyWithAnimation(long newMoney)
    {

        if (isMoneyInDeck && playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO) != null)
        {
            ISFSObject playerInfoVar = (Sfs2X.Entities.Data.SFSObject)playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO).Value;
            newMoney = playerInfoVar.GetLong(ConstantData.USER_VARIABLE_PLAYER_INFO_MONEY_INGAME);
        }

        Text textUserMoney = transform.GetChild(0).Find(NODE_PANEL_PLAYER_MONEY).Find(NODE_PLAYER_MONEY).GetComponent<Text>();
        long oldMoney = moneyCurrent;
        moneyCurrent = newMoney;
        if (newMoney != oldMoney && coroutineMoney != null)
            StopCoroutine(coroutineMoney);
        if (newMoney > oldMoney)
        {
            coroutineMoney = updateMoneyAnimationUp(textUserMoney, newMoney, oldMoney);
            StartCoroutine(coroutineMoney);

        }
        else if (newMoney < oldMoney)
        {
            coroutineMoney = updateMoneyAnimationDown(textUserMoney, newMoney, oldMoney);
            StartCoroutine(coroutineMoney);

        }

    }
    IEnumerator updateMoneyAnimationUp(Text textUserMoney, long newMoney, long oldMoney)
    {
        // The step is a tenth of the difference and at least 1. Example: 1000 to 1500 steps by 50
        // and shows 1050 through 1550 over 11 frames. The overshoot on the last pass is then
        // replaced by the exact amount. A difference below 10 steps by 1.
        long deltaMoney = newMoney - oldMoney;
        int scaleMoney = (int)(deltaMoney / 10);
        if (scaleMoney <= 0)
            scaleMoney = 1;

        while (oldMoney <= newMoney)
        {
            oldMoney += scaleMoney;
            string strMoneyTemp = string.Format("{0:n0}", oldMoney);
            textUserMoney.text = "$ " + strMoneyTemp;
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForEndOfFrame();
        string strMoney = string.Format("{0:n0}", newMoney);
        textUserMoney.text = "$ " + strMoney;
    }
    IEnumerator updateMoneyAnimationDown(Text textUserMoney, long newMoney, long oldMoney)
    {
        // Same stepping as the upward count, in the other direction. Example: 500 to 480 steps by
        // 2 down to 478, then shows exactly 480.
        long deltaMoney = oldMoney - newMoney;
        int scaleMoney = (int)(deltaMoney / 10);
        if (scaleMoney <= 0)
            scaleMoney = 1;

        while (oldMoney >= newMoney)
        {
            oldMoney -= scaleMoney;
            string strMoneyTemp = string.Format("{0:n0}", oldMoney);
            textUserMoney.text = "$ " + strMoneyTemp;
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
        string strMoney = string.Format("{0:n0}", newMoney);
        textUserMoney.text = "$ " + strMoney;
    }
    /// <summary>
    /// Both directions in one coroutine. Equal amounts take the downward branch with a step of 1:
    /// one frame one below the amount, then the exact value.
    /// </summary>
    IEnumerator updateMoneyAnimation(Text textUserMoney, long newMoney, long oldMoney)
    {
        if (newMoney > oldMoney)
        {
            long deltaMoney = newMoney - oldMoney;
            int scaleMoney = (int)(deltaMoney / 10);
            if (scaleMoney <= 0)
                scaleMoney = 1;

            while (oldMoney <= newMoney)
            {
                oldMoney += scaleMoney;
                string strMoneyTemp = string.Format("{0:n0}", oldMoney);
                textUserMoney.text = "$ " + strMoneyTemp;
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {

            long deltaMoney = oldMoney - newMoney;
            int scaleMoney = (int)(deltaMoney / 10);
            if (scaleMoney <= 0)
                scaleMoney = 1;

            while (oldMoney >= newMoney)
            {
                oldMoney -= scaleMoney;
                string strMoneyTemp = string.Format("{0:n0}", oldMoney);
                textUserMoney.text = "$ " + strMoneyTemp;
                yield return new WaitForEndOfFrame();
            }
        }
        yield return new WaitForEndOfFrame();
        string strMoney = string.Format("{0:n0}", newMoney);
        textUserMoney.text = "$ " + strMoney;
    }
    /// <summary>
    /// Sets the label and moneyCurrent at once, without animation.
    /// </summary>
    public void updateMoney(long newMoney)
    {
        if (isMoneyInDeck && playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO) != null)
        {
            ISFSObject playerInfoVar = (Sfs2X.Entities.Data.SFSObject)playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO).Value;
            newMoney = playerInfoVar.GetLong(ConstantData.USER_VARIABLE_PLAYER_INFO_MONEY_INGAME);
        }
        string strMoney = string.Format("{0:n0}", newMoney);
        Text textUserMoney = transform.GetChild(0).Find(NODE_PANEL_PLAYER_MONEY).Find(NODE_PLAYER_MONEY).GetComponent<Text>();
        if (coroutineMoney != null)
            StopCoroutine(coroutineMoney);
        moneyCurrent = newMoney;
        textUserMoney.text = "$ " + strMoney;
    }
    /// <summary>
    /// Writes through the tx_vip field, whereas viewInfo finds the VIP text by child names.
    /// </summary>
    public void updateVip(int vip)
    {
        tx_vip.text = "V" + vip;

    }
    /// <summary>
    /// The slider's maximum and value both start at the full time and drain to 0 through
    /// processLoadStroke. The handle is kept so stopCountDown can cancel it.
    /// </summary>
    public void loadCountDown(float time)
    {
        Slider sliderStrokeImage = sliderStroke.GetComponent<Slider>();
        sliderStrokeImage.maxValue = time;
        sliderStrokeImage.value = time;
        if (coroutineCountDown != null)
            StopCoroutine(coroutineCountDown);
        coroutineCountDown = processLoadStroke(sliderStrokeImage, time);
        StartCoroutine(coroutineCountDown);
    }
    public void stopCountDown(float time)
    {
        Slider sliderStrokeImage = sliderStroke.GetComponent<Slider>();
        if (coroutineCountDown != null)
            StopCoroutine(coroutineCountDown);
        // Empties the slider even if no countdown was running.
        sliderStrokeImage.value = 0;
    }
    public void stopCountDown()
    {
        Slider sliderStrokeImage = sliderStroke.GetComponent<Slider>();
        if (coroutineCountDown != null)
            StopCoroutine(coroutineCountDown);
        sliderStrokeImage.value = 0;
    }
    /// <summary>
    /// Each message shows for a full five seconds from its own arrival.
    /// </summary>
    public void viewChatMsg(string msg)
    {
        img_chat_msg.SetActive(true);

        Text textViewMsg = img_chat_msg.transform.GetChild(0).GetComponent<Text>();
        textViewMsg.text = msg;

        // Stopping the previous timer prevents an earlier message's timer from hiding a newer
        // message early.
        if (coroutineTimeHideChat != null)
            StopCoroutine(coroutineTimeHideChat);
        coroutineTimeHideChat = processHideChatMsg();
        StartCoroutine(coroutineTimeHideChat);
    }
    private IEnumerator processHideChatMsg()
    {

        yield return new WaitForSeconds(5.0f);
        Text textViewMsg = img_chat_msg.transform.GetChild(0).GetComponent<Text>();
        textViewMsg.text = string.Empty;
        img_chat_msg.SetActive(false);

    }
    private IEnumerator processLoadStroke(Slider slider, float time)
    {
        // Subtracts real frame time, so the slider empties in about `time` seconds. The last value
        // may dip below 0, which the Slider clamps to its minimum.
        while (time > 0)
        {
            time -= Time.deltaTime;
            slider.value = time;
            yield return new WaitForEndOfFrame();
        }
    }
    public void onDimPlayer()
    {
        changeDimPlayer(dimValue);
    }
    public void onUnDimPlayer()
    {
        changeDimPlayer(1);
    }
    /// <summary>
    /// Color is a struct, so each colour is copied, given the new alpha and assigned back. RGB
    /// stays the same and only the six seat graphics change.
    /// </summary>
    private void changeDimPlayer(float alpha)
    {
        Color myColor = img_avatar.color;
        myColor.a = alpha;
        img_avatar.color = myColor;
        myColor = img_bg_stroke.color;
        myColor.a = alpha;
        img_bg_stroke.color = myColor;
        myColor = img_stroke.color;
        myColor.a = alpha;
        img_stroke.color = myColor;
        myColor = tx_playerName.color;
        myColor.a = alpha;
        tx_playerName.color = myColor;
        myColor = img_vip.color;
        myColor.a = alpha;
        img_vip.color = myColor;
        myColor = tx_money.color;
        myColor.a = alpha;
        tx_money.color = myColor;

    }
    public void RotateAvatar()
    {
        StartCoroutine(enumeratorRotate());

    }
    IEnumerator enumeratorRotate()
    {
        // The Animator's state machine does the spinning while isRotate is true, which lasts half
        // a second.
        animator.SetBool("isRotate", true);
        yield return new WaitForSeconds(0.5f);
        animator.SetBool("isRotate", false);

    }
    public void ViewUserInfo()
    {
        // Only other players' seats open the popup. It receives the current avatar sprite, which
        // may be a downloaded image, and money from the general money variable rather than the
        // in-game value.
        if (!(playerSmartFox.IsItMe))
        {
            int userId = (int)playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_USERID).Value;
            string strPlayerName = (string)playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_FULLNAME).Value;
            double money = (double)playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_MONEY).Value;
            int vip = (int)playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_VIP).Value;
            UserInfo.Instance.open(playerSmartFox.Id, img_avatar.sprite, strPlayerName, vip, money, userId);

        }
    }
}
