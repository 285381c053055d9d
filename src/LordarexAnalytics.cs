/*
 * Sends game, purchase and ad events to Firebase Analytics, GameAnalytics, Unity Analytics,
 * AppsFlyer and AppLovin through one static facade. The static constructor runs AppsFlyer setup
 * once, and that setup alone decides isInitialized. Every public logging method returns early
 * while the flag is false, so nothing is sent in the editor or after a setup exception. Level
 * events branch on whether a daily puzzle is playing, use today's date as its identifier, and then
 * report figures read from the puzzle's GameStats. Running totals come from saved player data and
 * go out as Firebase user properties.
 */
using System;
using System.Collections.Generic;
using Firebase.Analytics;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;
using SimpleJSON;

public static class LordarexAnalytics {
    public static string inGameCurrencyName = "Coins";
    public static string inGameLivesName = "Lives";
    /// <summary>
    /// This flag gates Firebase, GameAnalytics and Unity Analytics calls too, not just AppsFlyer,
    /// so a failed AppsFlyer setup silences every backend.
    /// </summary>
    private static bool isInitialized = false;
    private const string googlePlayPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    /// <summary>
    /// Runs once, before the first access to any static member, including the flag reads made from
    /// the nested classes.
    /// </summary>
    static LordarexAnalytics() {
        InitializeAppsFlyer();
    }

    private static void InitializeAppsFlyer() {
        // Editor runs skip SDK setup and leave the flag false, so no logging method sends anything
        // from the editor.
        if (Application.isEditor) {
            isInitialized = false;
            return;
        }

        // Any exception from these steps, including the Android Java calls, is logged and leaves
        // the flag false, silencing all analytics for the rest of the process.
        try {
            AppsFlyer.setIsDebug(false);
            AppsFlyer.setAppID("com.lordarex.bubblepop");
            AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");

            // Do this or else IMEI data is not collected as far as I know
            AndroidJavaObject jo = new AndroidJavaObject("android.telephony.TelephonyManager");
            string deviceIMEI = jo.Call<string> ("getDeviceId");

            AppsFlyer.setCollectIMEI(true);
            AppsFlyer.setImeiData(deviceIMEI);

            // Set last, so the flag is true only when every call above returned without throwing.
            isInitialized = true;
        } catch(Exception e) {
            Debug.LogException(e);
            isInitialized = false;
        }
    }

    public static void LogTestGroup(string testGroup) {
        if (!isInitialized) return;

        // The same group string goes to each backend: as a Firebase user property, as
        // GameAnalytics custom dimension 1, and as the Unity Analytics user id.
        FirebaseAnalytics.SetUserProperty("TestGroup", testGroup);
        GameAnalytics.SetCustomDimension01(testGroup);

        Analytics.SetUserId(testGroup);
        // Only "a" and "b" get their own events; any other value, including null or "A", falls
        // through to Group_C with unknown gender.
        if (testGroup == "a") {
            Analytics.CustomEvent("Group_A");
            Analytics.SetUserGender(Gender.Male);
        } else if (testGroup == "b") {
            Analytics.CustomEvent("Group_B");
            Analytics.SetUserGender(Gender.Female);
        } else {
            Analytics.CustomEvent("Group_C");
            Analytics.SetUserGender(Gender.Unknown);
        }
    }

    public static class Progression {
        public static void LogLevelStarted(int levelNumber) {
            if (!isInitialized) return;

            // A level number of -1 marks the daily puzzle; any other value, including 0 or other
            // negatives, is logged as a route level.
            if (levelNumber == -1) LogDailyStarted();
            else LogRouteLevelStarted(levelNumber);
        }

        private static void LogRouteLevelStarted(int levelNumber) {
            FirebaseAnalytics.LogEvent("LevelStarted", "LevelNumber", levelNumber);
            // The GameAnalytics progression uses the level number as its first tier and the
            // puzzle's level ID as its second.
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, levelNumber.ToString(), BoardManager.bm.Puzzle.levelID);
            GameAnalytics.NewDesignEvent("LevelStarted:" + levelNumber);

            // AppsFlyer
            string eventName = "LevelStarted";
            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add("LevelNumber", levelNumber.ToString());
            eventValue.Add("LevelID", BoardManager.bm.Puzzle.levelID);
            AppsFlyer.trackRichEvent (eventName, eventValue);
        }

        private static void LogDailyStarted() {
            // Dailies are identified by the local date in yyyy-MM-dd form, and their start sends
            // no GameAnalytics progression event, only a design event.
            string eventDate =  DateTime.Today.ToString("yyyy-MM-dd");
            FirebaseAnalytics.LogEvent("DailyStarted", "LevelID", eventDate);

            GameAnalytics.NewDesignEvent("DailyStarted:" + eventDate);

            // AppsFlyer
            string eventName = "DailyStarted";
            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add("LevelID", eventDate);
            AppsFlyer.trackRichEvent (eventName, eventValue);
        }

