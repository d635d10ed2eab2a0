/*
 * Drives the login screen. It switches between the base, email login and register forms, shows
 * timed error text and loading state, and raises notice popups under transformLogin. Once a popup
 * is shown, isShowErrorPopup blocks further loading-panel changes, and the popup's callback
 * reloads LoginScene. The policy link is reopened when the app did not pause after the first
 * attempt.
 */
using Facebook.Unity;
using I2.Loc;
using Sfs2X.Entities;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LoginController : MonoBehaviour
{
	public static readonly string LOGIN_BTN_TEXT_CONTINUE = "LOGIN_BTN_CONTINUE";

	public static readonly string LOGIN_BTN_TEXT_LOGINFB = "LOGIN_BTN_LOGINFB";

	public static readonly string LOGIN_BTN_TEXT_CONTINUE_FB = "LOGIN_BTN_CONTINUE_FB";

	public Text errorText;

	public GameObject _baseForm;

	public GameObject _loginEmailForm;

	public GameObject _registerForm;

	public InputField inputEmailLoginForm;

	public InputField inputPasswordLoginForm;

	public InputField inputEmailRegisterForm;

	public InputField inputPasswordRegisterForm;

	/// <summary>
	/// Set by other code to request hiding; Update turns it into one HideErrorMsg coroutine.
	/// </summary>
	private bool isShowErrorMsg;

	private float timeToShow = 5f;

	public Button buttonPlayNow;

	public Button buttonFacebook;

	public GameObject panelLoading;

	public Transform transformLogin;

	public GameObject popupNotice;

	private string url_policy = "http://site.example/policy/privacy_policy.html";

	private bool isShowErrorPopup;

	private bool leftApp;

	private void Start()
	{
		// A loading timeout is treated as lost connectivity and ends in the no-internet popup.
		panelLoading.GetComponent<LoadingController>().SetOnLoadingTimeout(delegate
		{
			ShowNoInternetPopup();
		});
	}

	private void Update()
	{
		if (isShowErrorMsg)
		{
			StartCoroutine(HideErrorMsg());
		}
	}

	private IEnumerator HideErrorMsg()
	{
		// Cleared before the wait so that Update starts only one coroutine per request instead of
		// one per frame.
		isShowErrorMsg = false;
		yield return new WaitForSeconds(timeToShow);
		// Clears the text after timeToShow seconds (5 by default), even if a newer message was
		// written meanwhile.
		errorText.text = string.Empty;
	}

	public void ChangeToEmailLoginForm()
	{
		_baseForm.gameObject.SetActive(false);
		_loginEmailForm.gameObject.SetActive(true);
	}

	public void ChangeToRegisterForm()
	{
		_baseForm.gameObject.SetActive(false);
		_registerForm.gameObject.SetActive(true);
	}

	public void ChangeToBaseForm()
	{
		_baseForm.gameObject.SetActive(true);
		_loginEmailForm.gameObject.SetActive(false);
		_registerForm.gameObject.SetActive(false);
	}

	public void ShowLoading(bool isShow)
	{
		// Once an error popup is up, the loading panel stays as it is so it cannot hide the popup.
		if (!isShowErrorPopup && panelLoading != null)
		{
			panelLoading.GetComponent<LoadingController>().ShowLoading(isShow);
		}
	}

	public void SetTextFBButton(bool isLoggedIn)
	{
		if (buttonFacebook == null || !isLoggedIn)
		{
		}
	}

	public void ShowNoInternetPopup()
	{
		ShowLoading(false);
		// Creates the popup from the popupNotice prefab, sets its texts, then attaches it under
		// transformLogin without keeping its world position.
		GameObject popup = UnityEngine.Object.Instantiate(popupNotice);
		string title = "ERROR";
		string message = "There is no Internet connection";
		popup.GetComponent<PopupErrorScript>().SetTitle(title);
		popup.GetComponent<PopupErrorScript>().SetMessage(message);
		popup.transform.SetAsLastSibling();
		PopupErrorScript popupError = popup.GetComponent<PopupErrorScript>();
		popupError.SetOnCallback(delegate
		{
			// Dismissing reloads the login scene, which resets this controller's state.
			SceneLoader.LoadScene("LoginScene");
		});
		popup.transform.SetParent(transformLogin, worldPositionStays: false);
		// From here on ShowLoading does nothing for this controller instance.
		isShowErrorPopup = true;
	}

	public void ShowNoticePopup(string msg)
	{
		ShowLoading(false);
		GameObject popup = UnityEngine.Object.Instantiate(popupNotice);
		// Uses the same prefab and reload callback as ShowNoInternetPopup; only the title and the
		// caller's message differ.
		string title = "Register";
		PopupErrorScript popupError = popup.GetComponent<PopupErrorScript>();
		popupError.SetTitle(title);
		popupError.SetMessage(msg);
		popup.transform.SetAsLastSibling();
		popupError.SetOnCallback(delegate
		{
			SceneLoader.LoadScene("LoginScene");
		});
		popup.transform.SetParent(transformLogin, worldPositionStays: false);
		isShowErrorPopup = true;
	}

	public void onClickPolicy()
	{
		StartCoroutine(OpenPolicyUrl());
	}

	private IEnumerator OpenPolicyUrl()
	{
		// Opens the page once; OnApplicationPause sets leftApp if the app lost focus to the
		// browser.
		Application.OpenURL(url_policy);
		yield return new WaitForSeconds(1f);
		// If the app paused within one second the first open worked, so the flag is reset and no
		// second attempt is made; otherwise the URL is opened again.
		if (leftApp)
		{
			leftApp = false;
			yield break;
		}
		Application.OpenURL(url_policy);
	}

	private void OnApplicationPause()
	{
		// Called by Unity on pause or resume alike; either call sets the flag.
		leftApp = true;
	}
}
