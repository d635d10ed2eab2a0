/*
 * Runs the mail panel. onShowMail toggles the panel's Animator "isShow" flag and asks the server
 * for mail. The list comes back as a GUI_REVEIVED_LIST_MAIL event, and SetData rebuilds the item
 * list from it, selecting the first mail and showing its sender and note in the right bar.
 * Clicking an item moves the selection. onClickReceved closes the panel and passes the selected
 * mail's safeId to ListGameManager. Instance is set in Awake, so the last instance awakened is the
 * one it refers to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Util;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

public class MailController : MonoBehaviour
{
    public static MailController Instance;
    #region Main Content
    public Animator aniMailControll;
    public Transform transformListMail;
    public GameObject mailItemPrefab;
    public Text tx_from, tx_content;
    public Transform rightBar;
    #endregion
    /// <summary>
    /// The highlighted item, set by SetData and onClickSelect; null until a non-empty list has
    /// arrived.
    /// </summary>
    ItemMailController itemSelectCurrent;

    private void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        GUIManager.Instance.AddGUIEventListener(GUIEvent.GUI_REVEIVED_LIST_MAIL, OnGUINotify);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnDisable()
    {
        GUIManager.Instance.RemoveGUIEventListener(GUIEvent.GUI_REVEIVED_LIST_MAIL, OnGUINotify);
    }

    /// <summary>
    /// The panel is toggled, not forced open, so calling this while it is shown closes it and still
    /// requests mail.
    /// </summary>
    public void onShowMail()
    {
        onToggleMail();
        ServerConnection.Instance.GetMail();
    }

    public void onToggleMail()
    {
        bool isShow = aniMailControll.GetBool("isShow");
        if (isShow)
        {
            aniMailControll.SetBool("isShow", false);
        }
        else
        {
            aniMailControll.SetBool("isShow", true);
        }
    }

    public void onClickCloseMail()
    {
        onToggleMail();
    }

    #region For UPdate
    private void OnGUINotify(string guiEventType, object value)
    {
        if (guiEventType.Equals(GUIEvent.GUI_REVEIVED_LIST_MAIL))
        {
            SetData((List<MailEntity>)value);
        }
    }
    #endregion

    #region Main Infor
    public void SetData(List<MailEntity> listMailEntity)
    {
        foreach (Transform child in transformListMail)
        {
            // Destroy is deferred until the end of the frame, so the children can be removed while
            // the transform is being enumerated.
            Destroy(child.gameObject);
        }
        if (listMailEntity != null && listMailEntity.Count > 0)
        {
            // Only the first entity is selected and shown in the right bar.
            bool isStart = true;
            foreach (var entity in listMailEntity)
            {
                GameObject go = Instantiate(mailItemPrefab) as GameObject;
                ItemMailController itemMailController = go.GetComponent<ItemMailController>();
                itemMailController.onSetData(entity);
                if (isStart)
                {
                    isStart = false;
                    itemMailController.onSelected(true);
                    onSetContentMail(entity);
                    itemSelectCurrent = itemMailController;
                }
                else
                {
                    itemMailController.onSelected(false);
                }
                // The lambda captures this iteration's own local, so each button selects its own
                // item.
                itemMailController.bt_Select.onClick.AddListener(
                () =>
                {
                    onClickSelect(itemMailController);
                }
                );
                // Passing false keeps the prefab's local layout instead of its world position
                // under the list.
                go.transform.SetParent(transformListMail, false);
            }
        }
        else
        {
            // A null or empty list hides the detail pane, leaving the list empty.
            rightBar.gameObject.SetActive(false);
        }
    }

    private void onSetContentMail(MailEntity ent)
    {
        rightBar.gameObject.SetActive(true);
        tx_from.text = ent.fromUser;
        tx_content.text = ent.note;
    }

    private void onClickSelect(ItemMailController itemMailController)
    {
        // The previous highlight is cleared first, so only one item shows as selected.
        if (itemSelectCurrent != null)
        {
            itemSelectCurrent.onSelected(false);
        }
        itemSelectCurrent = itemMailController;
        itemMailController.onSelected(true);
        onSetContentMail(itemMailController.EntMail);
    }
    #endregion

    #region Request Controller Mail
    public void onClickReceved()
    {
        // With no selection nothing happens and the panel stays as it is.
        if (itemSelectCurrent != null)
        {
            onToggleMail();
            ListGameManager.Instance.onClickReceiveMail(itemSelectCurrent.EntMail.safeId);
        }
    }
    #endregion
}
