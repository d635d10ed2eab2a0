/*
 * Shows a maintenance message with a countdown seeded from MaintenanceConstant.TimeCountDown, one
 * decrement per real second, and loads "AwakeScene" once it reaches zero. If the seed is already
 * zero or less, the loop is skipped and the scene loads immediately.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class MaintenanceManager : MonoBehaviour {

	public Text tx_info;
	private long timeCountDown;
	private string msgInfo = "BelvoRo is under maintenance will be back in about {0} minutes.\nSorry for this inconvenience";
	// Use this for initialization
	void Start () {
		timeCountDown = MaintenanceConstant.TimeCountDown;
		onSetInfo (timeCountDown);
		StartCoroutine (countDownTime ());
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Text is only written while time remains, so at zero the last shown value stays.
	/// TimeSpan.Hours drops whole days: 90061 seconds shows as 01h:01m:01s.
	/// </summary>
	private void onSetInfo(long secondsLeft)
    {
        if(secondsLeft > 0)
        {
			System.TimeSpan t = System.TimeSpan.FromSeconds(secondsLeft);
			string timeText =string.Format("{0:D2}h:{1:D2}m:{2:D2}s", 
				t.Hours, 
				t.Minutes, 
				t.Seconds);
			string msg = string.Format (msgInfo, timeText);
            tx_info.text = msg;
        }
    }

    private IEnumerator countDownTime()
    {
		while (timeCountDown > 0)
		{
			// Real-time waiting keeps the countdown running even when Time.timeScale is 0.
			yield return new WaitForSecondsRealtime (1);
			timeCountDown --;
			onSetInfo (timeCountDown);
		}
		if (timeCountDown <= 0) {
			SceneManager.LoadScene ("AwakeScene");
		}
    }
}
