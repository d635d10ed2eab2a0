/*
 * Drives a preload screen: Update copies loadingPercent into the slider once it is above zero.
 * ShowErrorConnectionPopup places an error popup on the main canvas, and its callback reloads the
 * awake scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using Sfs2X.Core;

public class PreloadDataScript : MonoBehaviour {

	public Slider loadingBar;
	public float loadingPercent;
	public Canvas mainCanvas;
	public GameObject popNoticePrefab;

	// Use this for initialization
	void Start () {
		loadingPercent = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		// At zero the slider keeps its own starting value.
		if (loadingPercent > 0) {
			loadingBar.value = loadingPercent;
		}
	}

	public void ShowErrorConnectionPopup() {
		GameObject popupErrorConnection = Instantiate (popNoticePrefab);
		popupErrorConnection.transform.SetParent (mainCanvas.transform, false);
		PopupErrorScript popupError = popupErrorConnection.GetComponent<PopupErrorScript> ();
		popupError.SetMessage ("Can't Connect to the Internet");
		popupError.SetOnCallback (() => {
			SceneManager.LoadScene("AwakeScene");
		});
	}

}
