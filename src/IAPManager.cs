/*
 * Starts store setup from the lobby's payable items, remembers the transaction ID of the purchase
 * it starts, and passes each store's receipt with that ID to the shop.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour {

	public static IAPManager Instance;
	public Purchaser purchaserController;

	string transIdCurrent = string.Empty;

	// Use this for initialization
	void Awake () {
		Instance = this;
		DontDestroyOnLoad (this);
	}

	void Start(){
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void onInitializePurchasing(){
		// Store setup is skipped when the lobby has no payable items.
		if (LobbyManager.Instance.getListItemPay ().Count > 0) {
			purchaserController.InitializePurchasing (LobbyManager.Instance.getListItemPay ());
		}
	}

	public void onBuyItem(string productIdStore, string transid){
		// Kept for the store callbacks; starting another purchase before one returns replaces it.
		transIdCurrent = transid;
		purchaserController.BuyItemProduct (productIdStore);
	}

	public void onPayItemCallBackPlayStore(string productId, Product productStore){		
		GooglePurchaseData x = new GooglePurchaseData (productStore.receipt);
		// Only the json member of the parsed Play receipt is serialized and sent.
		string jsonCallBack = JsonUtility.ToJson (x.json);

		ShopManager.Instance.onSendPaymentProduct (jsonCallBack, transIdCurrent);
	}

	public void onPayItemCallBackItune(string productId, string transactionReceipt, Product productStore){		
		string receipt = productStore.receipt;

		ShopManager.Instance.onSendPaymentProductItune (transactionReceipt, receipt, transIdCurrent);
	}
}
