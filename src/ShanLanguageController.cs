/*
 * Fills the Shan table's button and label texts from the loaded language map when the scene
 * starts. Each label whose key exists in TextLanguageManager.MapText gets the mapped string.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShanLanguageController : MonoBehaviour {

    public Text tx_shan_bt_show_3_card;
    public Text tx_draw_card_normal;
    public Text tx_draw_card_dealer;
    public Text tx_bt_show_hand;
    public Text tx_bt_cancel;
    public Text tx_bt_raise;
    public Text tx_tx_bank;

	// Use this for initialization
	void Start () {
	    // If the language map is not ready at Start, the texts keep whatever they had, and nothing
	    // here applies them later.
	    if(TextLanguageManager.IsInitialized)
        {
            onChangeText();
        }
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    private void onChangeText()
    {
        // Each key is read only after ContainsKey succeeds, so a missing translation leaves that
        // label as it was instead of throwing.
        if (TextLanguageManager.MapText.ContainsKey(ShanKeyLanguage.shan_bt_show_3_card))
        {
            tx_shan_bt_show_3_card.text = TextLanguageManager.MapText[ShanKeyLanguage.shan_bt_show_3_card];
        }
        if (TextLanguageManager.MapText.ContainsKey(ShanKeyLanguage.shan_bt_draw_card))
        {
            // The one draw-card key feeds both the normal and the dealer draw labels.
            tx_draw_card_normal.text = TextLanguageManager.MapText[ShanKeyLanguage.shan_bt_draw_card];
            tx_draw_card_dealer.text = TextLanguageManager.MapText[ShanKeyLanguage.shan_bt_draw_card];
        }
        if (TextLanguageManager.MapText.ContainsKey(ShanKeyLanguage.shan_bt_show_hand))
        {
            tx_bt_show_hand.text = TextLanguageManager.MapText[ShanKeyLanguage.shan_bt_show_hand];
        }
        if (TextLanguageManager.MapText.ContainsKey(ShanKeyLanguage.shan_bt_cancel))
        {
            tx_bt_cancel.text = TextLanguageManager.MapText[ShanKeyLanguage.shan_bt_cancel];
        }
        if (TextLanguageManager.MapText.ContainsKey(ShanKeyLanguage.shan_bt_raise))
        {
            tx_bt_raise.text = TextLanguageManager.MapText[ShanKeyLanguage.shan_bt_raise];
        }

        if (TextLanguageManager.MapText.ContainsKey(ShanKeyLanguage.shan_tx_bank))
        {
            tx_tx_bank.text = TextLanguageManager.MapText[ShanKeyLanguage.shan_tx_bank];
        }


    }
}
