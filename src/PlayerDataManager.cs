/*
 * Owns the saved player state: a PlayerData object read in Awake from db.json in the persistent
 * data folder, or made fresh when the file is missing, unreadable or forceReset is set. Other
 * systems change it through the Save methods, which edit a field and call SavePlayerData. That
 * call batches all changes in one frame into a single end-of-frame write of the whole object. Many
 * setters skip the write when the value does not change. Older saves are migrated on load from a
 * "main" route key to "mainRoute".
 */
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using GameDevWare.Serialization;
using System;

public class PlayerDataManager : MonoBehaviour {

    public static PlayerDataManager pdm;

    /// <summary>
    /// When set, saved data is replaced with new data on every Awake.
    /// </summary>
    public bool forceReset;

    [HideInInspector]
    public PlayerData playerData;
    string filePath;

    void Awake() {
        pdm = this;
        filePath = Application.persistentDataPath + "/db.json";

        Initiliaze();
    }

    void Initiliaze() {
        playerData = LoadPlayerData();

        if (playerData == null || forceReset) {
            CreateNewPlayerDataAndSave();
        }   
    }

    public void CreateNewPlayerDataAndSave() {
        playerData = new PlayerData();

        var serializedPlayerData = Json.SerializeToString(playerData);

        // Unlike the other saves this writes immediately, and it also wipes all PlayerPrefs.
        File.WriteAllText(filePath, serializedPlayerData);

        //NOTE: I know that this looks harsh, but SDK's (FYI, Fyber) savelocation shows the currency ammount
        //NOTE: So this is needed for a fresh coin start
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }

    PlayerData LoadPlayerData() {
        //NOTE: This code is post release and is only supposed to run once. It upgrades loaded data with new fields and switches name from string main to mainRoute

        if (!File.Exists(filePath)) {
            Debug.Log($"Savefile at path {filePath} does not exist.");
            return null;
        }

        var readText = File.ReadAllText(filePath);
        // A file that fails to parse (truncated or malformed) is treated as missing, so new data is made.
        PlayerData data;
        try {
            data = (PlayerData) Json.Deserialize(typeof(PlayerData), readText);
        } catch (Exception e) {
            Debug.LogException(e);
            return null;
        }

        //NOTE: Loaded player is using the old route system
        if (data.currentLevel.ContainsKey("main")) {
            data.currentLevel.Add("mainRoute", data.currentLevel["main"]);
            data.currentLevel.Remove("main");

            data.currentRoute = "mainRoute";            

            // The deferred write runs at frame end, after Initiliaze has stored the returned data
            // in playerData, so the migrated data is what gets written.
            SavePlayerData();
        }

        if (data.savedRouteData.ContainsKey("main")) {
            // Star data under "main" moves to currentRoute. When the block above did not run, this
            // change reaches disk only with the next save.
            data.savedRouteData[data.currentRoute] = data.savedRouteData["main"];
            data.savedRouteData.Remove("main");
        }

        return data;
    }

    void SavePlayerData() {
        // Only the first call in a frame starts the coroutine. Later calls return, because the
        // pending write serializes playerData at frame end and so already includes their changes.
        if (calledThisFrame) return;
        calledThisFrame = true;
        StartCoroutine(SaveAtEndOfFrame());
    }

    bool calledThisFrame = false;

    IEnumerator SaveAtEndOfFrame() {
        yield return new WaitForEndOfFrame();

        var json = Json.SerializeToString(playerData);

        File.WriteAllText(filePath, json);
        // Cleared after the write so the next frame's changes schedule a new one.
        calledThisFrame = false;
    }

    public void SaveStarsGotInLevel(string route, int level, int numberOfStars) {

        // Keeps the best result: with 2 stars stored, a new 3 is saved, but a 1 or 2 returns
        // without writing.
        if (playerData.savedRouteData.TryGetValue(route, out var routeData))
            if (routeData.TryGetValue(level, out var levelData))
                if (levelData.numberOfStars >= numberOfStars) return;

        //NOTE: First time route is played
        if (playerData.savedRouteData.ContainsKey(route) == false) playerData.savedRouteData.Add(route, new Dictionary<int, PlayerData.LevelSaveData>());

        //NOTE: First time level in route is played
        if (playerData.savedRouteData[route].ContainsKey(level) == false) playerData.savedRouteData[route].Add(level, new PlayerData.LevelSaveData());

        playerData.savedRouteData[route][level].numberOfStars = numberOfStars;

        SavePlayerData();
    }

