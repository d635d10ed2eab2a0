/*
 * Drives a settings panel that refreshes each time its panel transition reports it is shown:
 * OnShow restores the sound switch from PlayerPrefs, rebuilds the language dropdown with the
 * current language at index 0, and shows the user ID. Picking another language opens a
 * confirmation popup. OK stores the new language key and reloads "AwakeScene"; Cancel snaps the
 * dropdown back to index 0. Logout runs an optional caller callback and then sends a SmartFox
 * logout request. A separate index-callback path (InitDropdownLanguage, OnValueChanged,
 * SetValueWithoutFiringAction) works on the same dropdown apart from the popup flow.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;

public class PanelSettingController : MonoBehaviour
{
  public Text textID;
  public GameObject buttonLogout;
  public GameObject switchSound;
  public GameObject panelSetting;
  public Dropdown dropdownLanguage;
  public GameObject gameObjectPopup;
  private string currentLanguage;
  private Action logoutCallback;
  private Action<int> _action;
  private bool _isInitialized;
  /// <summary>
  /// Set by the popup's Cancel branch so that the dropdown change caused by resetting to index 0
  /// skips opening a second popup; OnLanguageChanged clears it again at its end.
  /// </summary>
  private bool isCancel;

  private void Start()
  {
    panelSetting.GetComponent<BasePanelTransition>().SetPanelShowingCallback((isShowing) =>
    {
      OnSettingShowing(isShowing);
    });
  }

  /// <summary>
  /// Hide events arrive with false and are ignored, so only showing the panel refreshes its
  /// contents.
  /// </summary>
  private void OnSettingShowing(bool isShowing)
  {
    if (isShowing)
    {
      OnShow();
    }
  }

  private void OnLoadLanguage()
  {
    List<string> values = GetListLanguage();
    // An empty list means the map is null or lacks the stored key; in that case the existing
    // options are kept unchanged.
    if (values.Count > 0)
    {
      dropdownLanguage.options.Clear();
      dropdownLanguage.AddOptions(values);
    }
  }

  private List<string> GetListLanguage()
  {
    List<string> values = new List<string>();
    // Falls back to "en" when no language has been stored yet.
    string systemLanguage = PlayerPrefs.GetString("SELRILIA.systemLanguage", "en");
    if (TextLanguageManager.MapLanguageGame != null && TextLanguageManager.MapLanguageGame.ContainsKey(systemLanguage))
    {
      currentLanguage = TextLanguageManager.MapLanguageGame[systemLanguage];
      // The current language is placed first so index 0 always means "keep the current language";
      // the Cancel branch of OnLanguageChanged relies on this to restore the selection.
      values.Add(TextLanguageManager.MapLanguageGame[systemLanguage]);
      foreach (KeyValuePair<string, string> item in TextLanguageManager.MapLanguageGame)
      {
        if (!item.Key.Equals(systemLanguage))
        {
          values.Add(item.Value);
        }
      }
    }
    return values;
  }

  public void SetOnSwitchSoundChanged(bool isOn)
  {
    // Converts the switch state to the stored on/off constant and also mirrors it into
    // LobbyManager.HasSound, so the running lobby sees the change immediately.
    int val = ConstantData.SWITCH_OFF;
    if (isOn)
    {
      val = ConstantData.SWITCH_ON;
    }

    PlayerPrefs.SetInt("SELRILIA.Music", val);
    if (val == ConstantData.SWITCH_ON)
    {
      LobbyManager.Instance.HasSound = true;
    }
    else
    {
      LobbyManager.Instance.HasSound = false;
    }
  }

  public void SetOnSwitchMusicChanged(bool isOn)
  {
    int val = ConstantData.SWITCH_OFF;
    if (isOn)
    {
      val = ConstantData.SWITCH_ON;
    }

    PlayerPrefs.SetInt("SELRILIA.Music", val);
  }

  // Set switch position
  public void SetCustomSwitchState(GameObject customSwitch, int value)
  {
    CustomSwitchScript customSwitchScript = customSwitch.GetComponent<CustomSwitchScript>();
    if (customSwitchScript != null)
    {
      // Any positive stored value shows the switch as on; zero or below shows it as off.
      if (value > 0)
      {
        customSwitchScript.SwitchState(true);
      }
      else
      {
        customSwitchScript.SwitchState(false);
      }
    }
  }

  IEnumerator AnimationMove(GameObject obj, Vector3 posDes, float speed)
  {
    float time = 0;
    while (time <= 1)
    {
      time = time + Time.deltaTime;
      Vector3 pos = Vector3.Lerp(obj.transform.localPosition, posDes, speed * time);
      obj.transform.localPosition = pos;
      yield return new WaitForEndOfFrame();
    }
  }

  /// <summary>
  /// Runs for every dropdown change, including the programmatic reset to index 0 done by Cancel.
  /// </summary>
  public void OnLanguageChanged(int index)
  {
    if (!isCancel)
    {
      currentLanguage = dropdownLanguage.options[index].text;
      // Maps the chosen display name back to its key; an unmatched name yields "en".
      string keyLanguage = GetKeyByValue(TextLanguageManager.MapLanguageGame, currentLanguage);
      GameObject popup = GameObject.Instantiate(gameObjectPopup);
      popup.GetComponent<PopupCommonScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
      // The message key is built from the upper-cased language key, for example "vi" gives
      // "POPUP_MSG_CHANGE_LANGUAGE_VI". TEXT_MSG_CHANGE_LANGUAGE and the chosen display name are
      // passed along with it.
      popup.GetComponent<PopupCommonScript>().SetMessageWithFormat("POPUP_MSG_CHANGE_LANGUAGE_" + keyLanguage.ToUpper(), TextDefined.TEXT_MSG_CHANGE_LANGUAGE, dropdownLanguage.options[index].text);
      popup.GetComponent<PopupCommonScript>().SetNegativeLabel("CANCEL");
      popup.GetComponent<PopupCommonScript>().SetPositiveLabel("OK");
      popup.GetComponent<PopupCommonScript>().SetEventCallback((evtType) =>
      {
        switch (evtType)
        {
          case PopupCommonScript.EventType.NEGATIVE:
            // The flag is raised before the value changes, so the nested OnLanguageChanged call
            // for index 0 skips the popup. The reset at the end of that call then clears the flag.
            isCancel = true;
            dropdownLanguage.value = 0;
            Destroy(popup);
            break;
          case PopupCommonScript.EventType.POSITIVE:
            // Single load mode unloads the current scene, popup included, which is why this branch
            // has no Destroy.
            PlayerPrefs.SetString("SELRILIA.systemLanguage", keyLanguage);
            UnityEngine.SceneManagement.SceneManager.LoadScene("AwakeScene", UnityEngine.SceneManagement.LoadSceneMode.Single);
            break;
          default:
            break;
        }
      });

      // Passing false keeps the popup's prefab layout relative to the settings panel instead of
      // its world position.
      popup.transform.SetParent(panelSetting.transform, false);
    }

    // Reached on every call, so a raised cancel flag suppresses at most one change.
    isCancel = false;
  }

  public void OnButtonLogoutClicked()
  {
    // Without a SmartFox client nothing happens, and the logout callback is not run either.
    if (ServerConnection.Instance.sfs != null)
    {
      if (logoutCallback != null)
      {
        logoutCallback.Invoke();
      }

      // The listener is attached just before sending, so ServerConnection.OnLogout receives the
      // server's reply.
      ServerConnection.Instance.sfs.AddEventListener(Sfs2X.Core.SFSEvent.LOGOUT, ServerConnection.Instance.OnLogout);
      ServerConnection.Instance.sfs.Send(new Sfs2X.Requests.LogoutRequest());
    }
  }

  private string GetKeyByValue(Dictionary<string, string> dict, string value)
  {
    if (dict != null && !string.IsNullOrEmpty(value))
    {
      foreach (KeyValuePair<string, string> kvp in dict)
      {
        if (kvp.Value.Equals(value))
        {
          return kvp.Key;
        }
      }
    }

    // Returned when the dictionary is null, the value is empty, or no entry has that display name.
    // With duplicate display names, the first match in enumeration order wins.
    return "en";
  }

  public void OnButtonPopupOkClicked()
  {
    // Has the same effect as the popup's OK branch, using whatever currentLanguage was last set by
    // OnShow or OnLanguageChanged.
    string keyLanguage = GetKeyByValue(TextLanguageManager.MapLanguageGame, currentLanguage);
    PlayerPrefs.SetString("SELRILIA.systemLanguage", keyLanguage);
    UnityEngine.SceneManagement.SceneManager.LoadScene("AwakeScene", UnityEngine.SceneManagement.LoadSceneMode.Single);
  }

  public void SetLogoutCallback(Action callback)
  {
    logoutCallback = callback;
  }

  protected void OnShow()
  {
    // With nothing stored, the switch defaults to on.
    SetCustomSwitchState(switchSound, PlayerPrefs.GetInt("SELRILIA.Music", ConstantData.SWITCH_ON));
    switchSound.GetComponent<CustomSwitchScript>().SetOnSwitchChanged((isOn) =>
    {
      SetOnSwitchSoundChanged(isOn);
    });

    OnLoadLanguage();
    textID.text = string.Format("{0}", ServerConnection.Instance.GetUserID());
  }

  /// <summary>
  /// Until this runs, OnValueChanged does nothing, because _isInitialized stays false.
  /// </summary>
  public void InitDropdownLanguage(int initialValue, List<string> dropdownOptions, Action<int> action)
  {
    _action = action;

    dropdownLanguage.options.Clear();
    dropdownLanguage.AddOptions(dropdownOptions);
    dropdownLanguage.value = initialValue;

    _isInitialized = true;
  }

  public void OnValueChanged()
  {
    if (!_isInitialized || _action == null) return;

    _action(dropdownLanguage.value);
  }

  /// <summary>
  /// The Dropdown.value setter raises the change event at once. While _action is null,
  /// OnValueChanged returns early, and the saved action is restored afterwards.
  /// </summary>
  public void SetValueWithoutFiringAction(int value)
  {
    // Temporarily preserve action
    var action = _action;
    _action = null;
    dropdownLanguage.value = value;
    _action = action;
  }

  public int GetValue()
  {
    return dropdownLanguage.value;
  }
}
