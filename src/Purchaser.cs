/*
 * Wraps Unity IAP as a store listener: InitializePurchasing registers the given items, and
 * UnityPurchasing.Initialize answers through OnInitialized or OnInitializeFailed. BuyItemProduct
 * starts a purchase once the controller is stored, and ProcessPurchase hands the result to
 * IAPManager by platform. The controller and extension provider are static, so they outlive this
 * component, and the last Awake to run sets Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Sfs2X.Entities.Data;

public class Purchaser : MonoBehaviour,IStoreListener
{
    public static Purchaser Instance { get; set; }

    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;


    private IAppleExtensions m_AppleExtensions;



    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
    }

    public void InitializePurchasing(List<BomMauItemEntity> listItems)
    {

        // Once the static controller is stored, later calls return without registering anything,
        // even with a different item list.
        if (m_StoreController == null)
        {
            if (IsInitialized())
            {
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach(var it in listItems) {
                string theId = string.Empty;
                // The Android id is registered on every platform, matching the id ShopManager
                // binds to each buy button.
                theId = it.itemidAndroid;
                // Consumable lets the same package be bought again and again.
                builder.AddProduct(theId, ProductType.Consumable);
            }

            UnityPurchasing.Initialize(this, builder);

            Debug.Log ("dev1: init payment done");
        }
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyItemProduct(string productId) {
        BuyProductID(productId);
    }


    private void BuyProductID(string productId)
    {
        // Until OnInitialized has stored the controller, a purchase request is only logged and
        // dropped.
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
        // Deferred purchases, such as those waiting for Apple's Ask to Buy approval, are only
        // logged.
        m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    private void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // iOS and tvOS forward the Apple receipt for the product, Android forwards only the
        // product, and other platforms forward nothing.
        if (Application.platform == RuntimePlatform.IPhonePlayer||Application.platform == RuntimePlatform.tvOS)
        {
            string theTransactionReceipt = m_AppleExtensions.GetTransactionReceiptForProduct(args.purchasedProduct);

            IAPManager.Instance.onPayItemCallBackItune(args.purchasedProduct.definition.id, theTransactionReceipt,args.purchasedProduct);
          
        } else if (Application.platform == RuntimePlatform.Android) {

            IAPManager.Instance.onPayItemCallBackPlayStore(args.purchasedProduct.definition.id, args.purchasedProduct);

        }

        // Complete tells Unity IAP the purchase is finished, so it is not delivered to
        // ProcessPurchase again.
        return PurchaseProcessingResult.Complete;
    }



    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", 
            product.definition.storeSpecificId, failureReason));
    }

}
