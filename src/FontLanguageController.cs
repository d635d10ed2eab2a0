/*
 * Picks a font at Awake from the stored language preference and applies it to a Text on the same
 * object, if there is one.
 */
using Sfs2X;
using Sfs2X.Util;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Core;
using System;
using UnityEngine;
using UnityEngine.UI;

public class FontLanguageController : MonoBehaviour
{

	public Font fontEng;
	public Font fontMy;
	private Font fontDefault;
	// Use this for initialization
	void Awake ()
	{
		fontDefault = fontEng;
		// Only the value "my" selects fontMy; a missing key yields an empty string and keeps
		// fontEng.
		if (PlayerPrefs.GetString ("SELRILIA.systemLanguage").Equals ("my")) {
			fontDefault = fontMy;
		}
		Text tx = this.gameObject.GetComponent<Text> ();
		if (tx != null) {
			tx.font = fontDefault;
		}
	}

	// Use this for initialization
	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{
	
	}
}
