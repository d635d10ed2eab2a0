/*
 * Shows either a hand's point total or a card-type label in a single Text. Awake replaces the
 * default word "Point" with the language table's entry when that table is initialised and has the
 * key.
 */
using UnityEngine;
using UnityEngine.UI;
public class PokdengPointCardController : MonoBehaviour
{
    public Text txViewPoint;
    string shan_tx_point_card = "Point";

    private void Awake()
    {
        if (TextLanguageManager.IsInitialized)
        {
            if (TextLanguageManager.MapText.ContainsKey(ShanKeyLanguage.shan_tx_point_card))
                shan_tx_point_card = TextLanguageManager.MapText[ShanKeyLanguage.shan_tx_point_card];
        }
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void viewPointCard(int pointCard)
    {
        // For example, 7 shows as "7 Point" with the default word.
        txViewPoint.text = pointCard + " " + shan_tx_point_card;
    }
    public void viewCardsType(string type)
    {
        txViewPoint.text = LanguageHelper.GetText(type, type);
    }
}
