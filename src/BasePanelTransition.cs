/*
 * Slides a UI panel between a hidden position and a shown position, with subclasses able to
 * override the positions, speed, target panel and show/hide hooks. Start parks the panel at
 * GetOriginalPos, which is (0, 750, 0) unless overridden. TogglePanel flips between OnShowPanel
 * and OnHidePanel and then locks further toggles for half a second. Each flip cancels the running
 * move coroutine before starting a new one, runs the OnShow or OnHide hook, and reports the new
 * IsShowing value to panelShowingcallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BasePanelTransition : MonoBehaviour
{
	public GameObject panelBaseTransition;
	private static readonly float TRANSITION_SPEED = 1.5f;
	IEnumerator animationMovePanel;

	public Action<bool> panelShowingcallback;

	bool isCanToggle = true;
	// Use this for initialization
	void Start ()
	{
		// Bringing the panel to the last sibling makes it draw above the other children of its
		// parent.
		this.GetPanel().transform.localPosition = this.GetOriginalPos();
        this.GetPanel().transform.SetAsLastSibling();
        this.OnStart();
	}
	
	// Update is called once per frame
	void Update ()
	{
		this.OnUpdate();
	}

	protected virtual void OnStart()
	{
	}

	protected virtual void OnUpdate()
	{
	}

	protected virtual void OnShow()
	{
	}

	protected virtual void OnHide()
	{
	}

	protected virtual string GetTitle() 
	{
		return string.Empty;
	}

	protected virtual float GetSpeed()
	{
		return TRANSITION_SPEED;
	}

	bool IsShowing { get; set; }

	protected virtual Vector3 GetOriginalPos()
	{
		return new Vector3 (0, 750, 0);
	}

	protected virtual Vector3 GetDesPos()
	{
		return Vector3.zero;
	}

	protected virtual GameObject GetPanel()
	{
        return panelBaseTransition;
	}

	/// <summary>
	/// Each frame this lerps from the panel's current position rather than a fixed start, so the
	/// motion eases out. With the default speed 1.5, a time of 0.1 covers 15% of the remaining gap.
	/// Once time passes about 0.67 the factor is clamped at 1 and the panel sits on posDes until
	/// the loop ends, about one second in.
	/// </summary>
	IEnumerator AnimationMovePanel(Vector3 posDes)
	{
		float time = 0f;
		while (time <= 1) 
		{
			time += Time.deltaTime;
			Vector3 pos = Vector3.Lerp(GetPanel().transform.localPosition, posDes, GetSpeed() * time);
			GetPanel().transform.localPosition = pos;
			yield return new WaitForEndOfFrame();
		}
	}

	protected IEnumerator AnimationMove(GameObject obj, Vector3 posDes, float speed)
	{
		float time = 0f;
		while (time <= 1) 
		{
			time += Time.deltaTime;
			Vector3 pos = Vector3.Lerp(obj.transform.localPosition, posDes, speed * time);
			obj.transform.localPosition = pos;
			yield return new WaitForEndOfFrame();
		}
	}

	void OnShowPanel()
	{
		// Stopping the previous move first keeps two coroutines from writing the position on
		// alternate frames when a toggle lands mid-slide.
		if (animationMovePanel != null)
		{
			StopCoroutine(animationMovePanel);
		}
		animationMovePanel = AnimationMovePanel(this.GetDesPos());
		StartCoroutine(animationMovePanel);

		this.IsShowing = true;
		this.OnShow();
		if (this.panelShowingcallback != null)
		{
			this.panelShowingcallback(this.IsShowing);
		}
	}

	void OnHidePanel()
	{
		if (animationMovePanel != null)
		{
			StopCoroutine(animationMovePanel);
		}
		this.IsShowing = false;
		animationMovePanel = AnimationMovePanel(this.GetOriginalPos());
		StartCoroutine(animationMovePanel);

		this.OnHide();
		if (this.panelShowingcallback != null)
		{
			this.panelShowingcallback(this.IsShowing);
		}
	}

	/// <summary>
	/// The flip happens at once, and isCanToggle is only restored after 0.5 seconds of scaled time,
	/// so TogglePanel calls in that window are dropped.
	/// </summary>
	IEnumerator WaitToReToggle()
	{
		if (!this.IsShowing)
		{
			this.OnShowPanel();
		}
		else
		{
			this.OnHidePanel();
		}
		
		yield return new WaitForSeconds(0.5f);
		isCanToggle = true;
	}

	public void TogglePanel()
	{
		if (isCanToggle)
		{
			isCanToggle = false;
			StartCoroutine(WaitToReToggle());
		}
	}

	/// <summary>
	/// Assigning here replaces any callback set earlier.
	/// </summary>
	public void SetPanelShowingCallback(Action<bool> callback)
	{
		this.panelShowingcallback = callback;
	}
}
