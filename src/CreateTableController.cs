/*
 * Fills a fixed row of bet buttons from a list of chip amounts and reports the chosen bet, player
 * count and fast-table flag through one registered callback. Start links the panel transition so
 * that each time the panel shows, the form is set up for the group of the last joined room. The 9k
 * groups get a two-way player switch and a fast-table question, shankoemee gets a three-way
 * switch, and other groups hide both switches. The click handlers read numPlayers and isFast9K
 * only when a button is pressed, so they send whatever the switches and popup last set.
 */
using Sfs2X.Entities;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CreateTableController : MonoBehaviour
{
    public BasePanelTransition panelTransition;

    public List<Button> listButtons;

    public GameObject panelListButton;

    public GameObject popupAsk9KIsFast;
    /// <summary>
    /// Called with the chip value, player count and fast flag; while it is null, bet clicks do
    /// nothing.
    /// </summary>
    private Action<int, int, bool> createCallback;

    public GameObject switchChoiseNumPlayer;
    public GameObject switchChoiseNumPlayerShan;
    /// <summary>
    /// Set only by the switch callbacks, so it stays 0 until one of them assigns it.
    /// </summary>
    private int numPlayers;
    private bool isFast9K;

    private void Start()
    {
        panelTransition.SetPanelShowingCallback((bool isShowing) =>
        {
            OnPanelShowing(isShowing);
        });
        OnStart();
    }

    private void OnPanelShowing(bool isShowing)
    {
        if (isShowing)
        {
            OnShow();
        }
    }

    public void OnCreateData(List<int> data)
    {
        // Clearing first leaves every button that gets no entry disabled, with empty text and a
        // chip value of 0; null data leaves all buttons in that state.
        ResetButtons();
        if (data != null)
        {
            // Skips the oldest entries when there are more amounts than buttons; for example, 8
            // amounts and 6 buttons give first = 2, so buttons 0 to 5 show data[2] to data[7].
            int first = data.Count - listButtons.Count;
            if (first < 0)
            {
                first = 0;
            }
            for (int j = first; j < data.Count; j++)
            {
                listButtons[j - first].GetComponent<CreateTableItemScript>().button.interactable = true;
                listButtons[j - first].GetComponent<CreateTableItemScript>().textChips.text = TextUtils.AbbreviateNumber(data[j]);
                listButtons[j - first].GetComponent<CreateTableItemScript>().ChipValue = data[j];
            }
        }
    }

    private void ResetButtons()
    {
        foreach (Button b in listButtons)
        {
            b.GetComponent<CreateTableItemScript>().button.interactable = false;
            b.GetComponent<CreateTableItemScript>().textChips.text = string.Empty;
            b.GetComponent<CreateTableItemScript>().ChipValue = 0;
        }
    }

    protected void OnStart()
    {
        switchChoiseNumPlayer.GetComponent<ToggleSwitch>().SetSwitchCallback((ToggleSwitch.Switch toggle) =>
        {
            switch (toggle)
            {
                case ToggleSwitch.Switch.LEFT:
                    numPlayers = LobbyManager.NUMBER_5;
                    break;
                case ToggleSwitch.Switch.RIGHT:
                    numPlayers = LobbyManager.NUMBER_9;
                    break;
            }
        });

        switchChoiseNumPlayerShan.GetComponent<SwitchPlayerNumberShanController>().SetSwitchCallback((SwitchPlayerNumberShanController.Switch toggle) =>
        {
            switch (toggle)
            {
                case SwitchPlayerNumberShanController.Switch.LEFT:
                    numPlayers = LobbyManager.NUMBER_5;
                    break;
                case SwitchPlayerNumberShanController.Switch.CENTER:
                    numPlayers = LobbyManager.NUMBER_7;
                    break;
                case SwitchPlayerNumberShanController.Switch.RIGHT:
                    numPlayers = LobbyManager.NUMBER_9;
                    break;
            }
        });

        // Each listener captures its own btn and reads ChipValue at click time, so amounts
        // assigned later by OnCreateData are the ones sent.
        foreach (Button btn in listButtons)
        {
            btn.onClick.AddListener(() =>
            {
                if (createCallback != null)
                {
                    createCallback(btn.GetComponent<CreateTableItemScript>().ChipValue, numPlayers, isFast9K);
                }
            });
        }
    }

    protected void OnShow()
    {
        // With no connection or no joined room, the switches and popup keep their previous state.
        if (ServerConnection.Instance.sfs != null && ServerConnection.Instance.sfs.LastJoinedRoom != null)
        {
            if (ServerConnection.Instance.sfs.LastJoinedRoom.GroupId.Equals("9k")
                || ServerConnection.Instance.sfs.LastJoinedRoom.GroupId.Equals("9k2"))
            {
                switchChoiseNumPlayer.SetActive(true);
                switchChoiseNumPlayerShan.SetActive(false);
                // The question is shown again every time the panel opens in a 9k group. Either
                // answer sets isFast9K; any event closes the popup.
                popupAsk9KIsFast.SetActive(true);
                popupAsk9KIsFast.GetComponent<PopupCommonScript>().SetMessage(LanguageHelper.GetText(LanguageHelper.IS_FAST_TABLE, TextDefined.TEXT_MSG_ASK_IS_FAST));
                popupAsk9KIsFast.GetComponent<PopupCommonScript>().SetNegativeLabel(LanguageHelper.GetText(LanguageHelper.NO, "No"));
                popupAsk9KIsFast.GetComponent<PopupCommonScript>().SetPositiveLabel(LanguageHelper.GetText(LanguageHelper.YES, "Yes"));
                popupAsk9KIsFast.GetComponent<PopupCommonScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
                popupAsk9KIsFast.GetComponent<PopupCommonScript>().SetEventCallback((PopupCommonScript.EventType evtType) =>
                {
                    switch (evtType)
                    {
                        case PopupCommonScript.EventType.NEGATIVE:
                            isFast9K = false;
                            break;
                        case PopupCommonScript.EventType.POSITIVE:
                            isFast9K = true;
                            break;
                    }
                    popupAsk9KIsFast.SetActive(false);
                });
            }
            else if(ServerConnection.Instance.sfs.LastJoinedRoom.GroupId.Equals("shankoemee"))
            {
                switchChoiseNumPlayer.SetActive(false);
                switchChoiseNumPlayerShan.SetActive(true);
                popupAsk9KIsFast.SetActive(false);
            }
            else
            {
                switchChoiseNumPlayer.SetActive(false);
                switchChoiseNumPlayerShan.SetActive(false);
                // Only this branch moves the button list to its local origin.
                panelListButton.transform.localPosition = Vector3.zero;
                popupAsk9KIsFast.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Replaces any callback set earlier.
    /// </summary>
    public void SetCreateTableCallback(Action<int, int, bool> callback)
    {
        createCallback = callback;
    }
}
