/*
 * An animated on/off switch whose handle slides between two x positions while its colour blends.
 * Awake works out those end positions; SwitchState snaps straight to a state without animating.
 * Switching starts the animation, and Update then calls Toggle every frame. StopSwitching ends it
 * once the progress t passes 1, flips IsOn and passes the new state to the callback. A half-second
 * lockout ignores repeated clicks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CustomSwitchScript : MonoBehaviour
{
    public Color colorSwitcherOn;
    public Color colorSwitcherOff;

    public GameObject switchObject;
    public Image imageBackground;
    public GameObject switcherObject;

    public float handleOffset;
    private float onPosX;
    private float offPosX;
    public float speed;
    /// <summary>
    /// t is static, so every instance of the switch shares one progress value.
    /// </summary>
    private static float t;
    bool switching;
    public bool IsOn { get; set; }

    private Action<bool> switchCallback;

    private bool canClicked = true;

    void Awake()
    {
        float switchWidth = switchObject.GetComponent<RectTransform>().rect.width;
        float switchPivotPosX = switchObject.GetComponent<RectTransform>().pivot.x;
        float switcherWidth = switcherObject.GetComponent<RectTransform>().rect.width;
        // For example, a switch 100 wide with pivot 0.5, a handle 40 wide and an offset of 5
        // gives onPosX = 50 - 20 - 5 = 25 and offPosX = -50 + 20 + 5 = -25.
        onPosX = (1f - switchPivotPosX) * switchWidth - switcherWidth / 2f - handleOffset;
        offPosX = -(switchPivotPosX * switchWidth) + switcherWidth / 2f + handleOffset;
    }

    public void SwitchState(bool isOn)
    {
        if (isOn)
        {
            switcherObject.GetComponent<Image>().color = colorSwitcherOn;
            switcherObject.transform.localPosition = new Vector3(onPosX, 0, 0);
        }
        else
        {
            switcherObject.GetComponent<Image>().color = colorSwitcherOff;
            switcherObject.transform.localPosition = new Vector3(offPosX, 0, 0);
        }
        IsOn = isOn;
    }

    void Update()
    {
        if (switching)
            Toggle(IsOn);
    }

    public void Toggle(bool toggleStatus)
    {
        // The handle always animates away from the current state, so when IsOn is true it moves
        // from the on position toward the off position.
        if (toggleStatus)
        {
            // SmoothColor and SmoothMove each add speed times deltaTime to t, so t advances twice
            // that amount per frame.
            switcherObject.GetComponent<Image>().color = SmoothColor(colorSwitcherOn, colorSwitcherOff);
            switcherObject.transform.localPosition = SmoothMove(switcherObject, onPosX, offPosX);
        }
        else
        {
            switcherObject.GetComponent<Image>().color = SmoothColor(colorSwitcherOff, colorSwitcherOn);
            switcherObject.transform.localPosition = SmoothMove(switcherObject, offPosX, onPosX);
        }
    }

    private Vector3 SmoothMove(GameObject toggleHandle, float startPosX, float endPosX)
    {
        Vector3 localPos = new Vector3(Mathf.Lerp(startPosX, endPosX, t += speed * Time.deltaTime), 0, 0);
        // The end check runs right after t has been advanced, inside the same frame.
        StopSwitching();
        return localPos;
    }

    private Color SmoothColor(Color startCol, Color endCol)
    {
        return Color.Lerp(startCol, endCol, t += speed * Time.deltaTime);
    }

    private CanvasGroup Transparency(GameObject alphaObj, float startAlpha, float endAlpha)
    {
        CanvasGroup canvas = alphaObj.gameObject.GetComponent<CanvasGroup>();

        canvas.alpha = Mathf.Lerp(startAlpha, endAlpha, t += speed * Time.deltaTime);
        return canvas;
    }

    void StopSwitching()
    {
        bool isOn = true;

        // When t passes 1 the animation stops and t is reset to 0, ready for the next switch.
        if (t > 1.0f)
        {
            switching = false;
            t = 0.0f;
            // Whichever branch runs, the net effect is to invert IsOn.
            if (IsOn != isOn)
            {
                if (IsOn)
                    IsOn = false;
                else
                    IsOn = true;
            }
            else
                IsOn = false;
            if (switchCallback != null) switchCallback(IsOn);
        }
    }

    public void Switching()
    {
        if (canClicked)
        {
            // Clicks are ignored until WaitToReTouch re-enables them 0.5 seconds later.
            canClicked = false;
            switching = true;
            StartCoroutine(WaitToReTouch());
        }

    }

    IEnumerator WaitToReTouch()
    {
        yield return new WaitForSeconds(0.5f);
        canClicked = true;
    }

    public void SetOnSwitchChanged(Action<bool> callback)
    {
        switchCallback = callback;
    }
}
