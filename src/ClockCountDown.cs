/*
 * Counts leftTime down each frame, shows it as HH:MM:SS in the Text on the same object, and raises
 * FinishCountDown when it runs out; setting leftTime from outside starts a new countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ClockCountDown : MonoBehaviour {
    public int Hours;
    public int Minutes;
    public int Seconds;

    public Text textCountDown;
    public float leftTime;

	public UnityEvent FinishCountDown;

    bool isCountdowning;

    // Use this for initialization
    void Awake () {
		
        textCountDown = GetComponent<Text>();
        textCountDown.text = "00:00:00";
        leftTime = 0;
        isCountdowning = false;
    }
	
	// Update is called once per frame
	void Update () {
        if (leftTime > 0)
        {
            isCountdowning = true;

            leftTime -= Time.deltaTime;
            // Example: leftTime 3725.4 gives 1 hour, 125.4 / 60 floored to 2 minutes, and 125.4 %
            // 60 floored to 5 seconds, shown as 01:02:05.
            Hours = Mathf.FloorToInt(leftTime / 3600);
            Minutes = Mathf.FloorToInt((leftTime - Hours * 3600) / 60);
            Seconds = Mathf.FloorToInt((leftTime - Hours * 3600) % 60);
            // FinishCountDown fires once, on the frame leftTime crosses zero; after that the outer
            // test fails until leftTime is set again.
            if (leftTime > 0)
            {
                textCountDown.text = Hours.ToString("00") + ":" + Minutes.ToString("00") + ":" + Seconds.ToString("00");
            }
            else
            {
                textCountDown.text = "00:00:00";
                FinishCountDown.Invoke();
            }
        }
	}
}
