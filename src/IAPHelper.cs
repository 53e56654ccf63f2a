using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases of the hard currency bundles through Unity IAP. The store answers each
/// purchase; a paid one is checked by the backend (Google or iOS receipt) before the callback
/// reports success with the credited amount and the transaction id. A failed or unpaid purchase
/// reports (false, 0, reason).
/// </summary>
public class IAPHelper : IStoreListener
{
    private static IAPHelper instance;

    public static IAPHelper Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new IAPHelper();
            }
            return instance;
        }
    }

    private IStoreController storeController;
    private IExtensionProvider storeExtensions;
    private bool initializing;
    private Action<bool, int, string> purchaseCallback;

    public bool IsInitialized
    {
        get { return storeController != null; }
    }

    /// <summary>
    /// Registers every currency bundle of the loaded store data as a consumable product. Once the
    /// store is initialised, a restart's freshly loaded bundles only get the products' fields.
    /// </summary>
    public void Initialize()
    {
        if (IsInitialized)
        {
            FillLocalizedFields();
            return;
        }
        if (initializing)
        {
            return;
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (currencyBundleData bundle in GlobalAppData.instance.currencyBundles)
        {
            builder.AddProduct(bundle.GetBundleID(), ProductType.Consumable);
        }

        initializing = true;
        UnityPurchasing.Initialize(this, builder);
    }

    public void Purchase(string bundleID, Action<bool, int, string> callback)
    {
        if (!IsInitialized)
        {
            callback(false, 0, "Store not initialized");
            return;
        }
        if (purchaseCallback != null)
        {
            callback(false, 0, "Another purchase is in progress");
            return;
        }

        Product product = storeController.products.WithID(bundleID);
        if (product == null || !product.availableToPurchase)
        {
            callback(false, 0, "Product not available: " + bundleID);
            return;
        }

        purchaseCallback = callback;
        storeController.InitiatePurchase(product);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        initializing = false;
        storeController = controller;
        storeExtensions = extensions;
        FillLocalizedFields();
    }

    /// <summary>
    /// Fills the currency bundles' localized fields from the store catalogue's products.
    /// </summary>
    private void FillLocalizedFields()
    {
        foreach (currencyBundleData bundle in GlobalAppData.instance.currencyBundles)
        {
            // A bundle loaded after the store was initialised may not be one of its products.
            Product product = storeController.products.WithID(bundle.GetBundleID());
            if (product == null)
            {
                continue;
            }
            bundle.localizedTitle = product.metadata.localizedTitle;
            bundle.localizedDescription = product.metadata.localizedDescription;
            bundle.localizedPrice = product.metadata.localizedPrice;
            bundle.localizedPriceString = product.metadata.localizedPriceString;
            bundle.isoCurrencyCode = product.metadata.isoCurrencyCode;
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        initializing = false;
        Debug.LogError("IAPHelper: store initialization failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Product product = args.purchasedProduct;
        BackendManager backend = GlobalAppData.instance.GetBackendManager();

        Action<bool, string, long> validated = (bool success, string transactionId, long amount) =>
        {
            if (success)
            {
                storeController.ConfirmPendingPurchase(product);
            }
            FinishPurchase(success, success ? (int)amount : 0, success ? transactionId : "Receipt was not accepted");
        };

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            backend.PurchaseCurrencyBundle_iOS(product.definition.id, GetReceiptPayload(product.receipt), validated);
        }
        else
        {
            string payload = GetReceiptPayload(product.receipt);
            Dictionary<string, object> googleData = MiniJSON.Json.Deserialize(payload) as Dictionary<string, object>;
            string json = googleData != null && googleData.ContainsKey("json") ? googleData["json"] as string : payload;
            string signature = googleData != null && googleData.ContainsKey("signature") ? googleData["signature"] as string : string.Empty;
            backend.PurchaseCurrencyBundle_Google(product.definition.id, json, signature, validated);
        }

        // Confirmed once the backend has credited the purchase.
        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        FinishPurchase(false, 0, failureReason.ToString());
    }

    private void FinishPurchase(bool success, int amount, string result)
    {
        Action<bool, int, string> callback = purchaseCallback;
        purchaseCallback = null;
        if (callback != null)
        {
            callback(success, amount, result);
        }
    }

    /// <summary>
    /// Unity IAP wraps the store receipt as {"Store":..,"TransactionID":..,"Payload":..}.
    /// </summary>
    private static string GetReceiptPayload(string receipt)
    {
        Dictionary<string, object> wrapper = MiniJSON.Json.Deserialize(receipt ?? string.Empty) as Dictionary<string, object>;
        if (wrapper != null && wrapper.ContainsKey("Payload"))
        {
            return wrapper["Payload"] as string ?? string.Empty;
        }
        return receipt ?? string.Empty;
    }
}