        public static void LogLevelComplete() {
            if (!isInitialized) return;

            string eventName, levelIdentifier;
            // Dailies skip the GameAnalytics progression and design events, while route levels use
            // the level number. Either branch refreshes its own completed-count user property
            // before the shared events below.
            if (BoardManager.bm.Puzzle.IsPlayingDaily()) {
                eventName = "DailyCompleted";
                levelIdentifier = DateTime.Today.ToString("yyyy-MM-dd");
                LogAmountDailiesCompleted();
            }
            else {
                eventName = "LevelCompleted";
                levelIdentifier = BoardManager.bm.Puzzle.GetLevelNumber().ToString();
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, levelIdentifier, BoardManager.bm.Puzzle.levelID);
                GameAnalytics.NewDesignEvent(eventName + ":" + levelIdentifier);
                LogAmountLevelsCompleted();
            }

            // For dailies the date string is sent under the LevelNumber parameter, so that
            // parameter mixes numbers and dates across events.
            Parameter level = new Parameter("LevelNumber", levelIdentifier);
            Parameter levelID = new Parameter("LevelID", BoardManager.bm.Puzzle.levelID);
            FirebaseAnalytics.LogEvent(eventName, level, levelID);

            // AppsFlyer
            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add("LevelNumber", levelIdentifier);
            eventValue.Add("LevelID", BoardManager.bm.Puzzle.levelID);
            AppsFlyer.trackRichEvent (eventName, eventValue);

