/*
 * Represents one grouped chip button in the safe. It shows the chip's abbreviated value and an
 * "xN" count, and when pressed it reports SafeChipValue to the callback registered through
 * SetOnButtonClicked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SafeChipInScript : MonoBehaviour
{
  public Text textCount;
  public GameObject _chip;
  public long SafeChipValue { get; set; }
  private Action<long> buttonCallback;

  public void SetImageSprite(Sprite sprt)
  {
    _chip.GetComponent<Image>().sprite = sprt;
  }

  public void OnButtonSafeChipInClicked()
  {
    if (buttonCallback != null)
    {
      buttonCallback(this.SafeChipValue);
    }
  }

  public void SetChipValue(long value)
  {
    // The value label is the first child of the chip object.
    _chip.transform.GetChild(0).GetComponent<Text>().text = TextUtils.AbbreviateNumber(value);
  }

  public void SetSafeChipInCount(int count)
  {
    // A count of zero or below clears the label and makes the chip unclickable.
    if (count > 0)
    {
      textCount.text = string.Format("x{0}", count);
      if (_chip != null)
      {
        _chip.GetComponent<Button>().interactable = true;
      }
    }
    else
    {
      textCount.text = string.Empty;
      if (_chip != null)
      {
        _chip.GetComponent<Button>().interactable = false;
      }
    }
  }

  public void SetOnButtonClicked(Action<long> callback)
  {
    buttonCallback = callback;
  }
}
