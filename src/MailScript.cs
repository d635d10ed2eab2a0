/*
 * Fills a mail list from MailEntity data and opens a detail view on click, where mail with money
 * can be received. SetData rebuilds the list, each row's click calls OnDetail with its entity,
 * OnDetail records the safeId, and the receive button passes that id to the registered callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the row's UI references that SetData fills.
/// </summary>
public class MailItemScript : MonoBehaviour {
    public GameObject mailItem;
    public Text textFromUser;
    public Text textMailContent;
    public Text textChip;
    public Text textTime;
    public Image imageChip;
    public bool IsHasAttach { get; set; }
}

public class MailScript : MonoBehaviour {
    public Transform transformListMail;
    public GameObject mailItemPrefab;
    public GameObject scrollView;
    public GameObject mailDetails;
    public Text textDetailFromUser;
    public Text textDetailDate;
    public Text textDetailChip;
    public Text textDetailMsg;
    public Button buttonReceive;

    private Action<int> receiveCallback;
    private int currentMailSelected;

    public void SetData(List<MailEntity> listMailEntity)
    {
        // Destroy takes effect at the end of the frame, so old rows are still children until then.
        foreach (Transform child in transformListMail)
        {
            Destroy(child.gameObject);
        }
        // A null list just leaves the list empty.
        if (listMailEntity != null)
        {
            foreach (MailEntity ent in listMailEntity)
            {
                GameObject mailItem = Instantiate(mailItemPrefab);
                MailItemScript itemScript = mailItem.GetComponent<MailItemScript>();
                if (ent.money > 0)
                {
                    itemScript.imageChip.gameObject.SetActive(true);
                    itemScript.textChip.text = TextUtils.FormatChips(ent.money);
                }
                else
                {
                    itemScript.imageChip.gameObject.SetActive(false);
                }
                // Each lambda captures its own ent, so a row always opens its own mail.
                mailItem.GetComponent<Button>().onClick.AddListener(delegate {
                    OnDetail(ent);
                });
                // The sender is passed length 17 here and 38 in details; the note 30 here and in
                // full in details.
                itemScript.textFromUser.text = TextUtils.FormatName(ent.fromUser, 17);
                itemScript.textMailContent.text = TextUtils.FormatName(ent.note, 30);
                itemScript.textTime.text = ent.time;

                mailItem.transform.SetParent(transformListMail, false);
            }
        }
    }

    private void OnDetail(MailEntity ent)
    {
        scrollView.SetActive(false);
        mailDetails.SetActive(true);
        textDetailFromUser.text = TextUtils.FormatName(ent.fromUser, 38);
        textDetailDate.text = ent.time;
        // The safeId, not the list position, is what the receive callback gets.
        currentMailSelected = ent.safeId;
        if (ent.money > 0)
        {
            textDetailChip.text = TextUtils.FormatChips(ent.money);
            // có thể receive
            buttonReceive.interactable = true;
        }
        else
        {
            textDetailChip.text = string.Empty;
            buttonReceive.interactable = false;
        }
        textDetailMsg.text = ent.note;
    }

    public void SetOnReceiveCallback(Action<int> callback)
    {
        receiveCallback = callback;
    }

    public void OnButtonReceiveClicked()
    {
        if (receiveCallback != null)
        {
            // Before any mail is opened this passes 0, the field's default.
            receiveCallback(currentMailSelected);
        }
    }
}
