/*
 * Lets the player choose how many chips to take out. Get parses the field and hands the count to
 * the callback from SetOnTakeOutCallback; Max only runs its own callback, which may fill the field
 * through SetInputFieldMoneyCount.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupTakeOutMoney : MonoBehaviour
{
  public InputField inputFieldMoneyCount;
  private Action<int> _callback;
  private Action buttonMaxCallback;
  
  public void SetOnTakeOutCallback(Action<int> callback)
  {
    _callback = callback;
  }

  public void OnButtonGetClicked()
  {
    if (inputFieldMoneyCount != null && !string.IsNullOrEmpty(inputFieldMoneyCount.text))
    {
      // The text must parse as an int; only emptiness is checked before parsing.
      int count = int.Parse(inputFieldMoneyCount.text);
      if (_callback != null)
      {
        // The field is cleared before the callback runs, so the next opening of the popup starts
        // empty.
        ResetInputFieldMoneyCount();
        _callback(count);
      }
    }
  }

  public void SetOnButtonMaxCallback(Action callback)
  {
    buttonMaxCallback = callback;
  }

  public void OnButtonMaxClicked()
  {
    if (buttonMaxCallback != null)
    {
      buttonMaxCallback();
    }
  }

  public void SetInputFieldMoneyCount(int count)
  {
    if (inputFieldMoneyCount != null)
    {
      inputFieldMoneyCount.text = count.ToString();
    }
  }

  public void ResetInputFieldMoneyCount()
  {
    if (inputFieldMoneyCount != null)
    {
      inputFieldMoneyCount.text = string.Empty;
    }
  }
}
