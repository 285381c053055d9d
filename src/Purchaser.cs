/*
 * Connects the game to Unity IAP. Awake loads product ids, coin amounts and USD prices from a CSV
 * asset, then registers every id, suffixed with the player's test group, as a consumable. The
 * store reports back through the IStoreListener callbacks. Purchases strip the suffix again, grant
 * coins, record spending and raise static events for subscribers. The store controller is static,
 * so a later instance skips initialization once the controller exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing;


public class Purchaser : MonoBehaviour, IStoreListener
{

    public TextAsset IAPDataCSV;

    public delegate void OnInitializedPurchaser();
    public static event OnInitializedPurchaser OnInitializedPurchaserMethods;

    /// <summary>
    /// Both are set only in OnInitialized, and IsInitialized needs both to be non-null.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    class IAPData
    {
        /// <summary>
        /// Holds the boxed int from the CSV's second column; ProcessPurchase unboxes it with an int
        /// cast.
        /// </summary>
        object data;
        float priceUSD;

        public IAPData(object data, float priceUSD)
        {
            this.data = data;
            this.priceUSD = priceUSD;
        }

        public object Data
        {
            get { return data; }
        }
        public float PriceUSD
        {
            get { return priceUSD; }
        }
    }

    Dictionary<string, IAPData> iapDataDict = new Dictionary<string, IAPData>();

    public static Purchaser p;

    public delegate void OnProcessedPurchase();
    public static event OnProcessedPurchase OnProcessedPurchaseMethods;

    public delegate void OnPurchaseFailedDel();

    public static event OnPurchaseFailedDel OnPurchaseFailedMethods;

    public object GetElementData(string id)
    {
        return iapDataDict[id].Data;
    }

    public string GetCachedLocalizedPrice(string id)
    {
        // Prefers the last price the store reported; before any report, it falls back to the CSV's
        // USD price prefixed with a dollar sign.
        if (PlayerDataManager.pdm.playerData.meta.lastLoadedStorePrices.TryGetValue(id, out string price)) {
            return price;
        }
        return "$" + iapDataDict[id].PriceUSD;
    }

    public string GetLocalizedPrice(string id)
    {
        // Falls back to the cached price while the store isn't initialized or doesn't list the
        // suffixed product.
        if (m_StoreController == null || m_StoreController.products == null || m_StoreController.products.WithID(AppendWithTestGroup(id)) == null) {
            return GetCachedLocalizedPrice(id);
        }

        string price = m_StoreController.products.WithID(AppendWithTestGroup(id)).metadata.localizedPriceString;
        // A reported "$0.01" is ignored and not cached, so the earlier cached value stays.
        if (price == "$0.01") {
            return GetCachedLocalizedPrice(id);
        }

        PlayerDataManager.pdm.SaveStorePrice(id, price);
        return price;
    }

    void Awake()
    {
        p = this;
        LoadIAPData();

        // Skipped when the static controller already exists.
        if (m_StoreController == null) {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized()) {
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (string id in iapDataDict.Keys) {
            builder.AddProduct(AppendWithTestGroup(id), ProductType.Consumable);
        }

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration and this class' instance. 
        // Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    void LoadIAPData()
    {
        string[,] sheet = CSVParser.GetSheet(IAPDataCSV.text);
        for (int i = 1; i < sheet.GetLength(1); i++) {
            // Row 0 is the header. Each other row holds an id, integer data and a USD price parsed
            // with the invariant culture, so "4.99" reads the same on any locale.
            iapDataDict.Add(sheet[0, i], new IAPData(int.Parse(sheet[1, i]), float.Parse(sheet[2,i], CultureInfo.InvariantCulture)));
        }
    }

    static string AppendWithTestGroup(string id)
    {
        // Store product ids carry the player's test group: id coins100 with group A becomes
        // coins100_A.
        return $"{id}_{PlayerDataManager.pdm.playerData.meta.testGroup}";
    }

    static string TruncateTestGroup(string id)
    {
        // Drops the last two characters, which undoes AppendWithTestGroup only for a one-character
        // test group: coins100_A becomes coins100.
        var trunk = id.Substring(0, id.Length - 2);
        return trunk;
    }

    public bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void PurchaseCoins(Lordarex.PurchaseButton button)
    {
        BuyProductID(AppendWithTestGroup(button.iapId));
    }

    void BuyProductID(string productId)
    {
        if (IsInitialized()) {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase) {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                // On iOS builds a loading screen covers the purchase until ProcessPurchase or
                // OnPurchaseFailed hides it.
                if (Lordarex.Utils.BuildIsForIOS())
                    LoadingUI.lui.ShowLoadingScreen();

                m_StoreController.InitiatePurchase(product);
            } else {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        } else {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized()) {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring goes through the Apple extension, so only iPhone and macOS players attempt it.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) {
            Debug.Log("RestorePurchases started ...");
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((bool result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        } else {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    // Invoked after successful initialization.
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        if (OnInitializedPurchaserMethods != null) {
            OnInitializedPurchaserMethods();
        }
    }

    // Invoked after a fail initialization.
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    // Invoked after a purchase has passed.
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (Lordarex.Utils.BuildIsForIOS())
            LoadingUI.lui.LoadingDone();

        var purchasedId = TruncateTestGroup(args.purchasedProduct.definition.id);
        if (iapDataDict.ContainsKey(purchasedId)) {
            Debug.Log(String.Format("ProcessPurchase: PASS. Product: '{0}'", purchasedId));
            int amount;
            // Coinbag products grant whatever coins are in the bag and empty it; other products
            // grant the CSV amount.
            if (purchasedId.Contains("coinbag")) {
                amount = PlayerDataManager.pdm.playerData.coinsInBag;
                PlayerDataManager.pdm.SaveCoinsInBagSet(0);
            } else {
                amount = (int) iapDataDict[purchasedId].Data;
            }

            CoinManager.AddOrRemoveCoins(amount, purchasedId);
            PlayerDataManager.pdm.SavePurchasesAmountChange(1);
            PlayerDataManager.pdm.SaveInAppSpentChange(iapDataDict[purchasedId].PriceUSD);
            LordarexAnalytics.Purchasing.LogPurchase(args.purchasedProduct);

            // Any recognized purchase also turns ads off.
            PlayerDataManager.pdm.SaveAdsDisabled(true);

            if (OnProcessedPurchaseMethods != null) {
                OnProcessedPurchaseMethods();
            }
        } else
            Debug.Log(String.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));

        // Complete is returned for unrecognized products too, so the store treats every
        // transaction as finished.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        if (Lordarex.Utils.BuildIsForIOS())
            LoadingUI.lui.LoadingDone();

        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
        // Failure subscribers run after the iOS loading screen is hidden.
        if (OnPurchaseFailedMethods != null)
            OnPurchaseFailedMethods();
    }
}
