/*
 * Fills two labels when the object starts: the id of the last joined SmartFox room, and a bet
 * amount taken either from the room's moneyReq variable or derived from the player's own money.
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

public class TableInfoController : MonoBehaviour
{
	public Text txTableId;
	public Text txTableAmount;
	public bool isShowMoneyTrue = true;



	string str_tx_table_info_id = "Id Bàn.";
	string str_tx_table_info_amount = "Mức Cược";
	// Use this for initialization
	void Start ()
	{
		// Localized labels replace the built-in defaults only when the text table is ready and
		// holds that key, and each label is replaced on its own.
		if (TextLanguageManager.IsInitialized) {
			if(TextLanguageManager.MapText.ContainsKey(LanguageHelper.ROOM_NO)){
				str_tx_table_info_id = TextLanguageManager.MapText [LanguageHelper.ROOM_NO];
			}
			if(TextLanguageManager.MapText.ContainsKey(LanguageHelper.ROOM_BET)){
				str_tx_table_info_amount = TextLanguageManager.MapText [LanguageHelper.ROOM_BET];
			}
		}
		if (SmartFoxConnection.IsInitialized == true) {
			SmartFox sfs = SmartFoxConnection.Connection;
			// A room must already have been joined, since LastJoinedRoom is used without a null
			// check.
			Room room = sfs.LastJoinedRoom;
			int id = room.Id;
			txTableId.text = str_tx_table_info_id+": " + id.ToString ();
			if (isShowMoneyTrue) {
				int amount = (int)room.GetVariable ("moneyReq").Value;
				string strFormatted = ShanUtils.getStringViewMoneyShort(amount);
				txTableAmount.text = str_tx_table_info_amount+": " + strFormatted;

			} else {
				// The money variable must hold a double. Example: 12,345,678 becomes 12345.678,
				// rounds to 12346, and that value passes through getMoneyTableReq before
				// formatting.
				double money = (double)sfs.MySelf.GetVariable(ConstantData.USER_VARIABLE_MONEY).Value;
				money /= 1000.0;
				long moneyBegin = (long)Mathf.Round((float)money);
				moneyBegin = HiloUtils.getMoneyTableReq(moneyBegin);
				string strFormatted = ShanUtils.getStringViewMoneyShort(moneyBegin);
				txTableAmount.text = str_tx_table_info_amount +": "+ strFormatted;

			}
		}
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
