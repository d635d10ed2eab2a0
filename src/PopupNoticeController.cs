/*
 * Shows a message popup. When it is closed, it runs once any callback set with SetEventCallback
 * and then clears it, so a later close does not run the callback again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class PopupNoticeController : MonoBehaviour
{
    public Animator animatorControll;
    public Text tx_msg;
    private Action popupCallback;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetEventCallback(Action callback)
    {
        // A new callback replaces any earlier one that has not run yet.
        popupCallback = callback;
    }

    public void onShowPopUp(string msg)
    {
        gameObject.SetActive(true);
        animatorControll.SetBool("isshow", true);
        tx_msg.text = msg;
    }

    public void onClickClosePopup()
    {
        gameObject.SetActive(false);
        animatorControll.SetBool("isshow", false);
        if (popupCallback != null)
        {
            popupCallback();
            popupCallback = null;
        }
    }
}
