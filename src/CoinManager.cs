/*
 * Runs the coin economy. Reward amounts per id are read once from a CSV resource. Every balance
 * change goes through AddOrRemoveCoins, which logs an analytics resource event, writes the new
 * total through the player data manager and passes that total to subscribers. The balance itself
 * lives in the saved player data.
 */
using UnityEngine;
using System.Collections.Generic;

public static class CoinManager {
    public delegate void OnCoinsChanged(int totalAmount);
    public static event OnCoinsChanged OnCoinsChangedMethods;
    private static Dictionary<string, int> coinRewardDict;

    /// <summary>
    /// Runs once, before the first use of any member. A row whose amount does not parse is logged
    /// and skipped, and a repeated id makes Dictionary.Add throw.
    /// </summary>
    static CoinManager() {
        coinRewardDict = new Dictionary<string, int>();

        var csvText = Resources.Load<TextAsset>("CoinRewards").text;
        var sheet = CSVParser.GetSheet(csvText);

        //NOTE: Starts at 1, skipping header (keys)
        for (int x = 1; x < sheet.GetLength(1); x++) {
            int parsedValue = 0;
            if (int.TryParse(sheet[1, x], out parsedValue) == false) {
                Debug.LogException(ExtensionMethods.ToException("Coins can't parse to int"));
                continue;
            }

            coinRewardDict.Add(sheet[0, x], parsedValue);
        }
    }

    public static int GetCoinReward(string rewardId) {
        int coins = 0;
        if (coinRewardDict.TryGetValue(rewardId, out coins) == false) {
            Debug.LogException(ExtensionMethods.ToException($"Couldn't find reward {rewardId} in dict"));
            return 0;
        }

        return coins;
    }

    public static void AddOrRemoveCoins(int coins, string id) {
        if (coins == 0) return;

        LordarexAnalytics.Purchasing.LogResourceEvent(LordarexAnalytics.inGameCurrencyName, coins, "Purchase", id);

        int totalAmount = PlayerDataManager.pdm.SaveCoinsChange(coins);

        if (OnCoinsChangedMethods != null) OnCoinsChangedMethods(totalAmount);
    }

    public static int GetAmountOfCoins() {
        return PlayerDataManager.pdm.playerData.coins;
    }
}
