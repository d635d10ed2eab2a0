/*
 * Shows or hides a bet amount label together with its background image, formatting the amount with
 * digit grouping.
 */
using UnityEngine;
using UnityEngine.UI;

public class BetViewMoneyController : MonoBehaviour
{
    public Text tx_viewMoney;
    public Image img_bgView;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void showMoney(long moneyBet)
    {
        this.tx_viewMoney.enabled = true;
        this.img_bgView.enabled = true;
        // "n0" groups digits and drops decimals using the current culture; for example, 1500000
        // becomes "1,500,000" under an English culture.
        string toStr = string.Format("{0:n0}", moneyBet);
        this.tx_viewMoney.text = toStr;
    }

    public void hideMoney()
    {
        this.tx_viewMoney.text = "0";
        this.tx_viewMoney.enabled = false;
        this.img_bgView.enabled = false;
    }
}
