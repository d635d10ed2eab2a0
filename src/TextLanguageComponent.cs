/*
 * Localizes the Text component on the same GameObject. When TextLanguageManager is initialized and
 * holds the key, that entry is used. Otherwise the non-empty default is used, and with an empty
 * default the text is left unchanged. Start uses the inspector fields, while SetText and
 * SetTextWithFormat take the key and default from the caller.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextLanguageComponent : MonoBehaviour
{
	public string KEY_TEXT_LANGUAGE;
	public string DEFAULT_TEXT;
	// Use this for initialization
	void Start ()
	{
		if (TextLanguageManager.IsInitialized && TextLanguageManager.MapText.ContainsKey(this.KEY_TEXT_LANGUAGE) && !string.IsNullOrEmpty(this.KEY_TEXT_LANGUAGE))
		{
			// Without a Text component on this object, nothing is written.
			if (this.GetComponent<Text> () != null) {
				this.GetComponent<Text> ().text = TextLanguageManager.MapText[this.KEY_TEXT_LANGUAGE];
			}
		}
		else if (!string.IsNullOrEmpty(DEFAULT_TEXT))
		{
			if (this.GetComponent<Text> () != null) {
				this.GetComponent<Text> ().text = DEFAULT_TEXT;
			}
		}
	}

	public void SetText(string key, string defaultText)
	{
		if (TextLanguageManager.IsInitialized && TextLanguageManager.MapText.ContainsKey(key) && !string.IsNullOrEmpty(key))
		{
			if (this.GetComponent<Text> () != null) {
				this.GetComponent<Text> ().text = TextLanguageManager.MapText[key];
			}
		}
		else if (!string.IsNullOrEmpty(defaultText))
		{
			if (this.GetComponent<Text> () != null) {
				this.GetComponent<Text> ().text = defaultText;
			}
		}
	}

	/// <summary>
	/// Whichever template wins is formatted with args, so "{0} chips" with 500 gives "500 chips".
	/// args must cover every placeholder, or string.Format throws FormatException.
	/// </summary>
	public void SetTextWithFormat(string key, string defaultText, params object[] args)
	{
		string textTmp = string.Empty;
		if (TextLanguageManager.IsInitialized && TextLanguageManager.MapText.ContainsKey(key) && !string.IsNullOrEmpty(key))
		{
			textTmp = string.Format(TextLanguageManager.MapText[key], args);
			if (this.GetComponent<Text> () != null) {
				this.GetComponent<Text> ().text = textTmp;
			}
		}
		else if (!string.IsNullOrEmpty(defaultText))
		{
			textTmp = string.Format(defaultText, args);
			if (this.GetComponent<Text> () != null) {
				this.GetComponent<Text> ().text = textTmp;
			}
		}
	}
}