            // Runs after the main events and reads the puzzle's GameStats at this moment, so moves
            // left, stars and purchase counts reflect the state at completion.
            LogLevelCompleteStats(levelIdentifier);
        }

        private static void LogLevelCompleteStats(string levelNumber) {
            // Design event IDs are colon-separated paths: level 7 gives
            // "LevelCompletedStats:7:MovesUsed", carrying the moves-used value as its number.
            string eventName = "LevelCompletedStats:" + levelNumber;
            GameStats stats = BoardManager.bm.Puzzle.stats;
            GameAnalytics.NewDesignEvent(eventName);
            GameAnalytics.NewDesignEvent(eventName + ":LevelID_" + BoardManager.bm.Puzzle.levelID);
            GameAnalytics.NewDesignEvent(eventName + ":MovesUsed", stats.MovesUsed);
            GameAnalytics.NewDesignEvent(eventName + ":MovesLeft", stats.MovesLeft);
            GameAnalytics.NewDesignEvent(eventName + ":MovesUsedPercent", stats.MovesUsedPercent);
            GameAnalytics.NewDesignEvent(eventName + ":Stars", stats.Stars);
            GameAnalytics.NewDesignEvent(eventName + ":WaterCansUsed", stats.WaterCansUsed);
            GameAnalytics.NewDesignEvent(eventName + ":TimesBoughtExtraMoves", stats.TimesBoughtExtraMoves);
        }

        private static void LogAmountLevelsCompleted() {
            string levelsCompleted = PlayerDataManager.pdm.GetAmountLevelsCompleted().ToString();
            FirebaseAnalytics.SetUserProperty("LevelsCompletedTotal", levelsCompleted);
        }

        private static void LogAmountDailiesCompleted() {
            string dailiesCompleted = PlayerDataManager.pdm.playerData.amountOfDailiesCompleted.ToString();
            FirebaseAnalytics.SetUserProperty("DailiesCompletedTotal", dailiesCompleted);
        }

        public static void LogLevelFailed() {
            if (!isInitialized) return;

            string eventName, levelIdentifier;
            // Same branching as completion, but no completed-count user property is updated on
            // failure.
            if (BoardManager.bm.Puzzle.IsPlayingDaily()) {
                eventName = "DailyFailed";
                levelIdentifier = DateTime.Today.ToString("yyyy-MM-dd");
            }
            else {
                eventName = "LevelFailed";
                levelIdentifier = BoardManager.bm.Puzzle.GetLevelNumber().ToString();
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, levelIdentifier, BoardManager.bm.Puzzle.levelID);
                GameAnalytics.NewDesignEvent(eventName + ":" + levelIdentifier);
            }

            Parameter level = new Parameter("LevelNumber", levelIdentifier);
            Parameter levelID = new Parameter("LevelID", BoardManager.bm.Puzzle.levelID);
            FirebaseAnalytics.LogEvent(eventName, level, levelID);

            // AppsFlyer
            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add("LevelNumber", levelIdentifier);
            eventValue.Add("LevelID", BoardManager.bm.Puzzle.levelID);
            AppsFlyer.trackRichEvent (eventName, eventValue);

            LogLevelFailedStats(levelIdentifier);
        }

        private static void LogLevelFailedStats(string levelNumber) {
            // Unlike the completion stats, failure stats omit MovesLeft and Stars.
            string eventName = "LevelFailedStats:" + levelNumber;
            GameStats stats = BoardManager.bm.Puzzle.stats;
            GameAnalytics.NewDesignEvent(eventName);
            GameAnalytics.NewDesignEvent(eventName + ":LevelID_" + BoardManager.bm.Puzzle.levelID);
            GameAnalytics.NewDesignEvent(eventName + ":MovesUsed", stats.MovesUsed);
            GameAnalytics.NewDesignEvent(eventName + ":MovesUsedPercent", stats.MovesUsedPercent);
            GameAnalytics.NewDesignEvent(eventName + ":WaterCansUsed", stats.WaterCansUsed);
            GameAnalytics.NewDesignEvent(eventName + ":TimesBoughtExtraMoves", stats.TimesBoughtExtraMoves);
        }
    }

    public static class Purchasing {
        public static void LogPurchase(Product product) {
            if (!isInitialized) return;

            string productID = product.definition.id;
            string transactionID = product.transactionID;
            string receipt = product.receipt;
            string currencycode = product.metadata.isoCurrencyCode;
            decimal price = product.metadata.localizedPrice;
            // Converts the price to whole minor units by multiplying by 100 and truncating: 0.99
            // becomes 99, and 1.995 becomes 199 because the int cast drops the fraction.
            price *= 100;
            int cents = (int)price;

            string _itemType = product.definition.type.ToString();//"consume / non_consumable / nonrenawable_subscribe"
            // This float keeps the price in major units and is the value sent to AppsFlyer and
            // AppLovin.
            float amount = (float)product.metadata.localizedPrice;

            // The store receipt is unwrapped twice. Its Payload field is itself a JSON string,
            // whose "json" and "signature" fields hold the Google Play receipt and its signature.
            JSONNode json = JSON.Parse(receipt);
            string payload = (string)json["Payload"]; 
            json = JSON.Parse(payload);
            string signature = (string)json["signature"];
            string googlePlayReceipt = (string)json["json"];

            // GameAnalytics receives the full outer receipt, whereas AppsFlyer and AppLovin
            // receive only the inner Google Play receipt.
            GameAnalytics.NewBusinessEventGooglePlay(currencycode, cents, _itemType, productID, "Shop", receipt, signature);
            AppsFlyer.validateReceipt(googlePlayPublicKey, googlePlayReceipt, signature, amount.ToString(), currencycode, null);
            
            var payloadParam = new Dictionary<string, string>();
            payloadParam.Add("amount", amount.ToString());
            payloadParam.Add("currency", currencycode);
            payloadParam.Add("receipt_data", googlePlayReceipt);
            payloadParam.Add("receipt_data_signature", signature);
            AppLovin.TrackEvent("iap", payloadParam);// appLovin

            // These totals are read from player data rather than counted here, so they include
            // this purchase only if it was saved before this call.
            LogAmountOfPurchasesMade();
            LogInAppSpent();
        }

        public static void LogResourceEvent(string currency, float amount, string itemType, string itemId) {
            if (!isInitialized) return;

            // The sign picks the flow type: an IsPositive amount is a Source, anything else a
            // Sink. The amount itself is passed on unchanged.
            GAResourceFlowType flowType = (amount.IsPositive()) ? GAResourceFlowType.Source : GAResourceFlowType.Sink;
            GameAnalytics.NewResourceEvent(flowType, currency, amount, itemType, itemId);
        }

        private static void LogAmountOfPurchasesMade() {
            if (!isInitialized) return;
            string purchasesTotal = PlayerDataManager.pdm.playerData.meta.purchasesMade.ToString();
            FirebaseAnalytics.SetUserProperty("PurchasesTotal", purchasesTotal);
        }

        private static void LogInAppSpent() {
            if (!isInitialized) return;

            string totalInAppSpent = PlayerDataManager.pdm.playerData.meta.inAppSpent.ToString();
            FirebaseAnalytics.SetUserProperty("InAppSpent", totalInAppSpent);
        }
    }

    public static class Ads {
        public static void LogInterstitialWatched() {
            if (!isInitialized) return;

            FirebaseAnalytics.LogEvent("Interstitial_Watched");
            GameAnalytics.NewDesignEvent("Interstitial_Watched");

            // AppsFlyer
            AppsFlyer.trackRichEvent("Interstitial_Watched", new Dictionary<string, string>());
            // One interstitial view sends two AppsFlyer events: the specific Interstitial_Watched
            // and the generic ad_watched, which rewarded views do not send.
            AppsFlyer.trackRichEvent("ad_watched", new Dictionary<string, string>());

            LogInterstitialsWatchedAmount();
        }

        private static void LogInterstitialsWatchedAmount() {
            string adsWatched = PlayerDataManager.pdm.playerData.meta.interstitialsWatched.ToString();
            FirebaseAnalytics.SetUserProperty("IntersWatchedTotal", adsWatched);
        }

        public static void LogRewardedWatched() {
            if (!isInitialized) return;

            FirebaseAnalytics.LogEvent("Rewarded_Watched");
            GameAnalytics.NewDesignEvent("Rewarded_Watched");

            // AppsFlyer
            AppsFlyer.trackRichEvent("Rewarded_Watched", new Dictionary<string, string>());

            // As with interstitials, the watched total comes from saved player data, so it is
            // current only if it was incremented before this call.
            LogRewardedsWatchedAmount();
        }

        private static void LogRewardedsWatchedAmount() {
            string rewardedWatched = PlayerDataManager.pdm.playerData.meta.rewardedsWatched.ToString();
            FirebaseAnalytics.SetUserProperty("RewardedsWatchedTotal", rewardedWatched);
        }
    }
}
