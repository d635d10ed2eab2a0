/*
 * On Start, if the language manager is ready, replaces the emoticon button label with the
 * "chatbox_bt_emoticon" entry. A missing key leaves the existing text.
 */
using UnityEngine;
using UnityEngine.UI;


public class ChatLanguage : MonoBehaviour {

    public Text bt_emoticon;


	// Use this for initialization
	void Start () {
        if (TextLanguageManager.IsInitialized)
        {
            onChangeText();
        }
    }
	
	// Update is called once per frame
	void Update () {
        
    }


    private void onChangeText() {
        if (TextLanguageManager.MapText.ContainsKey("chatbox_bt_emoticon")) {
            bt_emoticon.text = TextLanguageManager.MapText["chatbox_bt_emoticon"];
        }
    }
}
