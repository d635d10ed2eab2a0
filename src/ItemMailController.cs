/*
 * Fills one mail list row from a MailEntity and swaps its selection sprite; the entity passed in
 * is kept and exposed through EntMail.
 */
using Sfs2X;
using Sfs2X.Util;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Core;
using UnityEngine;
using UnityEngine.UI;

public class ItemMailController : MonoBehaviour
{
	public Text tx_Date;
	public Text tx_from;
	public Text tx_money;
	public Image img_status;
	public Image img_select;
	public Sprite spriteSelect;
	public Sprite spriteNotSelect;
	public Button bt_Select;




	private MailEntity entMail;

	public MailEntity EntMail {
		get {
			return entMail;
		}
		set {
			entMail = value;
		}
	}

	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	public void onSetData (MailEntity mailEnt)
	{
        tx_from.text = TextUtils.FormatName(mailEnt.fromUser, 17);
        tx_Date.text = TextUtils.FormatLength(mailEnt.time, 10);
        // Zero or negative amounts hide the money text instead of showing a value.
        if (mailEnt.money > 0)
        {
            tx_money.gameObject.SetActive(true);
            tx_money.text = TextUtils.FormatChips(mailEnt.money);                    
        }
        else
        {
            tx_money.gameObject.SetActive(false);
        }
        entMail = mailEnt;
	}

	public void onSelected (bool isSelect)
	{
		// Only the sprite changes; the row keeps no selection flag of its own.
		if (isSelect) {
			img_select.sprite = spriteSelect;
		} else {
			img_select.sprite = spriteNotSelect;
		}
	}
}
