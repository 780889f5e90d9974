/*
 * Wraps a Soomla store whose catalog holds a single lifetime good, the full version, and reports
 * purchase outcomes through dialog boxes. Awake keeps the first instance, subscribes to the
 * store's purchase, cancel and error events, then initializes the store.
 * AttemptFullVersionPurchase opens a button-less "processing" box. Whichever handler fires later
 * closes the active box and opens an Ok box with the result, and a successful purchase also
 * refreshes the controller's tables. RotmgGuideStoreAssets supplies the catalog: no currencies,
 * packs or categories, just the one good.
 */
using System.Collections.Generic;
using UnityEngine;

using Soomla.Store;

public class RotmgGuideStore : MonoBehaviour
{
    /// <summary>
    /// Public and settable from anywhere. Awake uses it to keep only the first instance.
    /// </summary>
    public static RotmgGuideStore Instance;

    public bool IsInitialized { get; private set; }

    public bool FullVersionIsUnlocked
    {
        get
        {
            // The item is looked up by its id, and any balance above zero counts as unlocked. This
            // relies on the store having been initialized with this catalog.
            return VirtualGoodsStorage.GetBalance(StoreInfo.GetItemByItemId(RotmgGuideStoreAssets.FULL_VERSION_PRODUCT_ID)) > 0;
        }
    }

    void Awake()
    {
        if (Instance != null)
        {
            // A duplicate returns before subscribing, so each store event is handled by only one
            // instance.
            Destroy(this);
            return;
        }

        Instance = this;

        // Because these are subscribed before InitializeStore, any of these events raised from
        // that point on reach the handlers.
        StoreEvents.OnMarketPurchase += MarketPurchaseFinishedHandler;
        StoreEvents.OnMarketPurchaseCancelled += MarketPurchaseCanceledHandler;
        StoreEvents.OnUnexpectedErrorInStore += UnexpectedErrorHandler;

        InitializeStore();
    }

    private void MarketPurchaseFinishedHandler(PurchasableVirtualItem purchasable, string payload, Dictionary<string, string> extra)
    {
        print("*****market purchase finished. payload: " + payload + ". extra: " + extra);

        // Compared by reference against the static good, so events for any other item leave the
        // processing box open.
        if (purchasable == RotmgGuideStoreAssets.FULL_VERSION_LIFETIME_VIRTUALGOOD)
        {
            PurchaseWasSuccessful();
        }
    }

    private void MarketPurchaseCanceledHandler(PurchasableVirtualItem purchasable)
    {
        print("*****market purchase canceled. item:" + purchasable);

        if (purchasable == RotmgGuideStoreAssets.FULL_VERSION_LIFETIME_VIRTUALGOOD)
        {
            TransactionFailed();
        }
    }

    private void UnexpectedErrorHandler(string errorStr)
    {
        print("*****unexpected error: " + errorStr);
        // Any unexpected store error, whatever caused it, is treated as a failed transaction and
        // replaces the active dialog.
        TransactionFailed();
    }

    private void InitializeStore()
    {
        // A second call only logs a warning and leaves the store as it is.
        if (!IsInitialized)
        {
            SoomlaStore.Initialize(new RotmgGuideStoreAssets());
            IsInitialized = true;
            return;
        }

        Debug.LogWarning("Soomla Store already initialized. It can't be initialized more than once!");
    }

    public void AttemptFullVersionPurchase()
    {
        // This box has no Ok button set, and it stays open until a handler or the catch block
        // below closes it through CloseActiveDialogBox.
        DialogBoxController.Instance.OpenDialogBox(new DialogBox.Parameters("Processing Transaction...", DialogBox.ButtonType.None));

        try
        {
            // An exception thrown synchronously by BuyItem takes the same failure path as a cancel
            // or a store error.
            StoreInventory.BuyItem(RotmgGuideStoreAssets.FULL_VERSION_PRODUCT_ID);
        }
        catch (System.Exception e)
        {
            Debug.LogError("SOOMLA/UNITY " + e.Message);

            TransactionFailed();
        }
    }

    private void PurchaseWasSuccessful()
    {
        // The processing box is closed first, so the result box replaces it instead of stacking on
        // top of it.
        DialogBoxController.Instance.CloseActiveDialogBox();

        print("Full Version Purchased/Restored.");

        var dialogBoxParam = new DialogBox.Parameters("Purchase/Restore Successful. Full Version Unlocked.", DialogBox.ButtonType.Ok);
        DialogBoxController.Instance.OpenDialogBox(dialogBoxParam);

        RotmgController.Instance.UpdateTables();
    }

    private void TransactionFailed()
    {
        DialogBoxController.Instance.CloseActiveDialogBox();

        print("Purchase/Restore failed.");

        var dialogBoxParam = new DialogBox.Parameters("Failure. No Transaction Occurred.", DialogBox.ButtonType.Ok);
        DialogBoxController.Instance.OpenDialogBox(dialogBoxParam);
    }
}

public class RotmgGuideStoreAssets : IStoreAssets
{
    /// <summary>
    /// The same string serves as both the market product id and the virtual item id, which is how
    /// FullVersionIsUnlocked and AttemptFullVersionPurchase can find the good.
    /// </summary>
    public const string FULL_VERSION_PRODUCT_ID = "com.zaldavan.rotmgguide.fullversion";

    /// <summary>
    /// A lifetime good is owned once, and its price of 0.99 is charged through the market purchase
    /// type.
    /// </summary>
    public static VirtualGood FULL_VERSION_LIFETIME_VIRTUALGOOD = new LifetimeVG(
        "Full Version with No Ads",                                 // name
        "Unlock the full version and enjoy and ad-free experience with additional content and items!",                          // description
        RotmgGuideStoreAssets.FULL_VERSION_PRODUCT_ID,                     // item id
        new PurchaseWithMarket(FULL_VERSION_PRODUCT_ID, 0.99)          // the way this virtual good is purchased
    );

    public int GetVersion()
    {
        return 0;
    }

    public VirtualCurrency[] GetCurrencies()
    {
        return new VirtualCurrency[] { };
    }

    public VirtualGood[] GetGoods()
    {
        // The only good in the catalog, which is the object the purchase handlers compare against.
        return new VirtualGood[] { FULL_VERSION_LIFETIME_VIRTUALGOOD };
    }

    public VirtualCurrencyPack[] GetCurrencyPacks()
    {
        return new VirtualCurrencyPack[] { };
    }

    public VirtualCategory[] GetCategories()
    {
        return new VirtualCategory[] { };
    }
}
