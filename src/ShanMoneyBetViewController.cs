using UnityEngine;
using UnityEngine.UI;


public class ShanMoneyBetViewController : MonoBehaviour {

    public Text txViewMoney;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    public void onViewMoneyBet(long moneyBet)
    {
        txViewMoney.text = ShanUtils.getStringViewMoneyShort(moneyBet);
    }

    
}
