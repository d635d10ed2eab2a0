/*
 * Loads the data the lobby needs once a SmartFox connection exists, then moves to ListGameScene.
 * Start registers for extension responses and queues four step names; OnPreloadData runs them one
 * at a time by name, updating PreloadDataScript's progress before each. Each load step sends a
 * server request only when LobbyManager lacks that data, then waits until the matching response
 * handler fills LobbyManager. LobbyManager.Instance is thus the shared state between the request
 * coroutines and the event handlers, and a failed response shows PreloadDataScript's connection
 * error popup.
 */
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
	/// <summary>
	/// Names of IEnumerator methods on this class, run in list order by StartCoroutine(string);
	/// they must match the method names exactly.
	/// </summary>
	private List<string> coroutines = new List<string>();

	/// <summary>
	/// Starts at -1 so the first pre-increment in OnPreloadData selects index 0.
	/// </summary>
	private int _loadingIndex = -1;

	private SmartFox sfs;

	private Action<int> _onLoaded;

	private Action<bool> _onLoadingFinished;

	private bool _running;

	/// <summary>
	/// Set by the top VIP handler whether or not the server reported an error, so OnLoadTopVip can
	/// finish.
	/// </summary>
	private bool isHasResponseTopvip;

	private void Start()
	{
		if (SmartFoxConnection.IsInitialized)
		{
			sfs = SmartFoxConnection.Connection;
		}
		else
		{
			// Without an initialized connection the scene is replaced and nothing is registered or
			// loaded.
			SceneManager.LoadScene("AwakeScene");
			return;
		}
		// Sent before the listener is added here.
		ServerConnection.Instance.SendInitBuddyListRequest();
		RegisterSFS();
		// Order matters: the user config loads first, then profile, top VIPs and the game list.
		coroutines.Add("OnLoadDefaultConfig");
		coroutines.Add("OnLoadProfile");
		coroutines.Add("OnLoadTopVip");
		coroutines.Add("OnLoadGame");
		StartLoading(delegate
		{
		}, delegate(bool finished)
		{
			// Only a true result moves on; OnPreloadData never reports false, it just stops on a
			// lost connection.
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
		string cmd = (string)evt.Params["cmd"];
		SFSObject dataObject = (SFSObject)evt.Params["params"];
		// Commands not matched below are ignored.
		if (cmd.Equals(ConstantData.EXT_TOP_VIP))
		{
			OnExtGetListTopVip(dataObject);
		}
		else if (cmd.Equals(ConstantData.GET_LISTGAME))
		{
			OnExtGetListGame(dataObject);
		}
		else if (cmd.Equals(ConstantData.EXT_BOMMAU_GET_ENABLE_CHANEL))
		{
			OnExtGetBomMauChanel(dataObject);
		}
		else if (cmd.Equals(ConstantData.EXT_BOMMAU_GET_LIST))
		{
			OnExtGetBomMau(dataObject);
		}
		else if (cmd.Equals(ConstantData.GET_PROFILE_CMD))
		{
			OnExtGetProfile(dataObject);
		}
		else if (cmd.Equals("getReqBuddy"))
		{
			OnExtGetReqBuddy(dataObject);
		}
	}

	private void OnExtGetReqBuddy(SFSObject dataObject)
	{
		// Raises the new-buddy notice only for a non-empty request list; nothing here sets it back
		// to false.
		int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
		if (errorCode == 0)
		{
			SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
			if (data.ContainsKey("listReqFriend"))
			{
				SFSArray listReqFriend = (SFSArray)data.GetSFSArray("listReqFriend");
				if (listReqFriend != null && listReqFriend.Size() > 0)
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
			SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
			UserProfileEntity userProfileEntity = new UserProfileEntity();
			// Each field is copied only when its key is present; absent keys leave the
			// UserProfileEntity defaults.
			if (data.ContainsKey(UserDef.USER_ID_VARIABLE))
			{
				userProfileEntity.userId = data.GetInt(UserDef.USER_ID_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_AVATAR_VARIABLE))
			{
				userProfileEntity.avatar = data.GetUtfString(UserDef.USER_AVATAR_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_AVATAR_TYPE_VARIABLE))
			{
				userProfileEntity.avatarType = data.GetInt(UserDef.USER_AVATAR_TYPE_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_VIP_VARIABLE))
			{
				userProfileEntity.vip = data.GetInt(UserDef.USER_VIP_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_IS_FREE_UPDATE_NAME_VARIABLE))
			{
				userProfileEntity.isFreeUpdateName = data.GetBool(UserDef.USER_IS_FREE_UPDATE_NAME_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_FULL_NAME_VARIABLE))
			{
				userProfileEntity.fullName = data.GetUtfString(UserDef.USER_FULL_NAME_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_MONEY_VARIABLE))
			{
				userProfileEntity.money = data.GetLong(UserDef.USER_MONEY_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_VIP_POINT_VARIABLE))
			{
				userProfileEntity.vipPoint = data.GetLong(UserDef.USER_VIP_POINT_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_NEXT_POINT_VARIABLE))
			{
				userProfileEntity.nextPoint = data.GetLong(UserDef.USER_NEXT_POINT_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_REWARDS_NUMBER_VARIABLE))
			{
				userProfileEntity.rewardsNumber = data.GetInt(UserDef.USER_REWARDS_NUMBER_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_INBOX_NUMBER_VARIABLE))
			{
				userProfileEntity.inboxNumber = data.GetInt(UserDef.USER_INBOX_NUMBER_VARIABLE);
			}
			if (data.ContainsKey(UserDef.USER_INBOX_LAST_LOGIN_DAY))
			{
				userProfileEntity.lastLoginDay = data.GetUtfString(UserDef.USER_INBOX_LAST_LOGIN_DAY);
			}
			if (data.ContainsKey(UserDef.USER_INBOX_LAST_PAY_DAY))
			{
				userProfileEntity.lastPayDay = data.GetUtfString(UserDef.USER_INBOX_LAST_PAY_DAY);
			}
			if (data.ContainsKey(UserDef.USER_INBOX_USERNAME))
			{
				userProfileEntity.userName = data.GetUtfString(UserDef.USER_INBOX_USERNAME);
			}
			if (data.ContainsKey(UserDef.USER_INBOX_AMOUNT_PAY))
			{
				userProfileEntity.amountPay = data.GetLong(UserDef.USER_INBOX_AMOUNT_PAY);
			}
			// The country code and VAP values are only logged, not stored.
			if (data.ContainsKey(UserDef.USER_COUNTRY_CODE))
			{
				Debug.Log("USER_COUNTRY_CODE");
			}
			if (data.ContainsKey(UserDef.USER_VAP))
			{
				Debug.Log("USER_VAP");
			}
			Dictionary<string, string> tags = new Dictionary<string, string>();
			tags.Add("userid", userProfileEntity.userId + string.Empty);
			OneSignalController.Instance.sendTagOneSignal(userProfileEntity);
			// Assigning the profile is what releases the WaitUntil in OnLoadProfile.
			LobbyManager.Instance.UserProfile = userProfileEntity;
			LobbyManager.Instance.IsShowChangeName = false;
		}
		else
		{
			// On a server error UserProfile stays null, so OnLoadProfile keeps waiting behind the
			// popup.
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
			SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
			if (data != null && data.ContainsKey("ret"))
			{
				SFSArray channels = (SFSArray)data.GetSFSArray("ret");
				if (channels != null)
				{
					for (int i = 0; i < channels.Size(); i++)
					{
						int channel = channels.GetInt(i);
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
			SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
			if (data != null && data.ContainsKey("games"))
			{
				SFSArray games = (SFSArray)data.GetSFSArray("games");
				if (games != null)
				{
					for (int i = 0; i < games.Size(); i++)
					{
						string game = games.GetUtfString(i);
						// Each game name is passed to LobbyManager one at a time; OnLoadGame
						// completes once at least one has been added.
						LobbyManager.Instance.SetGames(game);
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
			SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
			if (data != null && data.ContainsKey("lVip"))
			{
				SFSArray topVips = (SFSArray)data.GetSFSArray("lVip");
				if (topVips != null)
				{
					for (int i = 0; i < topVips.Size(); i++)
					{
						ISFSObject vipData = topVips.GetSFSObject(i);
						TopVipEntity item = TopVipEntity.Create(vipData);
						LobbyManager.Instance.SetTopVipItem(item);
					}
				}
			}
		}
		// Set outside the error check so even a failed or empty reply ends the OnLoadTopVip wait.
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
		// Checked again before every step, so a dropped connection stops the chain without calling
		// the finished callback.
		if (sfs == null || !sfs.IsConnected)
		{
			GetComponent<PreloadDataScript>().ShowErrorConnectionPopup();
			yield break;
		}
		// After the last step the index equals Count: progress is forced to 100, one fixed update
		// is awaited, then the finish callback runs.
		if (++_loadingIndex == coroutines.Count)
		{
			GetComponent<PreloadDataScript>().loadingPercent = 100f;
			yield return new WaitForFixedUpdate();
			if (_onLoadingFinished != null)
			{
				_onLoadingFinished(true);
			}
			yield break;
		}
		// Integer math before the float conversion: with 4 steps, index 1 gives 100/4 = 25 and
		// index 3 gives 75; with 3 steps, index 1 gives 33, not 33.33.
		float loadingPercent = _loadingIndex * 100 / coroutines.Count;
		GetComponent<PreloadDataScript>().loadingPercent = loadingPercent;
		yield return new WaitForFixedUpdate();
		// Runs the step by name and waits for it to finish before reporting the index and
		// recursing.
		yield return StartCoroutine(coroutines[_loadingIndex]);
		if (_onLoaded != null)
		{
			_onLoaded(_loadingIndex);
		}
		// Recurses for the next step, so each step nests one coroutine deeper.
		yield return StartCoroutine(OnPreloadData());
	}

	private IEnumerator OnLoadTopVip()
	{
		// Skips the request when VIP items are already cached, for example on a second visit to
		// this scene.
		if (LobbyManager.Instance.TopVipItems.Count == 0)
		{
			SFSObject param = new SFSObject();
			sfs.Send(new ExtensionRequest(ConstantData.EXT_TOP_VIP, param));
		}
		// Either the response flag or already cached items end the wait.
		yield return new WaitUntil(() => isHasResponseTopvip == true || LobbyManager.Instance.TopVipItems.Count > 0);
	}

	private IEnumerator OnLoadGame()
	{
		if (LobbyManager.Instance.Games.Count == 0)
		{
			SFSObject data = new SFSObject();
			sfs.Send(new ExtensionRequest(ConstantData.GET_LISTGAME, data));
		}
		// Finishes only when the game list is non-empty; an empty reply or an error reply keeps
		// this step waiting.
		yield return new WaitUntil(() => LobbyManager.Instance.Games.Count > 0);
	}

	private IEnumerator OnLoadProfile()
	{
		if (LobbyManager.Instance.UserProfile == null)
		{
			SFSObject data = new SFSObject();
			// Both requests share one empty parameter object; only the profile reply ends this
			// step's wait.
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
		// On failure the popup is shown but UserConfig is not set, so the WaitUntil below keeps
		// the chain waiting.
		if (www.isNetworkError || www.isHttpError)
		{
			GetComponent<PreloadDataScript>().ShowErrorConnectionPopup();
		}
		else
		{
			string defaultUserConfig = www.downloadHandler.text;
			// Parses the downloaded JSON with JsonUtility, then copies the highlight and auto-join
			// sections into LobbyManager for direct access.
			LobbyManager.Instance.UserConfig = JsonUtility.FromJson<UserConfigEntity>(defaultUserConfig);
			LobbyManager.Instance.GameHighlightConfig = LobbyManager.Instance.UserConfig.game_highlight;
			LobbyManager.Instance.GameAutoJrConfig = LobbyManager.Instance.UserConfig.game_autojr;
		}
		yield return new WaitUntil(() => LobbyManager.Instance.UserConfig != null);
	}
}
