/*
 * Represents a button for depositing a fixed amount. It writes the abbreviated value to the chip's
 * first child label and, when pressed, passes SafeChipValue to the callback set by
 * SetOnButtonClicked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SafeChipOutScript : MonoBehaviour
{
  public GameObject _chip;
  private Action<long> buttonCallback;
  public long SafeChipValue { get; set; }

  public void OnButtonClicked()
  {
    if (buttonCallback != null)
    {
      buttonCallback(this.SafeChipValue);
    }
  }

  public void SetOnButtonClicked(Action<long> callback)
  {
    buttonCallback = callback;
  }

  public void SetImageSprite(Sprite sprt)
  {
    _chip.GetComponent<Image>().sprite = sprt;
  }

  public void SetChipValue(long value)
  {
    _chip.transform.GetChild(0).GetComponent<Text>().text = TextUtils.AbbreviateNumber(value);
  }
}