    public void SaveProgressionSet(string route, int currentLevel) {
        // Only routes already in currentLevel can be updated; new data holds just "mainRoute", set
        // to 1.
        if (playerData.currentLevel.ContainsKey(route) == false) {
            Debug.LogException(ExtensionMethods.ToException($"Progression update failed. Route {route} does not exist in progression dictionary"));
            return;
        }

        playerData.currentLevel[route] = currentLevel;

        SavePlayerData();
    }

    //NOTE: Should receive date in YYMMDD format and only save if N > Current;
    public void SaveLatestDailyCompleted(int date) {
        // Dates must increase: a repeat or earlier date neither counts another completed daily nor
        // saves.
        if (date <= playerData.latestCompletedDailyDate) return;

        playerData.latestCompletedDailyDate = date;
        ++playerData.amountOfDailiesCompleted;
        SavePlayerData();
    }

    public int SaveLivesChange(int change) {
        // Clamped to 0..max lives, and the stored count is returned. Example: 4 lives plus a
        // change of 3 stores and returns 5, not 7.
        var newLives = Mathf.Clamp(playerData.lives + change, 0, LivesManager.GetMaxLives());

        if (newLives != playerData.lives) {
            playerData.lives = newLives;
            SavePlayerData();
        }

        return playerData.lives;
    }

    public void SaveLivesSet(int newLives) {
        if (playerData.lives != newLives) {
            playerData.lives = newLives;
            SavePlayerData();
        }
    }

    public void SaveLivesFullyRechargedTimeSet(int time) {
        if (playerData.livesFullyRecharchedTime == time) return;

        playerData.livesFullyRecharchedTime = time;
        SavePlayerData();
    }

    public void SaveLivesFullyRechargedTimeChange(int change) {
        if (change != 0) {
            playerData.livesFullyRecharchedTime += change;
            SavePlayerData();
        }
    }

    public int SaveCoinsChange(int change) {
        // Returns the new balance so CoinManager can pass it to its listeners.
        if (change == 0) return playerData.coins;
        playerData.coins += change;
        SavePlayerData();

        return playerData.coins;
    }

    public void SaveStorePrice(string id, string value) {
        // Adds or overwrites the price string for the id and always saves.
        playerData.meta.lastLoadedStorePrices[id] = value;
        SavePlayerData();
    }

    public int SaveAdCounterChange(int change) {
        if (change != 0) {
            playerData.meta.adCounter += change;
            SavePlayerData();
        }

        // Returns the counter whether or not it changed.
        return playerData.meta.adCounter;
    }

    public void SaveAdCounterReset() {
        if (playerData.meta.adCounter != 0) {
            playerData.meta.adCounter = 0;
            SavePlayerData();
        }
    }

    public int GetAmountLevelsCompleted() {
        // Reads the stored level of "mainRoute"; throws KeyNotFoundException if that key is
        // absent.
        return playerData.currentLevel["mainRoute"];
    }

    public void SaveInterstitialsWatchedChange(int change) {
        if (change == 0) return;

        playerData.meta.interstitialsWatched += change;
        SavePlayerData();
    }

    public void SaveRewardedsWatchedChange(int change) {
        if (change == 0) return;

        playerData.meta.rewardedsWatched += change;
        SavePlayerData();
    }

    public void SaveInAppSpentChange(float change) {
        playerData.meta.inAppSpent += change;
        SavePlayerData();
    }

    public void SavePurchasesAmountChange(int change) {
        playerData.meta.purchasesMade += change;
        SavePlayerData();
    }

    #region Cheating
    public void SaveIsPlayingLevelTime(int timeStamp) {
        // Always saves: LivesManager rewrites this stamp every 300 seconds during a level and sets
        // it to -1 when the level ends.
        playerData.isPlayingLevelTime = timeStamp;
        SavePlayerData();
    }

    public int GetIsPlayingLevelTime() {
        return playerData.isPlayingLevelTime;
    }
    #endregion

    public int SaveWateringCanChargesChange(int change) {
        playerData.wateringCanCharges += change;
        // Floors at 0 after adding. Example: 1 + (-3) = -2 is stored as 0.
        if (playerData.wateringCanCharges < 0) playerData.wateringCanCharges = 0;
        SavePlayerData();

        return playerData.wateringCanCharges;
    }

    public void UnlockWateringCan() {
        // 0 charges counts as unlocked; new data holds -1, which IsWateringCanUnlocked reads as
        // locked.
        playerData.wateringCanCharges = 0;
        SavePlayerData();
    }

