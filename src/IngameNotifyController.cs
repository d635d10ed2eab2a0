/*
 * Shows a notice banner that slides in through the base panel transition and scrolls its text
 * leftward the requested number of times. It then slides out and destroys itself, so each instance
 * carries one notice.
 */
using Sfs2X;
using Sfs2X.Util;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IngameNotifyController : BasePanelTransition
{
	public GameObject contentPanel;
	public Text textNotity;

	bool isNotifyShowing = false;

	public float timeTakenDuringLerp = 1f;
	public float distanceToMove = 10f;
	Vector3 _originalContentPos;
	Vector3 _endPosition;
	float _timeStartedLerping;

	protected override Vector3 GetOriginalPos()
	{
		float height = panelBaseTransition.GetComponent<RectTransform> ().rect.height;
		// The start position sits 360 units above the panel height, while the shown position is
		// fixed at y 350.
		return new Vector3 (0, height + 360, 0);
	}

	protected override Vector3 GetDesPos()
	{
		float height = panelBaseTransition.GetComponent<RectTransform> ().rect.height;
		return new Vector3 (0, 350, 0);
	}

	protected override float GetSpeed()
	{
		return 0.5f;
	}

	protected override void OnStart()
	{      
        _originalContentPos = contentPanel.transform.localPosition;         
    }

	public void Show(string content, int repeat = 1)
	{
		// The callback starts the scroll only when the transition reports the panel as shown, and
		// records that state in isNotifyShowing.
		SetPanelShowingCallback (
			(bool isShow) => 
			{
				if(isShow)
				{
					StartCoroutine(StartShowNotify(content, repeat));
				}
				isNotifyShowing = isShow; 
			}
		);

		TogglePanel ();
	}

	IEnumerator StartShowNotify(string content, int repeat)
	{
		yield return new WaitForSecondsRealtime (0.5f);
		for (int i = 0; i < repeat; i++) 
		{
			yield return StartCoroutine (MoveLeftToRightContent (content));
		}

		TogglePanel ();
		yield return new WaitForSecondsRealtime (0.5f);
		Destroy (this.gameObject);
	}

    IEnumerator MoveLeftToRightContent(string content)
	{
		textNotity.text = content;

		// The travel distance adds the text width plus 40 to the panel width, so the text fully
		// leaves the panel on the left.
		float contentWidth = textNotity.preferredWidth + 40;
		float panelWidth = panelBaseTransition.GetComponent<RectTransform>().rect.width;
		float distance = contentWidth + panelWidth;

		Vector3 pos = _originalContentPos;

		_timeStartedLerping = Time.time;
        _endPosition = pos + Vector3.left * distance;
        while (true)
        {
            float timeSinceStarted = Time.time - _timeStartedLerping;
            float percentageComplete = timeSinceStarted / timeTakenDuringLerp;

			bool isOut = (contentPanel.transform.localPosition.x - 1 < _endPosition.x);

			if(isOut && percentageComplete >= 1)
			{
				break;
			}

			// The Lerp uses a fifth of the elapsed fraction. With timeTakenDuringLerp 1, the text
			// needs about 5 seconds to get within 1 unit of the end, which the break above
			// requires.
			contentPanel.transform.localPosition =Vector2.Lerp (_originalContentPos, _endPosition, percentageComplete * 0.2f);         
            yield return null;
        }
    }
}
