/*
 * Animates a sliding sound switch and saves its state in PlayerPrefs under "TVP.Music". Awake
 * works out the handle's two end positions from the sizes. Start places the handle and sets the
 * colour from the saved value. Switching raises a flag, so Update calls Toggle every frame. Toggle
 * blends colour and position using a shared progress value t. Once t passes 1, StopSwitching flips
 * isOn, saves it and fires onSoundClick.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ToggleSoundController : MonoBehaviour {

    public bool isOn = false;
    public Color onColorBg;

    public Color offColorBg;
    public Image toggleBgImage;
    public RectTransform toggle;

    public GameObject handle;
    RectTransform handleTransform;
    float handleSize;
    float onPosX;

    float offPosX;
    public float handleOffset;

    [Header("Callback")] 
    public UnityEvent onSoundClick;
	// Use this for initialization


	void Awake () {
        handleTransform = handle.GetComponent<RectTransform>();
        handleSize = handleTransform.sizeDelta.x;

        // The handle's centre stops handleOffset inside the toggle's edge. Example: toggle width
        // 100, handle width 40 and offset 5 give onPosX = 50 - 20 - 5 = 25, and offPosX = -25.
        float togglePosX = toggle.sizeDelta.x / 2;
	    onPosX = togglePosX - (handleSize / 2) - handleOffset;
        offPosX = onPosX * -1;
	}
	
    
    void Start()
    {
        // GetInt returns 0 for a key that was never saved, so on first launch 0 is compared
        // against SWITCH_ON like any stored value.
        if (PlayerPrefs.GetInt("TVP.Music") == ConstantData.SWITCH_ON)
        {
            isOn = true;
        }
        else
        {
            isOn = false;

        }
       
        if (isOn)
        {
            toggleBgImage.color = onColorBg;
            handleTransform.localPosition = new Vector3(onPosX, 0, 0);

        }
        else
        {
            toggleBgImage.color = offColorBg;
            handleTransform.localPosition = new Vector3(offPosX, 0, 0);

        }
    }
	
    // Update is called once per frame
    void Update () {
        // Switching sets this flag. Calling Switching again during an animation does not restart
        // it; the animation only ends when t passes 1.
        if (switching)
        {
            Toggle(isOn);
        }    
    }

    /// <summary>
    /// Persists isOn first and then invokes the callback, so listeners read the stored value that
    /// matches isOn.
    /// </summary>
    public void DoYourStaff()
    {
        if (isOn)
        {
            PlayerPrefs.SetInt("TVP.Music", ConstantData.SWITCH_ON);
        }
        else
        {
            PlayerPrefs.SetInt("TVP.Music", ConstantData.SWITCH_OFF);
        }
        onSoundClick.Invoke();
        
        
    }
    public  void  Switching()
    {
        switching = true;
    }
    public void Toggle(bool toggleStatus)
    {
        // The animation runs away from the current state. With isOn true, the colour goes from
        // onColorBg to offColorBg and the handle from onPosX to offPosX. isOn itself changes only
        // when the animation ends.
        if (toggleStatus)
        {
            toggleBgImage.color = SmoothColor(onColorBg, offColorBg);
            handleTransform.localPosition = SmoothMove(handle, onPosX, offPosX);
        }
        else
        {
            toggleBgImage.color = SmoothColor(offColorBg, onColorBg);
            handleTransform.localPosition = SmoothMove(handle, offPosX, onPosX);
        }
    }
    public float speed;
    /// <summary>
    /// Static, so every instance of this class shares one progress value. It is reset to 0 when an
    /// animation completes.
    /// </summary>
    static float t = 0.0f;
    private bool switching;

    private Vector3 SmoothMove(GameObject toggleHandle, float startPosX, float endPosX)
    {
        // SmoothColor also advances t before this call, so each Toggle call adds 2 × speed ×
        // deltaTime. At speed 1 and 60 frames per second, t passes 1 after about 31 frames.
        Vector3 position = new Vector3(Mathf.Lerp(startPosX, endPosX, t += speed * Time.deltaTime), 0, 0);
        StopSwitching();
        return position;
    }
    private Color SmoothColor(Color startCol, Color endCol)
    {
        Color lerpColor = Color.Lerp(startCol, endCol, t += speed * Time.deltaTime);
        return lerpColor;

    }
    private CanvasGroup Transparency(GameObject alphaObj, float startAlpha, float endAlpha)
    {
        CanvasGroup curAlpha = alphaObj.gameObject.GetComponent<CanvasGroup>();
        curAlpha.alpha = Mathf.Lerp(startAlpha, endAlpha, t += speed * Time.deltaTime);
        return curAlpha;
    }
    private void StopSwitching()
    {
        // Mathf.Lerp clamps t to 1, so on the last frame the handle sits exactly on its end
        // position before the flag clears.
        if (t > 1.0f)
        {
            switching = false;
            t = 0.0f;
            // Inverts isOn. DoYourStaff then saves the new value and notifies listeners.
            if (isOn)
            {
                isOn = false;
                DoYourStaff();
            }
            else
            {
                isOn = true;
                DoYourStaff();
            }
        }
    }
}
