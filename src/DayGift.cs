/*
 * Visual state of one day slot, set by DailyLoginMain. highlight marks today, done shows the
 * received overlay, and isNot swaps between the normal and the bgNot background so exactly one of
 * them is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class DayGift : MonoBehaviour
{
    public Image bg;
    public Image bgNot;
    public GameObject panelDone;
    public Image imageHighlight;

    public Text textDay;
    public Text textChip;

    public void highlight(bool isHighlight)
    {
        imageHighlight.enabled = isHighlight;
    }

    public void done(bool isDone)
    {
        panelDone.SetActive(isDone);
    }

    public void isNot(bool isNot)
    {
        bgNot.gameObject.SetActive(isNot);
        bg.gameObject.SetActive(!isNot);
    }
}
