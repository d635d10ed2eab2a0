/*
 * One row in the invite list, showing a player's name, money and VIP level, with an invite button
 * that calls back to InviteController using the row's account name. After an invite the button is
 * dimmed for 20 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ItemUserInvite : MonoBehaviour
{
    public Text txPlayer;
    public Text txMoney;
    public Text txVip;
    public Button btInvite;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void disableButton()
    {
        // Only the Image colour changes: the Button stays clickable. Each call starts its own
        // timer.
        Image image = btInvite.GetComponent<Image>();
        image.color = new Color(0, 0, 0, 0.4f);
        StartCoroutine(countEnableButton());
    }

    IEnumerator countEnableButton()
    {
        yield return new WaitForSeconds(20);
        Image image = btInvite.GetComponent<Image>();
        image.color = new Color(1, 1, 1, 1);
    }

    public void onSetInfoUser(string accountName, string fullName, long money, int vip, InviteController inviteController)
    {
        txPlayer.text = fullName;
        // The "n0" format adds group separators for the current culture, for example 1234567
        // becomes "1,234,567".
        string moneyString = string.Format("{0:n0}", money);
        txMoney.text = moneyString;
        txVip.text = $"{vip}";
        // AddListener adds to any existing listeners, so calling this twice on one row sends two
        // invites per click.
        btInvite.onClick.AddListener(() => { inviteController.onClickInviteUser(accountName); });
    }
}
