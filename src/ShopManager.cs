/*
 * Runs the shop screen over the existing SmartFox connection: Awake takes the connection and
 * routes extension responses, and Start draws one button per lobby item. A click shows the loading
 * panel and asks the server for a transaction id; the reply passes the server's product id and
 * transaction id to IAPManager.onBuyItem. Receipts go back through onSendPaymentProduct or
 * onSendPaymentProductItune, and the payment reply hides loading and writes the new balance to the
 * profile and top bar.
 */
using System;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour
{
    public static ShopManager Instance;

    SmartFox sfs;
    public CurrentChipScript shopTopBarControll;
    public GameObject itemPayPrefabs;
    public GameObject contentScrollView;

    public GameObject panelLoading;
	void Awake()
    {
        Instance = this;
        // Connection already made in Login scene
        if (SmartFoxConnection.IsInitialized)
        {
            sfs = SmartFoxConnection.Connection;
        }
        else
        {
            // Without a live connection the scene switches to AwakeScene and returns before any
            // listener is registered, which leaves sfs unset.
            SceneManager.LoadScene("AwakeScene");
            return;
        }
        RegisterSFSEvent();
       
	}

	void Start ()
    {
        shopTopBarControll.onSetChipInfo();
        onDrawListItemPay();
	}
	

	void Update ()
    {

    }



    public void RegisterSFSEvent()
    {
        // Clearing first drops handlers left by earlier scenes; ServerConnection must add its
        // listeners after this, or they would be cleared too.
        sfs.RemoveAllEventListeners();
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, HandleResponseEvent);
        ServerConnection.Instance.AddConnectionListener();
    }

    public void HandleResponseEvent(BaseEvent evt)
    {
        String cmd = evt.Type;
        if (string.IsNullOrEmpty(cmd)) return;
        if (cmd.Equals(SFSEvent.EXTENSION_RESPONSE)) {
            OnExtensionResponse(evt);
        }
    }

    private void OnExtensionResponse(BaseEvent evt)
    {
        // Both params are cast directly, so a response whose params is not an SFSObject throws
        // InvalidCastException.
        String cmd = (String)evt.Params["cmd"];
        SFSObject packetInfo = (SFSObject)evt.Params["params"];
        // A transaction-id reply carries the purchase on, and payment replies for either platform
        // end it in the same way.
        if (cmd.Equals (ConstantData.EXT_BOMMAU_GET_TRANS_ID)) {
            onBuyItemTrans(packetInfo);
        } else if (cmd.Equals (ConstantData.EXT_BOMMAU_PAYMENT_IOS) || cmd.Equals (ConstantData.EXT_BOMMAU_PAYMENT_ANDROID)) 
        {
            onPaymentDone(packetInfo);
        }
    }

    public void onClickBack()
    {
        // Returns to the scene saved under KEY_SCENCE_LAST_SHOP, or to ListGameScene when none was
        // saved.
        string scenceLast = PlayerPrefs.GetString(ConstantData.KEY_SCENCE_LAST_SHOP, string.Empty);
        if (string.IsNullOrEmpty(scenceLast))
        {
            scenceLast = "ListGameScene";
        }
        SceneManager.LoadScene(scenceLast);
    }

    private void GetListPayment(int chanel) {
        SFSObject dataSend = new SFSObject();
        dataSend.PutInt("cateId", chanel);
        sfs.Send(new ExtensionRequest(ConstantData.EXT_BOMMAU_GET_LIST, dataSend));
    }

    private void onDrawListItemPay()
    {
        List<BomMauItemEntity> listItems = LobbyManager.Instance.getListItemPay();
        if (listItems.Count > 0)
        {
            foreach (var item in listItems)
            {
                GameObject itemGo = Instantiate(itemPayPrefabs);
                // Passing false keeps the prefab's local layout instead of its world position
                // under the scroll content.
                itemGo.transform.SetParent(contentScrollView.transform, false);
                ShopItemPayControll ctrlBomMau = itemGo.GetComponent<ShopItemPayControll>();
                ctrlBomMau.onSetInfoItem(item);
                Button btnShop = itemGo.GetComponent<Button>();
                // The id is copied into a loop-local so each button's closure keeps its own item's
                // id.
                string itemIdStore = string.Empty;
                itemIdStore = item.itemidAndroid;
                btnShop.onClick.AddListener(() =>
                    {
                        onClickBuyItem(itemIdStore);
                    });
            }
        }
    }

    public void onClickBuyItem(string itemBuy) {
        Debug.Log("click buy item");
        // The loading panel stays up until a payment reply reaches onPaymentDone, or a
        // transaction-id reply comes without data.
        ShowLoading(true);
        ISFSObject dataSend = new SFSObject();
        dataSend.PutUtfString("productId", itemBuy);
        sfs.Send(new ExtensionRequest(ConstantData.EXT_BOMMAU_GET_TRANS_ID, dataSend));
    }

    private void onBuyItemTrans(SFSObject dataObject) {
        // A reply without a data key only hides the loading panel; otherwise the product id echoed
        // by the server, not the clicked one, starts the store purchase.
        if (dataObject.ContainsKey("data")) {
            SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
            string transId = data.GetUtfString("transId");
            string productId = data.GetUtfString("productId");
            Debug.Log("tranid:"+transId+"   product:"+productId);
            IAPManager.Instance.onBuyItem(productId, transId);
        } else {
            ShowLoading(false);
        }
    }

    private void onPaymentDone(SFSObject dataObject) {
        // Loading is hidden before the data check, so it closes even when the reply has no data.
        ShowLoading(false);
        if (dataObject.ContainsKey("data")) {
            SFSObject data = (SFSObject)dataObject.GetSFSObject("data");
            long money = data.GetLong("money");
            long moneyCurrent = data.GetLong("moneyCurrent");
            // The balance is replaced by the server's moneyCurrent rather than increased locally.
            LobbyManager.Instance.UserProfile.money = moneyCurrent;
            shopTopBarControll.UpdateChip(moneyCurrent);
        }

    }

    public void ShowLoading(bool isShow)
    {
        if (panelLoading != null)
        {
            // Moving the panel to the last sibling makes Unity UI draw it above the item rows.
            panelLoading.transform.SetAsLastSibling();
            panelLoading.GetComponent<LoadingController>().ShowLoading(isShow);
        }
    }

    public void onSendPaymentProduct(string param, string tranId) {
        ISFSObject dataSend = new SFSObject();
        dataSend.PutUtfString("params", param);
        dataSend.PutUtfString("tranId", tranId);
        sfs.Send(new ExtensionRequest(ConstantData.EXT_BOMMAU_PAYMENT_ANDROID, dataSend));
    }

    public void onSendPaymentProductItune(string transactionReceipt,string receipt, string tranId) {
        ISFSObject dataSend = new SFSObject();
        dataSend.PutUtfString("receipt", receipt);
        dataSend.PutUtfString("transactionReceipt", transactionReceipt);
        dataSend.PutUtfString("tranId", tranId);
        sfs.Send(new ExtensionRequest(ConstantData.EXT_BOMMAU_PAYMENT_IOS, dataSend));
    }







}
