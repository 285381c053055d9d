/*
 * Sells in-game items for coins, with amounts and prices loaded from a CSV in Awake. TryBuyItem
 * checks the balance, grants the item chosen by the id's part before the first underscore, and
 * only then deducts the price through CoinManager. Extra moves cost more after each paid purchase
 * in a level session and may be free on the first offer. Both session counters reset when the
 * board removes the level.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoinPurchaser : MonoBehaviour {
    public TextAsset IAPCoinDataCSV;
    public static CoinPurchaser cp;
    private Dictionary<string, CoinProduct> iapCoinDataDict = new Dictionary<string, CoinProduct>();
    /// <summary>
    /// Counts extra-moves purchases in this level session, free ones included; while it is nonzero
    /// the free offer cannot come up.
    /// </summary>
    private int timesExtraMovesHasBeenShownThisLevelSession;
    [HideInInspector]
    public int timesExtraMovesBoughtThisLevelSession;

    private class CoinProduct {
        private readonly int amount;
        private readonly int price;

        public CoinProduct(int amount, int price) {
            this.amount = amount;
            this.price = price;
        }

        public int Amount => amount;
        public int Price => price;
    }

    void Awake() {
        cp = this;

        InitializeCoinPurchasing();
    }

    void Start() {
        BoardManager.bm.Puzzle.RemoveLevelMethods += OnRemoveLevel;
    }

    private void InitializeCoinPurchasing() {
        string[,] sheet = CSVParser.GetSheet(IAPCoinDataCSV.text);

        //NOTE: Starts at 1, skipping header (keys)
        for (int x = 1; x < sheet.GetLength(1); x++) {

            int parsedValue = 0;

            if (int.TryParse(sheet[1, x], out parsedValue) == false) {
                Debug.LogException(ExtensionMethods.ToException("Amount can't parse to int"));
                continue;
            }

            int price = 0;

            if (int.TryParse(sheet[2, x], out price) == false) {
                Debug.LogException(ExtensionMethods.ToException("Price can't parse to int"));
                continue;
            }

            iapCoinDataDict.Add(sheet[0, x], new CoinProduct(parsedValue, price));
        }
    }

    void OnRemoveLevel() {
        timesExtraMovesBoughtThisLevelSession = 0;
        timesExtraMovesHasBeenShownThisLevelSession = 0;
    }

    public int GetPrice(string coinPurchaseId) {
        CoinProduct product;
        if (iapCoinDataDict.TryGetValue(coinPurchaseId, out product) == false) {
            Debug.LogException(ExtensionMethods.ToException($"Price not found for {coinPurchaseId}"));
            return -1;
        }

        if (coinPurchaseId != "extraMoves") return product.Price;

        if (ExtraMovesIsFree()) return 0;

        // Example: a base price of 10 after two paid purchases this session costs 10 * (2 + 1) =
        // 30.
        return product.Price * (timesExtraMovesBoughtThisLevelSession + 1);
    }

    private bool ExtraMovesIsFree() {
        // Free is only possible on the first offer of a session: always for a player who never
        // used the free moves, otherwise about 5% of the time. The roll happens on every call, so
        // repeated calls can differ.
        if (timesExtraMovesHasBeenShownThisLevelSession != 0) return false;

        if (PlayerDataManager.pdm.playerData.hasUsedFirstEverFreeMoves == false) return true;

        //NOTE: 5% of times free extra moves will be available
        return Random.Range(0f, 100f) <= 5f;
    }

    public int GetAmount(string coinPurchaseId) {
        CoinProduct product;
        if (iapCoinDataDict.TryGetValue(coinPurchaseId, out product) == true) {
            return product.Amount;
        }

        Debug.LogException(ExtensionMethods.ToException($"Amount not found for {coinPurchaseId}"));
        return -1;
    }

    public bool TryBuyItem(string coinPurchaseId) {
        return TryBuyItem(coinPurchaseId, GetPrice(coinPurchaseId));
    }

    public bool TryBuyItem(string coinPurchaseId, int price) {
        CoinProduct product = null;

        bool found = iapCoinDataDict.TryGetValue(coinPurchaseId, out product);
        if (found == false) {
            Debug.LogException(ExtensionMethods.ToException($"Purchase id doesn't exist in dict."));
            return false;
        }

        // The price is passed in so callers can charge what was shown; the item is granted before
        // the coins are removed.
        if (CoinManager.GetAmountOfCoins() < price) return false;

        string strippedId = coinPurchaseId;

        // Example: "wateringCan_3" strips to "wateringCan"; an underscore at index 0 leaves the id
        // unchanged.
        var idx = coinPurchaseId.IndexOf('_');
        if (idx > 0) strippedId = coinPurchaseId.Substring(0, idx);

        switch (strippedId) {
            case "wateringCan":
                BuyWateringCans(product.Amount);
                break;
            case "lives":
                BuyLives(product.Amount);
                break;
            case "extraMoves":
                // Extra moves take the price rather than the amount, since a price of 0 marks the
                // free offer.
                BuyMoves(price);
                break;
            default:
                Debug.LogException(ExtensionMethods.ToException($"Stripped id {strippedId} not found"));
                return false;
        }

        CoinManager.AddOrRemoveCoins(-price, coinPurchaseId);

        return true;
    }

    private void BuyWateringCans(int amount) {
        PlayerDataManager.pdm.SaveWateringCanChargesChange(amount);
    }

    private void BuyLives(int amount) {

    }

    private void BuyMoves(int price) {
        //NOTE: If it's zero then price is showing free once seen
        if (price > 0) timesExtraMovesBoughtThisLevelSession++;

        timesExtraMovesHasBeenShownThisLevelSession++;
        //NOTE: Always set regardless
        PlayerDataManager.pdm.SaveHasUsedFirstEverFreeMoves();
    }
}
