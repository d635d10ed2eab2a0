/*
 * Parses a Unity IAP receipt from Google Play: {"Store","TransactionID","Payload"}, where Payload is
 * the JSON text {"json": "<purchase data JSON text>", "signature": "..."}. json holds the purchase data
 * (order, package, product, time, state, token), so that JsonUtility.ToJson(json) gives it back as
 * JSON. json stays null when the receipt is empty or not of that shape.
 */
using System;
using UnityEngine;

public class GooglePurchaseData
{
    public GooglePurchaseJson json;

    [Serializable]
    public class GooglePurchaseJson
    {
        public string orderId;
        public string packageName;
        public string productId;
        public long purchaseTime;
        public int purchaseState;
        public string purchaseToken;
    }

    [Serializable]
    private class GooglePurchaseReceipt
    {
        public string Store;
        public string TransactionID;
        public string Payload;
    }

    [Serializable]
    private class GooglePurchasePayload
    {
        public string json;
        public string signature;
    }

    public GooglePurchaseData(string receipt)
    {
        try
        {
            GooglePurchaseReceipt receiptData = JsonUtility.FromJson<GooglePurchaseReceipt>(receipt);
            if (receiptData == null || string.IsNullOrEmpty(receiptData.Payload))
            {
                return;
            }
            GooglePurchasePayload payload = JsonUtility.FromJson<GooglePurchasePayload>(receiptData.Payload);
            if (payload == null || string.IsNullOrEmpty(payload.json))
            {
                return;
            }
            json = JsonUtility.FromJson<GooglePurchaseJson>(payload.json);
        }
        catch (ArgumentException ex)
        {
            Debug.Log("GooglePurchaseData: cannot read the receipt: " + ex.Message);
        }
    }
}
