/*
 * Switches between the emoji and chat panels. The selected tab's button gets spriteBTEnable and
 * its scroll view is shown; the other button gets spriteBTDisable and its view is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
public class TabController : MonoBehaviour
{
    /// <summary>
    /// Starts at 0, so a first click on tab 0 changes nothing; the scene has to start with the
    /// emoji tab already shown.
    /// </summary>
    private int tabIdCurrent;
    public GameObject bt_emoticon, bt_chat;

    public Sprite spriteBTEnable, spriteBTDisable;
    public GameObject scrollView_Chat, scrollView_Emoji;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void onClickChangeTab(int tabId)
    {
        // Clicking the current tab again is ignored.
        if (tabId != this.tabIdCurrent)
        {
            this.tabIdCurrent = tabId;
            if (this.tabIdCurrent == 0)
            {
                Image image_bt_emoticon = bt_emoticon.GetComponent<Image>();
                image_bt_emoticon.sprite = this.spriteBTEnable;
                this.scrollView_Emoji.SetActive(true);

                Image image_bt_chat = bt_chat.GetComponent<Image>();
                image_bt_chat.sprite = this.spriteBTDisable;
                this.scrollView_Chat.SetActive(false);

            }
            else
            {
                // Ids other than 0 and 1 are stored but change nothing on screen; a later click on
                // the previous tab then redraws it.
                if (this.tabIdCurrent == 1)
                {
                    Image image_bt = bt_chat.GetComponent<Image>();
                    image_bt.sprite = this.spriteBTEnable;
                    this.scrollView_Chat.SetActive(true);


                    Image image_bt_emoticon = bt_emoticon.GetComponent<Image>();
                    image_bt_emoticon.sprite = this.spriteBTDisable;

                    this.scrollView_Emoji.SetActive(false);
                }
            }

        }
    }
}
