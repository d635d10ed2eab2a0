using I2.Loc;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PreloadHandleEvents : MonoBehaviour
{
	private List<string> coroutines = new List<string>();

	private int _loadingIndex = -1;

	private SmartFox sfs;

	private Action<int> _onLoaded;

	private Action<bool> _onLoadingFinished;

	private bool _running;

	private bool isHasResponseTopvip;

	private void Start()
	{
		if (SmartFoxConnection.IsInitialized)
		{
			sfs = SmartFoxConnection.Connection;
		}
		else
		{
			SceneManager.LoadScene("AwakeScene");
			return;
		}
		ServerConnection.Instance.SendInitBuddyListRequest();
		RegisterSFS();
		coroutines.Add("OnLoadDefaultConfig");
		coroutines.Add("OnLoadProfile");
		coroutines.Add("OnLoadTopVip");
		coroutines.Add("OnLoadGame");
		StartLoading(delegate
		{
		}, delegate(bool finished)
		{
			if (finished)
			{
				SceneLoader.LoadScene("ListGameScene");
			}
		});
	}

	private void RegisterSFS()
	{
		sfs.AddEventListener("extensionResponse", HandleResponseEvent);
	}

	private void HandleResponseEvent(BaseEvent evt)
	{
		string type = evt.Type;
		if (!string.IsNullOrEmpty(type))
		{
			if (type.Equals("extensionResponse"))
			{
				OnExtensionResponse(evt);
				return;
			}
			Debug.Log("DevLog: Cannot found handle of eventType: " + type);
		}
	}

	private void OnExtensionResponse(BaseEvent evt)
	{
		string text = (string)evt.Params["cmd"];
		SFSObject sFSObject = (SFSObject)evt.Params["params"];
		if (text.Equals(ConstantData.EXT_TOP_VIP))
		{
			OnExtGetListTopVip(sFSObject);
		}
		else if (text.Equals(ConstantData.GET_LISTGAME))
		{
			OnExtGetListGame(sFSObject);
		}
		else if (text.Equals(ConstantData.EXT_BOMMAU_GET_ENABLE_CHANEL))
		{
			OnExtGetBomMauChanel(sFSObject);
		}
		else if (text.Equals(ConstantData.EXT_BOMMAU_GET_LIST))
		{
			OnExtGetBomMau(sFSObject);
		}
		else if (text.Equals(ConstantData.GET_PROFILE_CMD))
		{
			OnExtGetProfile(sFSObject);
		}
		else if (text.Equals("getReqBuddy"))
		{
			OnExtGetReqBuddy(sFSObject);
		}
	}

	private void OnExtGetReqBuddy(SFSObject dataObject)
	{
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0)
		{
			SFSObject sFSObject = (SFSObject)dataObject.GetSFSObject("data");
			if (sFSObject.ContainsKey("listReqFriend"))
			{
				SFSArray sFSArray = (SFSArray)sFSObject.GetSFSArray("listReqFriend");
				if (sFSArray != null && sFSArray.Size() > 0)
				{
					LobbyManager.Instance.IsNewBuddyNotice = true;
				}
			}
		}
	}

	private void OnExtGetProfile(SFSObject dataObject)
	{
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0)
		{
			SFSObject sFSObject = (SFSObject)dataObject.GetSFSObject("data");
			UserProfileEntity userProfileEntity = new UserProfileEntity();
			if (sFSObject.ContainsKey(UserDef.USER_ID_VARIABLE))
			{
				userProfileEntity.userId = sFSObject.GetInt(UserDef.USER_ID_VARIABLE);
			}
			if (sFSObject.ContainsKey(UserDef.USER_AVATAR_VARIABLE))
			{
				userProfileEntity.avatar = sFSObject.GetUtfString(UserDef.USER_AVATAR_VARIABLE);
			}
			if (sFSObject.ContainsKey(UserDef.USER_AVATAR_TYPE_VARIABLE))
			{
				userProfileEntity.avatarType = sFSObject.GetInt(UserDef.USER_AVATAR_TYPE_VARIABLE);
			}
			if (sFSObject.ContainsKey(UserDef.USER_VIP_VARIABLE))
			{
				userProfileEntity.vip = sFSObject.GetInt(UserDef.USER_VIP_VARIABLE);
			}
			if (sFSObject.ContainsKey(UserDef.USER_IS_FREE_UPDATE_NAME_VARIABLE))
			{
				userProfileEntity.isFreeUpdateName = sFSObject.GetBool(UserDef.USER_IS_FREE_UPDATE_NAME_VARIABLE);
			}
			if (sFSObject.ContainsKey(UserDef.USER_FULL_NAME_VARIABLE))
			{
				userProfileEntity.fullName = sFSObject.GetUtfString(UserDef.USER_FULL_NAME_VARIABLE);
			}
			if (sFSObject.ContainsKey(UserDef.USER_MONEY_VARIABLE))
			{
				userProfileEntity.money = sFSObject.GetLong(UserDef.USER_MONEY_VARIABLE);
			}
			if (sFSObject.ContainsKey(UserDef.USER_VIP_POINT_VARIABLE))
			{
				userProfileEntity.vipPoint = sFSObject.GetLong(UserDef.USER_VIP_POINT_VARIABLE);
			}
			if (sFSObject.ContainsKey(UserDef.USER_NEXT_POINT_VARIABLE))
			{
				userProfileEntity.nextPoint = sFSObject.GetLong(UserDef.USER_NEXT_POINT_VARIABLE);
			}
			if (sFSObject.ContainsKey(UserDef.USER_REWARDS_NUMBER_VARIABLE))
			{
				userProfileEntity.rewardsNumber = sFSObject.GetInt(UserDef.USER_REWARDS_NUMBER_VARIABLE);
			}
			if (sFSObject.ContainsKey(UserDef.USER_INBOX_NUMBER_VARIABLE))
			{
				userProfileEntity.inboxNumber = sFSObject.GetInt(UserDef.USER_INBOX_NUMBER_VARIABLE);
			}
			if (sFSObject.ContainsKey(UserDef.USER_INBOX_LAST_LOGIN_DAY))
			{
				userProfileEntity.lastLoginDay = sFSObject.GetUtfString(UserDef.USER_INBOX_LAST_LOGIN_DAY);
			}
			if (sFSObject.ContainsKey(UserDef.USER_INBOX_LAST_PAY_DAY))
			{
				userProfileEntity.lastPayDay = sFSObject.GetUtfString(UserDef.USER_INBOX_LAST_PAY_DAY);
			}
			if (sFSObject.ContainsKey(UserDef.USER_INBOX_USERNAME))
			{
				userProfileEntity.userName = sFSObject.GetUtfString(UserDef.USER_INBOX_USERNAME);
			}
			if (sFSObject.ContainsKey(UserDef.USER_INBOX_AMOUNT_PAY))
			{
				userProfileEntity.amountPay = sFSObject.GetLong(UserDef.USER_INBOX_AMOUNT_PAY);
			}
			if (sFSObject.ContainsKey(UserDef.USER_COUNTRY_CODE))
			{
				Debug.Log("USER_COUNTRY_CODE");
			}
			if (sFSObject.ContainsKey(UserDef.USER_VAP))
			{
				Debug.Log("USER_VAP");
			}
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("userid", userProfileEntity.userId + string.Empty);
			OneSignalController.Intance.sendTagOneSignal(userProfileEntity);
			LobbyManager.Instance.UserProfile = userProfileEntity;
			LobbyManager.Instance.IsShowChangeName = false;
		}
		else
		{
			GetComponent<PreloadDataScript>().ShowErrorConnectionPopup();
		}
	}

	private void OnExtGetBomMau(SFSObject dataObject)
	{
	}

	private void OnExtGetBomMauChanel(SFSObject dataObject)
	{
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0)
		{
			SFSObject sFSObject = (SFSObject)dataObject.GetSFSObject("data");
			if (sFSObject != null && sFSObject.ContainsKey("ret"))
			{
				SFSArray sFSArray = (SFSArray)sFSObject.GetSFSArray("ret");
				if (sFSArray != null)
				{
					for (int i = 0; i < sFSArray.Size(); i++)
					{
						int channel = sFSArray.GetInt(i);
					}
				}
			}
		}
	}

	private void OnExtGetListGame(SFSObject dataObject)
	{
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0)
		{
			SFSObject sFSObject = (SFSObject)dataObject.GetSFSObject("data");
			if (sFSObject != null && sFSObject.ContainsKey("games"))
			{
				SFSArray sFSArray = (SFSArray)sFSObject.GetSFSArray("games");
				if (sFSArray != null)
				{
					for (int i = 0; i < sFSArray.Size(); i++)
					{
						string utfString = sFSArray.GetUtfString(i);
						LobbyManager.Instance.SetGames(utfString);
					}
				}
			}
		}
		else
		{
			GetComponent<PreloadDataScript>().ShowErrorConnectionPopup();
		}
	}

	private void OnExtGetListTopVip(SFSObject dataObject)
	{
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0)
		{
			SFSObject sFSObject = (SFSObject)dataObject.GetSFSObject("data");
			if (sFSObject != null && sFSObject.ContainsKey("lVip"))
			{
				SFSArray sFSArray = (SFSArray)sFSObject.GetSFSArray("lVip");
				if (sFSArray != null)
				{
					for (int i = 0; i < sFSArray.Size(); i++)
					{
						ISFSObject sFSObject2 = sFSArray.GetSFSObject(i);
						TopVipEntity item = TopVipEntity.Create(sFSObject2);
						LobbyManager.Instance.SetTopVipItem(item);
					}
				}
			}
		}
		isHasResponseTopvip = true;
	}

	public void StartLoading(Action<int> onLoaded, Action<bool> onLoadingFinished)
	{
		_onLoaded = onLoaded;
		_onLoadingFinished = onLoadingFinished;
		StartCoroutine(OnPreloadData());
	}

	private IEnumerator OnPreloadData()
	{
		if (sfs == null || !sfs.IsConnected)
		{
			GetComponent<PreloadDataScript>().ShowErrorConnectionPopup();
			yield break;
		}
		if (++_loadingIndex == coroutines.Count)
		{
			GetComponent<PreloadDataScript>().loadingPercent = 100f;
			yield return new WaitForFixedUpdate();
			Action<bool> onLoadingFinished = _onLoadingFinished;
			if (onLoadingFinished != null)
			{
				onLoadingFinished(true);
			}
			yield break;
		}
		float loadingPercent = _loadingIndex * 100 / coroutines.Count;
		GetComponent<PreloadDataScript>().loadingPercent = loadingPercent;
		yield return new WaitForFixedUpdate();
		yield return StartCoroutine(coroutines[_loadingIndex]);
		Action<int> onLoaded = _onLoaded;
		if (onLoaded != null)
		{
			onLoaded(_loadingIndex);
		}
		yield return StartCoroutine(OnPreloadData());
	}

	private IEnumerator OnLoadTopVip()
	{
		if (LobbyManager.Instance.TopVipItems.Count == 0)
		{
			SFSObject param = new SFSObject();
			sfs.Send(new ExtensionRequest(ConstantData.EXT_TOP_VIP, param));
		}
		yield return new WaitUntil(() => isHasResponseTopvip == true || LobbyManager.Instance.TopVipItems.Count > 0);
	}

	private IEnumerator OnLoadGame()
	{
		if (LobbyManager.Instance.Games.Count == 0)
		{
			SFSObject data = new SFSObject();
			sfs.Send(new ExtensionRequest(ConstantData.GET_LISTGAME, data));
		}
		yield return new WaitUntil(() => LobbyManager.Instance.Games.Count > 0);
	}

	private IEnumerator OnLoadProfile()
	{
		if (LobbyManager.Instance.UserProfile == null)
		{
			SFSObject data = new SFSObject();
			sfs.Send(new ExtensionRequest("getReqBuddy", data));
			sfs.Send(new ExtensionRequest(ConstantData.GET_PROFILE_CMD, data));
		}
		yield return new WaitUntil(() => LobbyManager.Instance.UserProfile != null);
	}

	private IEnumerator OnLoadDefaultConfig()
	{
		string url = LoginConfig.GetUserConfigJsonUrl();
		UnityWebRequest www = UnityWebRequest.Get(url);
		yield return www.SendWebRequest();
		if (www.isNetworkError || www.isHttpError)
		{
			GetComponent<PreloadDataScript>().ShowErrorConnectionPopup();
		}
		else
		{
			string defaultUserConfig = www.downloadHandler.text;
			LobbyManager.Instance.UserConfig = JsonUtility.FromJson<UserConfigEntity>(defaultUserConfig);
			LobbyManager.Instance.GameHighlightConfig = LobbyManager.Instance.UserConfig.game_highlight;
			LobbyManager.Instance.GameAutoJrConfig = LobbyManager.Instance.UserConfig.game_autojr;
		}
		yield return new WaitUntil(() => LobbyManager.Instance.UserConfig != null);
	}
}
