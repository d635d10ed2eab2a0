/*
 * Keeps a chip total on screen and counts it up or down toward each new value over several frames.
 * New amounts arrive from money-update GUI events or from UpdateChip. onSetChipInfo takes the
 * amount from the lobby profile and also seeds moneyCurrent, the starting point for the next
 * count. Until it is called, that starting point is 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class CurrentChipScript : MonoBehaviour
{

    public Text textCurrentChip;
    private double moneyCurrent;
    public void Start()
    {
        GUIManager.Instance.AddGUIEventListener(GUIEvent.GUI_USER_VARIABLE_UPDATE_MONEY, OnUpdateMoney);
    }

    void OnDisable()
    {
        GUIManager.Instance.RemoveGUIEventListener(GUIEvent.GUI_USER_VARIABLE_UPDATE_MONEY, OnUpdateMoney);
    }

    void OnUpdateMoney(string guiEventType, object value)
    {
        // The event payload is unboxed as a double and truncated to a whole number before the
        // animation starts.
        double money = (double)value;
        updateMoneyWithAnimation((long)money);
    }

    public void onSetChipInfo()
    {
        textCurrentChip.text = string.Format("{0:n0}", LobbyManager.Instance.UserProfile.money);
        moneyCurrent = LobbyManager.Instance.UserProfile.money;
    }

    public void UpdateChip(long chipNew)
    {
        updateMoneyWithAnimation(chipNew);
    }

    public void updateMoneyWithAnimation(long newMoney)
    {
        long oldMoney = (long)moneyCurrent;
        // The stored value is replaced before the animation starts, so the next update counts from
        // this target. Equal values start nothing.
        moneyCurrent = newMoney;
        if (newMoney > oldMoney)
        {
            StartCoroutine(updateMoneyAnimationUp(textCurrentChip, newMoney, oldMoney));
        }
        else if (newMoney < oldMoney)
        {
            StartCoroutine(updateMoneyAnimationDown(textCurrentChip, newMoney, oldMoney));
        }
    }

    IEnumerator updateMoneyAnimationUp(Text textUserMoney, long newMoney, long oldMoney)
    {
        long deltaMoney = newMoney - oldMoney;
        // Each frame moves a tenth of the gap, with a minimum of 1. From 1000 to 1050 the step is
        // 5, giving 1005, 1010 and so on until the counter passes 1050. One frame later the exact
        // 1050 is written.
        int scaleMoney = (int)(deltaMoney / 10);
        if (scaleMoney <= 0)
        {
            scaleMoney = 1;
        }
        while (oldMoney <= newMoney)
        {
            oldMoney = oldMoney + scaleMoney;
            string strMoneyTemp = string.Format("{0:n0}", oldMoney);
            textUserMoney.text = strMoneyTemp;
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
        string strMoney = string.Format("{0:n0}", newMoney);
        textUserMoney.text = strMoney;
    }

    IEnumerator updateMoneyAnimationDown(Text textUserMoney, long newMoney, long oldMoney)
    {
        long deltaMoney = oldMoney - newMoney;
        // Mirrors the upward count, subtracting the step until the counter drops below the target.
        int scaleMoney = (int)(deltaMoney / 10);
        if (scaleMoney <= 0)
        {
            scaleMoney = 1;
        }
        while (oldMoney >= newMoney)
        {
            oldMoney = oldMoney - scaleMoney;
            string strMoneyTemp = string.Format("{0:n0}", oldMoney);
            textUserMoney.text = strMoneyTemp;
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
        string strMoney = string.Format("{0:n0}", newMoney);
        textUserMoney.text = strMoney;

    }

}
