/*
 * Shows a loading overlay by moving it to the centre and in front of its siblings, and hides it by
 * moving it back to where it stood at Start. Each show restarts a realtime timer of
 * ConstantData.TIMEOUT seconds. If the overlay is still showing when the timer ends, it hides and
 * the registered timeout callback runs.
 */
using Sfs2X;
using Sfs2X.Util;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingController : MonoBehaviour
{

	Vector3 originalPos;
	IEnumerator processTimeout;
	Action loadingTimeout;

	// Use this for initialization
	void Start ()
	{
		originalPos = transform.localPosition;
		OnHide ();
	}

	bool IsShowing {
		set;
		get;
	}

	IEnumerator StartShowLoading()
	{
		if (!IsShowing) {
			OnShow ();
		}

		yield return new WaitForSecondsRealtime (ConstantData.TIMEOUT);

		if (IsShowing) {

			if (processTimeout != null) {
				StopCoroutine (processTimeout);
			}

			OnHide ();
			if (loadingTimeout != null) {
				loadingTimeout ();
			}
		}
	}

	void OnShow()
	{
		transform.SetAsLastSibling ();
		transform.localPosition = Vector3.zero;
		IsShowing = true;
	}

	void OnHide()
	{
		transform.localPosition = originalPos;
		IsShowing = false;
	}

	public void ShowLoading(bool isShow)
	{
		if (isShow) {
			// The previous timer is stopped first, so repeated shows extend the timeout instead of
			// stacking callbacks.
			if (processTimeout != null) {
				StopCoroutine (processTimeout);
			}
			processTimeout = StartShowLoading ();
			StartCoroutine (processTimeout);
		} else {
			if (processTimeout != null) {
				StopCoroutine (processTimeout);
			}
			OnHide ();
		}
	}

	public void SetOnLoadingTimeout(Action callback)
	{
		loadingTimeout = callback;
	}
}
