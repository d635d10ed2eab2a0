/*
 * A three-way selector that colours the chosen image white and the other two black, then reports
 * LEFT, CENTER or RIGHT to the registered callback. It is driven by index values from the UI.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SwitchPlayerNumberShanController : MonoBehaviour
{
    public enum Switch
    {
        LEFT,
        CENTER,
        RIGHT
    }

    public Image img_left;
    public Image img_center;
    public Image img_right;

    private Action<Switch> switchCallback;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onChangeSelect(int index)
    {
        // Until a callback is registered, nothing changes, not even the colours.
        if (switchCallback != null)
        {
            if (index == 1)
            {
                img_left.color = Color.black;
                img_center.color = Color.white;
                img_right.color = Color.black;
                switchCallback(Switch.CENTER);
            }
            else if (index == 2)
            {
                img_left.color = Color.black;
                img_center.color = Color.black;
                img_right.color = Color.white;
                switchCallback(Switch.RIGHT);
            }
            else
            {
                // Any index other than 1 or 2, including 0 and negative values, selects LEFT.
                img_left.color = Color.white;
                img_center.color = Color.black;
                img_right.color = Color.black;
                switchCallback(Switch.LEFT);
            }
        }
    }

    public void SetSwitchCallback(Action<Switch> callback)
    {
        switchCallback = callback;
    }
}
