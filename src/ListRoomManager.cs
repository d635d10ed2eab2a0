/*
 * Runs the room list screen over the shared SmartFox connection. Awake takes that connection and
 * registers the response handler, then asks the server for the table bets; with no connection it
 * loads AwakeScene instead. HandleResponseEvent routes each reply: the bet list fills the
 * ItemMustyController entries, and a quick-play or auto-join reply with too little money shows a
 * popup. A quick-play request waits in a coroutine until any interstitial shown first is closed
 * through onCLoseBanner. Joining a game room clears the listeners and loads the scene that
 * LobbyManager gives for the room's group.
 */
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Requests;
using Sfs2X.Util;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ListRoomManager : MonoBehaviour
{
	public static ListRoomManager Instance;

	SmartFox sfs;

	public CurrentChipScript topBarControll;

	public List<ItemMustyController> listItemMusty;

	public GameObject panelLoading;

	public GameObject panelPopupNoticePrefab;
	public Canvas canvasPopup;

	public GameObject btAddMoney;
	bool isShowBanner = false;

	void Awake()
	{
		Instance = this;

		if (SmartFoxConnection.IsInitialized)
		{
			sfs = SmartFoxConnection.Connection;
		}
		else
		{
			// Returning here skips listener setup and the bet request, so sfs stays null.
			SceneManager.LoadScene("AwakeScene");
			return;
		}

		// This order matters: RegisterSFSEvent removes every listener, so running it after
		// sendEventGetTableBet would also remove the ROOM_JOIN listener.
		RegisterSFSEvent();
		sendEventGetTableBet();
	}

	public void sendEventGetTableBet()
	{
		var dataObject = new SFSObject();
		sfs.Send(new Sfs2X.Requests.ExtensionRequest(ConstantData.EXT_ROOM_GET_LIST_TABLE_BET, dataObject));
		sfs.AddEventListener(SFSEvent.ROOM_JOIN, HandleResponseEvent);
	}

	public void RegisterSFSEvent()
	{
		// Clears listeners that earlier scenes left on the shared connection before adding this
		// screen's handler.
		sfs.RemoveAllEventListeners();
		sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, HandleResponseEvent);
		ServerConnection.Instance.AddConnectionListener();
	}

	// Start is called before the first frame update
	void Start()
	{
		topBarControll.onSetChipInfo();
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void HandleResponseEvent(BaseEvent evt)
	{
		string cmd = evt.Type;
		if (string.IsNullOrEmpty(cmd))
		{
			return;
		}

		if (cmd.Equals(SFSEvent.EXTENSION_RESPONSE))
		{
			OnExtensionResponse(evt);
		}else if (cmd.Equals(SFSEvent.ROOM_JOIN))
        {
			OnRoomJoin(evt);
        }
	}

	public void OnRoomJoin(BaseEvent evt)
    {
		Room room = (Room)evt.Params["room"];
		if (room.IsGame)
		{
			// Listeners are removed even when no scene name is found, in which case no scene
			// loads.
			sfs.RemoveAllEventListeners();
			string scene = LobbyManager.Instance.GetSceneGame(room.GroupId);

			if (!string.IsNullOrEmpty(scene))
			{
				SceneLoader.LoadScene(scene);
			}
		}
	}

	private void OnExtensionResponse(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        SFSObject data = (SFSObject)evt.Params["params"];
        if(cmd == ConstantData.EXT_ROOM_GET_LIST_TABLE_BET)
        {
            onResponseTableBet(data);
        }else if(cmd.Equals(ConstantData.EXT_ROOM_QUICK_PLAY_ITEM) || cmd.Equals(ConstantData.EXT_ROOM_AUTO_JOIN))
        {
			OnExtRoomQuickPlay(data);
        }
    }

	private void OnExtRoomQuickPlay(SFSObject dataObject)
    {
		// An OK result does nothing here and the loading panel stays up; the scene change comes
		// through ROOM_JOIN. Codes other than OK and not-enough-money are ignored.
		int error = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if(error == (int)ERROR_CODE.ERROR_CODE_OK)
        {
			//in game
        }else if(error == (int)ERROR_CODE.ERROR_CODE_NOT_ENOUGH_MONEY)
        {
			ShowLoading(false);
			ShowPopupMoreChip();
		}
	}

	private void onResponseTableBet(SFSObject dataObject)
	{
		SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
		SFSArray listTable = (SFSArray)data.GetSFSArray("listTableBetByRanking");

		// Keyed by moneyReq, so a repeated amount makes Add throw.
		var mapTableData = new Dictionary<long, QuickPlayInfoEntity>();
		for(int i=0; i < listTable.Size(); i++)
		{
			SFSObject tableInfo = (SFSObject)listTable.GetSFSObject(i);
			QuickPlayInfoEntity tableBetInfo = new QuickPlayInfoEntity(tableInfo);
			mapTableData.Add(tableBetInfo.moneyReq, tableBetInfo);
		}

		int index = 0;
		// Tables beyond the number of items are not shown, and items beyond the number of tables
		// keep their earlier contents; for example, 5 tables and 4 items leave the fifth table
		// out.
		foreach(long key in mapTableData.Keys)
		{
			if(index < listItemMusty.Count)
			{
				listItemMusty[index].onSetMustyTable(mapTableData[key]);
			}
			index++;
		}
	}

	public void onClickBackListGame()
	{
		onUnSubcribeRoomGroup();
		SceneManager.LoadScene("ListGameScene");
	}

	private void onUnSubcribeRoomGroup()
    {
		ISFSObject outData = new SFSObject();
		var groupId = sfs.LastJoinedRoom.GroupId;
		// An empty group id sends no unsubscribe request.
		if (!string.IsNullOrEmpty(groupId))
		{
			outData.PutUtfString("groupId", groupId);
			sfs.Send(new Sfs2X.Requests.ExtensionRequest(ConstantData.EXT_ROOM_GROUP_UNSUBSCRIBE, outData));
		}
	}

	public void onClickQuickPlayItem(long moneyRank)
	{
		ShowLoading(true);
		// isShowBanner holds the quick-play request until onCLoseBanner clears it.
		if (AdmodManager.Instance.isInterstitialLoaded())
		{
			AdmodManager.Instance.ShowInterstitial();
			isShowBanner = true;
		}
		else
		{
			isShowBanner = false;
		}
		StartCoroutine(onSendQuickPlay(moneyRank));
	}

	public void onCLoseBanner()
    {
		isShowBanner = false;
	}

	IEnumerator onSendQuickPlay(long moneyRank)
	{
		// Checks once per frame.
		while (isShowBanner == true) {
			yield return null;
		}

		ISFSObject paramData = new SFSObject();
		paramData.PutLong("tableBet", moneyRank);
		sfs.Send(new Sfs2X.Requests.ExtensionRequest(ConstantData.EXT_ROOM_QUICK_PLAY_ITEM, paramData));
	}

	public void ShowLoading(bool isShow)
	{
		if (panelLoading != null)
		{
			// Moved to the last sibling so it draws above the other panels.
			panelLoading.transform.SetAsLastSibling();
			panelLoading.GetComponent<LoadingController>().ShowLoading(isShow);
		}
	}

	public void onCLickShop()
	{
		PlayerPrefs.SetString(ConstantData.KEY_SCENCE_LAST_SHOP, "ListRoom");
		SceneManager.LoadScene("IAPScene");
	}

	public void ShowPopupMoreChip()
	{
		GameObject popupNotice = Instantiate(panelPopupNoticePrefab);
		popupNotice.transform.SetParent(canvasPopup.transform, false);
		PopupNoticeController popupCtrl = popupNotice.GetComponent<PopupNoticeController>();
		string msg = TextDefined.TEXT_MSG_REG_MONEY;
		if (AdsFreeChipManager.Instance.isCanGetFreeChipFromAds())
		{
			msg = msg + "\n" + AdsFreeChipManager.Instance.getMsgViewAds();
		}

		popupCtrl.onShowPopUp(msg);
		// Closing the popup always starts the free-chip ad flow, even when the message offered no
		// ad.
		popupCtrl.SetEventCallback(() =>
		{
			Destroy(popupNotice);
			AdsFreeChipManager.Instance.onShowAdsFreeChip();
		});
	}

}
