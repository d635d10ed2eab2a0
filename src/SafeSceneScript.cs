/*
 * Runs the safe screen over a SmartFox connection. Start registers the extension-response handler
 * and requests the safe contents. The reply is split into stored chips, grouped by value into
 * withdraw buttons, and deposit amounts, each shown as a deposit button, and both rows are
 * rebuilt. Deposit and withdraw buttons send their own extension requests, and a successful reply
 * to either triggers a fresh fetch, so the rows are redrawn from server data. Update pumps queued
 * SmartFox events and keeps scrolling the chip row while an arrow is held.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Util;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using System;
using System.Linq;

public class SafeSceneScript : MonoBehaviour
{
  private SmartFox sfs;
  public Text textSafeChipsValue;
  public GameObject panelCurrentChip;
  public Button buttonBuyChips;
  public GameObject chipInSafePrefab;
  public Transform transformSafeIn;
  public GameObject scrollViewChipsIn;
  public GameObject chipOutSafePrefab;
  public Transform transformSafeOut;
  public List<Sprite> spritesChip;
  /// <summary>
  /// Makes the first refresh set the safe total directly; later refreshes animate it from
  /// safeLastChip instead.
  /// </summary>
  private bool isFirstEnterScene = true;
  public GameObject panelLoading;
  /// <summary>
  /// The last safe total shown, used as the starting point of the next counting animation.
  /// </summary>
  private long safeLastChip;
  private long userLastChip;
  public GameObject ingameNotifyPrefab;
  public Transform canvasMain;
  public GameObject popupTakeOutMoney;
  public GameObject buttonArrowLeft;
  public GameObject buttonArrowRight;
  /// <summary>
  /// Set by pointer-down on an arrow and cleared in Update once the mouse button is released.
  /// </summary>
  private bool _isArrowLeft;
  private bool _isArrowRight;

  // Mapping chip value to sprite index
  private static readonly SortedDictionary<long, int> chipSpriteIndices = new SortedDictionary<long, int>
  {
        {1000, 0},
        {1000000, 1},
        {10000000, 2},
        {100000000, 3},
        {1000000000, 4},
        {10000000000, 5}
    };

  /// <summary>
  /// Walks the thresholds from largest to smallest, since SortedDictionary keeps keys ascending and
  /// the loop starts at the end. It returns the index of the first threshold the absolute value
  /// reaches. For example, 5,000,000 reaches 1,000,000 and gives 1, while 500 reaches none and
  /// falls back to 0.
  /// </summary>
  private int ChipSpriteIndex(float number)
  {
    for (int i = chipSpriteIndices.Count - 1; i >= 0; i--)
    {
      var element = chipSpriteIndices.ElementAt(i);
      if (Mathf.Abs(number) >= element.Key)
      {
        return element.Value;
      }
    }

    return 0;
  }

  // Use this for initialization
  void Awake()
  {
    // Without an initialized connection, control goes back to "AwakeScene" and sfs stays null.
    if (SmartFoxConnection.IsInitialized)
    {
      sfs = SmartFoxConnection.Connection;
    }
    else
    {
      SceneManager.LoadScene("AwakeScene");
      return;
    }
  }

  // Use this for initialization
  void Start()
  {
    // Listeners are registered before the request is sent, so the reply has a handler.
    RegisterSFSEvent();
    GetSafeData();
    // Pushes the current money value to GUI listeners straight away, before the safe data arrives.
    OnUpdateCurrentChip();
  }

  // Update is called once per frame
  void Update()
  {
    // As Unity is not thread safe, we process the queue of waiting Messages.
    if (sfs != null)
    {
      sfs.ProcessEvents();
    }

    if (_isArrowRight)
    {
      ScrollRight();
    }
    else if (_isArrowLeft)
    {
      ScrollLeft();
    }
  }

  // Register sfs event

  public void RegisterSFSEvent()
  {
    // Removes every listener left by earlier scenes so only this scene's handler receives
    // extension responses. ServerConnection then adds its connection listeners back.
    sfs.RemoveAllEventListeners();
    sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, HandleResponseEvent);
    ServerConnection.Instance.AddConnectionListener();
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
    }
  }

  private void OnUpdateCurrentChip()
  {
    GUIManager.Instance.NotifyGUIEvent(GUIEvent.GUI_USER_VARIABLE_UPDATE_MONEY, ServerConnection.Instance.GetMoney());
  }

  private void OnExtensionResponse(BaseEvent evt)
  {
    // "cmd" names the extension command and "params" carries its payload.
    string cmdType = (string)evt.Params["cmd"];
    ISFSObject dataObject = (SFSObject)evt.Params["params"];
    // Only the get-own-safe, send-to-myself, take-out and in-game notice commands are acted on
    // here.
    if (cmdType.Equals(ConstantData.EXT_SAFE_GET_FROM_MYSELF))
    {
      OnGetSafeDataFromMyself(dataObject);
    }
    else if (cmdType.Equals(ConstantData.EXT_SAFE_GET_FROM_FRIEND)) // Open Safe From Other User
    {
    }
    else if (cmdType.Equals(ConstantData.EXT_SAFE_SEND_TO_MYSELF))
    {
      // A successful deposit, like a successful take-out below, just re-fetches the whole safe.
      OnGetDataSendToMyself(dataObject);
    }
    else if (cmdType.Equals(ConstantData.EXT_SAFE_SEND_TO_FRIEND))// Send chips to friend
    {
    }
    else if (cmdType.Equals(ConstantData.EXT_SAFE_RECEIVE))
    {
    }
    else if (cmdType.Equals(ConstantData.EXT_SAFE_TAKE_OUT_MONEY))
    {
      OnGetDataTakeFromSafe(dataObject);
    }
    else if (cmdType.Equals(ConstantData.EXT_AUTO_NOTIFY_INGAME))
    {
      OnExtAutoNotifyIngame(dataObject);
    }
  }

  private void OnGetListSafePartition(ISFSObject dataObject)
  {
    int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
    if (errorCode == 0)
    {
      SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
    }
  }

  private void OnExtAutoNotifyIngame(ISFSObject dataObject)
  {
    int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
    if (errorCode == 0)
    {
      SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
      // Notices without a "content" string are ignored.
      if (data != null && data.ContainsKey("content"))
      {
        string content = data.GetUtfString("content");
        ShowNotify(content);
      }
    }
  }

  private void ShowNotify(string content)
  {
    GameObject notify = GameObject.Instantiate(ingameNotifyPrefab);
    notify.GetComponent<IngameNotifyController>().Show(content, 1);

    // Parented under the main canvas without keeping world position, so the notice lays out in
    // canvas space.
    notify.transform.SetParent(canvasMain, false);
  }

  // On button back clicked
  public void OnButtonBackClicked()
  {
    // Nothing happens when no previous scene is recorded.
    string previousScene = LobbyManager.Instance.GetPreviousScene();
    if (!string.IsNullOrEmpty(previousScene))
    {
      SceneLoader.LoadScene(previousScene);
    }
  }

  public void GetSafeData()
  {
    // The loading panel stays up until OnGetSafeDataFromMyself hides it.
    ShowLoading(true);
    if (sfs.IsConnected)
    {
      SFSObject request = new SFSObject();
      sfs.Send(new ExtensionRequest(ConstantData.EXT_SAFE_GET_FROM_MYSELF, request));
    }
  }

  private void OnGetSafeDataFromMyself(ISFSObject dataObject)
  {
    int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
    if (errorCode == 0)
    {
      SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
      // Both keys must be present; otherwise neither row is rebuilt, though loading is still
      // hidden.
      if (data != null && data.ContainsKey("listSafe") && data.ContainsKey("listSafePartition"))
      {
        Dictionary<long, List<long>> mapSafeChipsInData = new Dictionary<long, List<long>>();
        List<long> safeChipsOutData = new List<long>();
        SFSArray listSafe = (SFSArray)data.GetSFSArray("listSafe");
        SFSObject partition = (SFSObject)data.GetSFSObject("listSafePartition"); // Get safe partition
        if (listSafe != null && listSafe.Size() > 0)
        {
          for (int i = 0; i < listSafe.Size(); i++)
          {
            ISFSObject item = listSafe.GetSFSObject(i);
            if (item != null)
            {
              // Groups entries by amount. Values 1000, 1000 and 5,000,000 give {1000: [1000,
              // 1000], 5000000: [5000000]}, so each list's Count is how many chips of that value
              // are stored.
              long chipInValue = item.GetLong("money");
              if (mapSafeChipsInData.ContainsKey(chipInValue))
              {
                mapSafeChipsInData[chipInValue].Add(chipInValue);
              }
              else
              {
                List<long> lstChipIn = new List<long>();
                lstChipIn.Add(chipInValue);
                mapSafeChipsInData.Add(chipInValue, lstChipIn);
              }
            }
          }
        }

        if (partition != null && partition.ContainsKey("partitionArray")) // Add chips to safe Out list
        {
          // Each array element becomes one deposit button for that amount.
          long[] chipOutPartition = partition.GetLongArray("partitionArray");
          if (chipOutPartition.Length > 0)
          {
            safeChipsOutData.AddRange(chipOutPartition);
          }
        }
        // The deposit row is rebuilt first; UpdateSafeIn also recomputes and shows the totals.
        UpdateSafeOut(safeChipsOutData);
        UpdateSafeIn(mapSafeChipsInData);
      }
    }

    ShowLoading(false);
  }

  /// <summary>
  /// Destroy takes effect at the end of the frame, so the old children still count in
  /// transformSafeIn.childCount during this frame.
  /// </summary>
  private void UpdateSafeIn(Dictionary<long, List<long>> mapSafeChipsInData)
  {
    long safeChipValue = 0;
    int countChip = 0;
    foreach (Transform child in transformSafeIn)
    {
      GameObject.Destroy(child.gameObject);
    }
    // Groups are shown largest value first. With the example above, the total is 5,000,000×1 +
    // 1000×2 = 5,002,000, and countChip counts distinct values (2), not individual chips.
    foreach (var entry in mapSafeChipsInData.OrderByDescending(i => i.Key))
    {
      safeChipValue = safeChipValue + (entry.Key * entry.Value.Count);
      countChip = countChip + 1;
      GameObject safeChipInObj = GameObject.Instantiate(chipInSafePrefab);
      SafeChipInScript safeChipInScript = safeChipInObj.GetComponent<SafeChipInScript>();
      // The modulo keeps the index inside spritesChip when there are fewer sprites than
      // thresholds.
      int indexSprite = ChipSpriteIndex(entry.Key) % spritesChip.Count;
      safeChipInScript.SetImageSprite(spritesChip[indexSprite]);
      safeChipInScript.SetChipValue(entry.Key);
      safeChipInScript.SetSafeChipInCount(entry.Value.Count);
      safeChipInScript.SafeChipValue = entry.Key;
      // Each iteration's foreach variable is captured separately, so a click uses its own group's
      // value and count.
      safeChipInScript.SetOnButtonClicked((value) =>
      {
        // With several chips of this value, the popup asks how many to take; a single chip is
        // withdrawn at once with count 1.
        if (entry.Value.Count > 1)
        {
          popupTakeOutMoney.GetComponent<BasePanelTransition>().TogglePanel();
          popupTakeOutMoney.GetComponent<PopupTakeOutMoney>().SetOnTakeOutCallback((count) =>
          {
            // Counts outside 1 to the group's size are ignored, and the popup stays open.
            if (count <= entry.Value.Count && count > 0)
            {
              ShowLoading(true);
              SFSObject request = new SFSObject();
              request.PutLong("packageMoney", value);
              request.PutInt("count", count);
              sfs.Send(new ExtensionRequest(ConstantData.EXT_SAFE_TAKE_OUT_MONEY, request));
              // Toggling again closes the popup opened above.
              popupTakeOutMoney.GetComponent<BasePanelTransition>().TogglePanel();
            }
          });

          // Max fills in the group's full count.
          popupTakeOutMoney.GetComponent<PopupTakeOutMoney>().SetOnButtonMaxCallback(() =>
          {
            popupTakeOutMoney.GetComponent<PopupTakeOutMoney>().SetInputFieldMoneyCount(entry.Value.Count);
          });
        }
        else
        {
          SFSObject request = new SFSObject();
          request.PutLong("packageMoney", value);
          request.PutInt("count", 1);
          sfs.Send(new ExtensionRequest(ConstantData.EXT_SAFE_TAKE_OUT_MONEY, request));
        }
      });

      safeChipInObj.transform.SetParent(transformSafeIn, false);
    }

    // More than six distinct values get the right arrow; the left arrow is left as is until
    // ToogleShowHideButtonArrow updates it.
    if (countChip > 6)
    {
      buttonArrowRight.SetActive(true);
    }
    else
    {
      buttonArrowLeft.SetActive(false);
      buttonArrowRight.SetActive(false);
    }

    long userChipValue = (long)ServerConnection.Instance.GetMoney();
    if (isFirstEnterScene)
    {
      textSafeChipsValue.text = TextUtils.FormatChips(safeChipValue);
      // On first entry, the user's money is read from the SmartFox user variable "money", and the
      // current-chip panel is not touched.
      userLastChip = (long)sfs.MySelf.GetVariable("money").GetDoubleValue();
      safeLastChip = safeChipValue;
      isFirstEnterScene = false;
    }
    else
    {
      panelCurrentChip.GetComponent<CurrentChipScript>().UpdateChip(userChipValue);
      userLastChip = userChipValue;

      // SAFE
      StartCoroutine(UpdateTextChip(safeLastChip, safeChipValue, textSafeChipsValue));
      // Recorded at once, so a refresh arriving mid-animation starts its count from this new
      // total.
      safeLastChip = safeChipValue;
    }
  }

  /// <summary>
  /// Rebuilds the deposit row with one button per amount, in the order the server sent them.
  /// </summary>
  private void UpdateSafeOut(List<long> safeChipsOutData)
  {
    foreach (Transform child in transformSafeOut)
    {
      GameObject.Destroy(child.gameObject);
    }

    for (int i = 0; i < safeChipsOutData.Count; i++)
    {
      GameObject safeChipOutObj = GameObject.Instantiate(chipOutSafePrefab);
      SafeChipOutScript safeChipOutScript = safeChipOutObj.GetComponent<SafeChipOutScript>();
      safeChipOutScript.SetChipValue(safeChipsOutData[i]);
      safeChipOutScript.SafeChipValue = safeChipsOutData[i];
      int indexSprite = ChipSpriteIndex(safeChipsOutData[i]) % spritesChip.Count;
      safeChipOutScript.SetImageSprite(spritesChip[indexSprite]);

      safeChipOutScript.SetOnButtonClicked((value) =>
      {
        SFSObject request = new SFSObject();
        // The note embeds the amount, for example "Send To Safe 1000000".
        string note = string.Format("Send To Safe {0}", value);
        request.PutLong("amount", value);
        request.PutUtfString("note", note);
        sfs.Send(new ExtensionRequest(ConstantData.EXT_SAFE_SEND_TO_MYSELF, request));
      });

      safeChipOutObj.transform.SetParent(transformSafeOut, false);
    }
  }

  /// <summary>
  /// Counts the label from currentChip to targetChip over 20 frames. The step is the difference
  /// divided by 20 with integer division: going from 1000 to 1050 steps by 2 and reaches 1040, then
  /// the final assignment shows exactly 1050. A negative difference counts down.
  /// </summary>
  private IEnumerator UpdateTextChip(long currentChip, long targetChip, Text textChip)
  {
    int countChange = 20;
    int tmpChip = (int)((targetChip - currentChip) / countChange);
    long tmpCurChip = currentChip;
    while (countChange > 0)
    {
      tmpCurChip += tmpChip;
      textChip.text = TextUtils.FormatChips(tmpCurChip);
      countChange--;
      yield return new WaitForEndOfFrame();
    }

    textChip.text = TextUtils.FormatChips(targetChip);
  }

  private void OnGetDataSendToMyself(ISFSObject dataObject)
  {
    int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
    if (errorCode == 0)
    {
      GetSafeData();
    }
  }

  private void OnGetDataTakeFromSafe(ISFSObject dataObject)
  {
    int errorCode = dataObject.GetInt(ConstantData.EXT_ERROR_CODE);
    if (errorCode == 0)
    {
      GetSafeData();
    }
  }

  private void ShowLoading(bool isShow)
  {
    if (panelLoading != null)
    {
      panelLoading.GetComponent<LoadingController>().ShowLoading(isShow);
    }
  }

  /// <summary>
  /// Shows the left arrow once the row has scrolled past 5% from the left, and the right arrow
  /// while it is before 95%. Nothing changes with six or fewer chip groups.
  /// </summary>
  public void ToogleShowHideButtonArrow()
  {
    if (IsShowButtonArrow())
    {
      if (scrollViewChipsIn.GetComponent<ScrollRect>().horizontalNormalizedPosition > 0.05)
      {
        buttonArrowLeft.gameObject.SetActive(true);
      }
      else
      {
        buttonArrowLeft.gameObject.SetActive(false);
      }

      if (scrollViewChipsIn.GetComponent<ScrollRect>().horizontalNormalizedPosition < 0.95)
      {
        buttonArrowRight.gameObject.SetActive(true);
      }
      else
      {
        buttonArrowRight.gameObject.SetActive(false);
      }
    }
  }

  /// <summary>
  /// Uses the same six-item threshold as UpdateSafeIn, but counts child objects instead of distinct
  /// values.
  /// </summary>
  bool IsShowButtonArrow()
  {
    return transformSafeIn.childCount > 6;
  }

  private void ScrollLeft()
  {
    // While the arrow is held, the row moves by 0.05 of the normalized range each frame, so
    // crossing the whole row takes about 20 frames; releasing the mouse button stops it.
    if (Input.GetMouseButtonUp(0))
    {
      _isArrowLeft = false;
    }
    else
    {
      scrollViewChipsIn.GetComponent<ScrollRect>().horizontalNormalizedPosition -= 0.05f;
    }
  }

  private void ScrollRight()
  {
    if (Input.GetMouseButtonUp(0))
    {
      _isArrowRight = false;
    }
    else
    {
      scrollViewChipsIn.GetComponent<ScrollRect>().horizontalNormalizedPosition += 0.05f;
    }
  }

  /// <summary>
  /// Release is not reported here; ScrollLeft and ScrollRight detect it by polling the mouse in
  /// Update.
  /// </summary>
  public void OnPointerDownArrowLeft()
  {
    _isArrowLeft = true;
  }

  public void OnPointerDownArrowRight()
  {
    _isArrowRight = true;
  }
}