    public void SaveHasUsedFirstEverFreeMoves() {
        // One-way flag: once true it stays true.
        if (playerData.hasUsedFirstEverFreeMoves) return;

        playerData.hasUsedFirstEverFreeMoves = true;
        SavePlayerData();
    }

    public void SaveHasBeenPromptedForNotifs(bool prompted) {
        playerData.meta.hasBeenPromptedForNotifs = prompted;
        SavePlayerData();
    }

    public void SaveDailyNotifId(string id) {
        playerData.meta.dailyNotifId = id;
        SavePlayerData();
    }

    public void SaveLivesNotifId(string id) {
        playerData.meta.livesNotifsId = id;
        SavePlayerData();
    }

    public void SaveAdsDisabled(bool disabled) {
        if (playerData.meta.adsDisabled == disabled) return;

        playerData.meta.adsDisabled = disabled;
        SavePlayerData();
    }

    public void SaveLatestDailySpinDate(int date) {
        // Only later dates are stored.
        if (date <= playerData.latestDailySpinDate) return;

        playerData.latestDailySpinDate = date;
        SavePlayerData();
    }

    public void SaveHasShownDailyPopup(bool value) {
        if (value == playerData.hasShownDailyPopup) return;

        playerData.hasShownDailyPopup = value;
        SavePlayerData();
    }

    public void SaveRewardedReadyTime(int value) {
        if (playerData.rewardedReadyTime == value) return;

        playerData.rewardedReadyTime = value;
        SavePlayerData();
    }

    public void SaveCoinsInBagChange(int change) {
        if (change == 0) return;

        playerData.coinsInBag += change;
        SavePlayerData();
    }

    public void SaveCoinsInBagSet(int value) {
        if (value == playerData.coinsInBag) return;

        playerData.coinsInBag = value;
        SavePlayerData();
    }
}

/// <summary>
/// The constructor's -1 values mean no daily completed or spun yet, not inside a level, and the
/// watering can and coin bag locked.
/// </summary>
[Serializable]
public class PlayerData {
    public class LevelSaveData {
        public int numberOfStars;
    }

    public Dictionary<string, int> currentLevel;
    public string currentRoute;

    public Dictionary<string, Dictionary<int, LevelSaveData>> savedRouteData;

    public int latestCompletedDailyDate;
    public int amountOfDailiesCompleted;
    public int coins;

    public int lives;
    /// <summary>
    /// Unix time in seconds when all lives are full again.
    /// </summary>
    public int livesFullyRecharchedTime;
    public int isPlayingLevelTime;
    public int wateringCanCharges;
    public bool hasUsedFirstEverFreeMoves;
    public bool hasShownDailyPopup;

    public int rewardedReadyTime;
    public int coinsInBag;
    public int latestDailySpinDate;

    public class Meta {
        public Dictionary<string, string> lastLoadedStorePrices = new Dictionary<string, string>();

        public string testGroup;

        public bool adsDisabled;
        public int adCounter;
        public int interstitialsWatched;
        public int rewardedsWatched;
        public float inAppSpent;
        public int purchasesMade;

        public bool hasBeenPromptedForNotifs;
        public string dailyNotifId;
        public string livesNotifsId;

        public Meta() {
            SetRandomTestGroup();
        }

        private void SetRandomTestGroup() {
            var rng = new System.Random();
            
            // Gives each new Meta one of three groups with equal chance.
            switch (rng.Next(3)) {
                case 0: testGroup = "a";
                break;

                case 1: testGroup = "b";
                break;

                case 2: testGroup = "c";
                break;
            }
        }
    }

    public Meta meta;

    public PlayerData() {
        currentLevel = new Dictionary<string, int> {
            { "mainRoute", 1 }
        };

        currentRoute = "mainRoute";

        savedRouteData = new Dictionary<string, Dictionary<int, LevelSaveData>>();

        latestCompletedDailyDate = -1;
        // New players start with 50 coins and full lives.
        coins = 50;

        lives = LivesManager.GetMaxLives();
        isPlayingLevelTime = -1;
        wateringCanCharges = -1;
        coinsInBag = -1;
        latestDailySpinDate = -1;

        meta = new Meta();
    }

    /// <summary>
    /// A coin bag holding 0 still counts as unlocked; only negative values mean locked.
    /// </summary>
    public bool IsCoinBagUnlocked() => coinsInBag >= 0;
    public bool IsWateringCanUnlocked() => wateringCanCharges >= 0;
}
