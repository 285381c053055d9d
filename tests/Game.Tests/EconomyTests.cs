/*
 * Checks the economy end to end: a save is booted with HostRun, commands are run, and the save,
 * the UI singletons and the output are compared. Save writes timestamps as offsets from the real
 * clock (Now), so recharge times are tested against wall-clock seconds, and some asserts accept a
 * range or either of two timer texts. Unless a test calls BillingStandIn.CompletePurchaseForTest
 * or PassNextPurchaseForTest, store purchases come back declined. Handlers counts the delegates on
 * private static events by reflection, to catch subscriptions left behind by showing and hiding
 * panels. WinDaily plays the daily puzzle to a win from the fixed Targets table.
 */
using System;
using System.Linq;
using Host;
using Lordarex;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    /// <summary>Lives, coins, the coin bag, the store, the spin wheel, the daily puzzle and the settings, from the start program.</summary>
    public class EconomyTests
    {
        /// <summary>A save on the map at the given level; times are seconds from now.</summary>
        static string Save(int level = 3, int lives = 5, int fullIn = 0, int coins = 100, string extra = "")
            => "{\"currentLevel\":{\"mainRoute\":" + level + "},\"currentRoute\":\"mainRoute\",\"savedRouteData\":{\"mainRoute\":{\"1\":{\"numberOfStars\":3},\"2\":{\"numberOfStars\":2}}},"
               + "\"coins\":" + coins + ",\"lives\":" + lives + ",\"livesFullyRecharchedTime\":" + (Now + fullIn) + ",\"isPlayingLevelTime\":-1,\"coinsInBag\":0,"
               + "\"hasShownDailyPopup\":true,\"latestDailySpinDate\":999999," + extra + "\"meta\":{\"testGroup\":\"a\",\"adsDisabled\":false,\"lastLoadedStorePrices\":{}}}";

        /// <summary>
        /// Real UTC Unix seconds, not the simulated frame clock.
        /// </summary>
        static int Now => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>
        /// Used by most tests. The spin-wheel test also reseeds UnityEngine.Random after boot so
        /// that the spin itself is fixed.
        /// </summary>
        static HostRun Boot(string db, int seed = 1) => new HostRun(db, seed: seed);

        /// <summary>
        /// Quitting through settings and confirming ends level 1 as a loss. The losing test shows
        /// lives going from 5 to 4.
        /// </summary>
        const string LoseLevel1 = "press LevelButton.StartLevel|wait 4|press PuzzleBriefUI.Hide|wait 2|press TutorialPopupUI.OnPressedConfirm|wait 3|"
            + "press SettingsUI.Show|press SettingsUI.OnPressQuitLevel|press ReallyQuitUI.OnReallyQuit|wait 3";

        /// <summary>
        /// The '|'-joined scripts are split into one command per element, so they can be
        /// concatenated with extra steps first.
        /// </summary>
        static string Run(HostRun game, string lines) => game.Run(lines.Split('|'));

        /// <summary>How many handlers a static event of the game holds.</summary>
        static int Handlers(Type type, string name) =>
            ((Delegate)type.GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null))?.GetInvocationList().Length ?? 0;

        [Fact]
        public void LivesRechargeFromTheSavedTimeAlsoWhileAwayAndTheTimerCountsDown()
        {
            // 3 lives lost, all back in 2000 s: 1600 s have passed, one life is credited at start.
            using (var game = Boot(Save(lives: 2, fullIn: 2000)))
            {
                game.Run("wait 2");
                Assert.Equal(3, (int)game.Db["lives"]);
                // The per-life period implied by these numbers is 1200 s. For 3 missing lives,
                // 2000 s remaining means 1600 s have passed: one life is credited, and 400 s of
                // the next are used, leaving 800 s = 13:20. The second value allows for a second
                // ticking before the read.
                Assert.Contains(LivesUI.lui.lifeTimerText.text, new[] { "13:20", "13:19" });
                Assert.True(LivesUI.lui.timerPanel.activeSelf);
            }
            // The next life comes due in 2 s, while the game runs; the timer then counts the one after.
            using (var game = Boot(Save(lives: 2, fullIn: 2402)))
            {
                game.Run("wait 1");
                Assert.Equal(2, (int)game.Db["lives"]);
                // 2402 s remaining with three lives missing puts the next life 2 s away. Because
                // due times are wall-clock based, a real 2.2 s sleep is needed before the next
                // frame credits it. The timer then restarts at a full 20:00.
                System.Threading.Thread.Sleep(2200);
                game.Run("wait 1");
                Assert.Equal(3, (int)game.Db["lives"]);
                Assert.Contains(LivesUI.lui.lifeTimerText.text, new[] { "20:00", "19:59" });
            }
        }

        [Fact]
        public void LivesAreRefilledForCoinsAndTheNoLivesPanelsRewardedAdIsNeverThere()
        {
            using (var game = Boot(Save(lives: 2, fullIn: 3000)))
            {
                game.Run("wait 3", "press LivesUI.OnPressButton");
                // With 100 coins, buying at the shown price of 90 leaves 10, fills lives to 5 and
                // returns to the map.
                Assert.Equal("90", RefillLivesUI.rlui.priceText.text);
                game.Run("press RefillLivesUI.PressBuyLives");
                Assert.Equal(5, (int)game.Db["lives"]);
                Assert.Equal(10, (int)game.Db["coins"]);
                Assert.True(WorldDefaultUI.wdui.isShowing);
            }
            // One life left and 80 coins: losing it and retrying opens the no-lives panel.
            using (var game = Boot(Save(lives: 1, fullIn: 4700, coins: 80)))
            {
                // 4700 s remaining for 4 missing lives is less than 4 × 1200, so no life is
                // credited at boot. Losing the level spends the last life, and retrying opens
                // NoLives.
                Run(game, "wait 3|" + LoseLevel1 + "|press LevelFailedUI.OnPressedRetry");
                Assert.True(NoLivesUI.nlui.isShowing);
                Assert.True(NoLivesUI.nlui.rewardedLayout.gameObject.activeSelf);
                // The rewarded button is shown, but the ad fails. No life is granted and
                // rewardedReadyTime is written as 0.
                Assert.Contains("TryShowRewarded success = False", game.Run("press NoLivesUI.PressWatchRewarded", "wait 1"));
                Assert.Equal(0, (int)game.Db["lives"]);
                Assert.Equal(0, (int)game.Db["rewardedReadyTime"]);
                // Too few coins: the store opens instead and nothing is spent.
                game.Run("press NoLivesUI.PressBuyLives");
                Assert.True(StoreUI.sui.isShowing);
                Assert.Equal(0, (int)game.Db["lives"]);
                Assert.Equal(80, (int)game.Db["coins"]);
            }
        }

        [Fact]
        public void RewardsAndPurchasesChangeTheCoinsAndCountersAndTheCoinButtonOpensTheStore()
        {
            // The day's spin wheel comes first on the map; seed 1 lands on 25 coins.
            using var game = Boot(Save(lives: 3, fullIn: 2000).Replace("\"latestDailySpinDate\":999999,", ""));
            // Removing latestDailySpinDate makes the wheel due. The first press spins, and the
            // second press after the spin collects: 100 + 25 = 125.
            game.Run("wait 3", "press SpinWheelUI.OnPressButton", "wait 8", "press SpinWheelUI.OnPressButton", "wait 2");
            Assert.Equal(125, (int)game.Db["coins"]);
            Assert.Equal("125", CoinsUI.cui.coinText.coinTextMesh.text);

            // Lives 3 with 2000 s remaining credits nothing (2 × 1200 = 2400), so the refill costs
            // 90: 125 − 90 = 35.
            game.Run("press LivesUI.OnPressButton", "press RefillLivesUI.PressBuyLives", "wait 4");
            Assert.Equal(35, (int)game.Db["coins"]);
            Assert.Equal("35", CoinsUI.cui.coinText.coinTextMesh.text);

            game.Run("press CoinsUI.OnPressCoinButton");
            Assert.True(StoreUI.sui.isShowing);
            Assert.Equal("35", StoreUI.sui.coinText.coinTextMesh.text);
            // While shown, the counter counts up to a new total.
            game.Run("press StoreUI.OnPressPurchaseButton PurchaseButton_coins_small");
            // Completes the pending purchase outside the scripted commands. The wait lets the
            // store and top-bar counters count from 35 up to 135 (coins_small gives 100).
            BillingStandIn.CompletePurchaseForTest("coins_small");
            game.Run("wait 3.5");
            Assert.Equal("135", StoreUI.sui.coinText.coinTextMesh.text);
            Assert.Equal("135", CoinsUI.cui.coinText.coinTextMesh.text);
        }

        [Fact]
        public void TheCoinAndLivesCountersShownTwiceUnderOneIdStopFollowingTheirCountsAfterOneHide()
        {
            // A fresh boot into the first level so both managers' events already have their usual
            // subscribers before counting.
            using var game = new HostRun();
            game.StartFirstLevel();
            var before = (Handlers(typeof(CoinManager), "OnCoinsChangedMethods"), Handlers(typeof(LivesManager), "OnLivesChangedMethods"));
            // Showing the same id twice and hiding it once must leave the handler counts
            // unchanged, so the second Show leaves no extra subscription.
            CoinsUI.cui.Show("twice"); CoinsUI.cui.Show("twice"); CoinsUI.cui.Hide("twice");
            LivesUI.lui.Show("twice"); LivesUI.lui.Show("twice"); LivesUI.lui.Hide("twice");
            Assert.Equal(before, (Handlers(typeof(CoinManager), "OnCoinsChangedMethods"), Handlers(typeof(LivesManager), "OnLivesChangedMethods")));
        }

        [Fact]
        public void StoreButtonsShowTheirPricesAndOnlyAPassedPurchaseGrantsCoinsAndDisablesAds()
        {
            // A price saved in lastLoadedStorePrices replaces the default for coins_medium only;
            // the other buttons keep their dollar prices.
            using var game = Boot(Save().Replace("\"lastLoadedStorePrices\":{}", "\"lastLoadedStorePrices\":{\"coins_medium\":\"4,99 €\"}"));
            game.Run("wait 3", "press CoinsUI.OnPressCoinButton");
            string Price(string id) => GameHost.FindObject("PurchaseButton_" + id).GetComponent<PurchaseButton>().priceTextComp.text;
            Assert.Equal("$0.99", Price("coins_small"));
            Assert.Equal("4,99 €", Price("coins_medium"));
            Assert.Equal("$9.99", Price("coins_large"));

            // The request goes out under the id coins_large_a and is declined, so coins stay at
            // 100 and ads stay enabled.
            string output = game.Run("press StoreUI.OnPressPurchaseButton PurchaseButton_coins_large", "wait 1");
            Assert.Contains("Purchasing product asychronously: 'coins_large_a'", output);
            Assert.Contains("OnPurchaseFailed: FAIL. Product: 'coins_large_a', PurchaseFailureReason: PaymentDeclined", output);
            Assert.Equal(100, (int)game.Db["coins"]);
            Assert.False((bool)game.Db["meta"]["adsDisabled"]);

            // A completed coins_large grants 1200 (100 → 1300), counts one purchase, records 9.99
            // spent and disables ads.
            Assert.Equal(PurchaseProcessingResult.Complete, BillingStandIn.CompletePurchaseForTest("coins_large"));
            game.Run("wait 1");
            var db = game.Db;
            Assert.Equal(1300, (int)db["coins"]);
            Assert.Equal(1, (int)db["meta"]["purchasesMade"]);
            Assert.Equal(9.99, (double)db["meta"]["inAppSpent"], 3);
            Assert.True((bool)db["meta"]["adsDisabled"]);
        }

        [Fact]
        public void TheSpinWheelIsOfferedOnceADayAfterLevelOneAndGivesTheSlotItLandsOn()
        {
            // Seeded to land on slot 6 (8 coins), or on slot 2, a watering can, which pays the fallback 5 coins below level 14
            // and its 1 charge from level 14 (the last level) on.
            foreach (var (level, seed, slot, coins, cans) in new[] { (3, 0, 6, 108, 3), (3, 5, 2, 105, 3), (14, 5, 2, 100, 4) })
            {
                string db;
                // Removing the saved spin date makes the wheel due again for each case.
                using (var game = Boot(Save(level, extra: "\"wateringCanCharges\":3,").Replace("\"latestDailySpinDate\":999999,", "")))
                {
                    game.Run("wait 3");
                    Assert.True(SpinWheelUI.sw.isShowing);
                    // The wheel records today as soon as it is offered, before any spin.
                    Assert.Equal(DateTime.Today.DateToInt(), (int)game.Db["latestDailySpinDate"]);
                    // Reseeding after boot makes the landing slot depend only on the seed,
                    // whatever boot drew from Random.
                    UnityEngine.Random.InitState(seed);
                    game.Run("press SpinWheelUI.OnPressButton", "wait 8");
                    // Eight slots of 45° each, with the wheel stopping mid-slot: slot 6 gives 6 ×
                    // 45 + 22.5 = 292.5°, and slot 2 gives 112.5°.
                    Assert.Equal(slot * 45 + 22.5f, SpinWheelUI.sw.wheel.localEulerAngles.z, 1);
                    game.Run("press SpinWheelUI.OnPressButton", "wait 2");
                    Assert.False(SpinWheelUI.sw.isShowing);
                    Assert.Equal((coins, cans), ((int)game.Db["coins"], (int)game.Db["wateringCanCharges"]));
                    db = game.Db.ToString();
                }
                // Only the first case is rebooted. Its save now holds today's spin date, so no
                // wheel is offered on the next boot.
                if (seed == 0) using (var game = Boot(db))
                {
                    game.Run("wait 3");
                    Assert.False(SpinWheelUI.sw.isShowing);
                }
            }
            // Not on level 1.
            using (var first = Boot(Save(level: 1).Replace("\"latestDailySpinDate\":999999,", "")))
            {
                first.Run("wait 3");
                Assert.False(SpinWheelUI.sw.isShowing);
            }
        }

        [Fact]
        public void SettingsSwitchesAreSavedInPlayerPrefsAndApplied()
        {
            using (var game = Boot(Save()))
            {
                // Each switch is pressed once from its default: music and sound go off and power
                // saver goes on.
                game.Run("wait 3", "press WorldDefaultUI.OnPressSettings", "press SettingsUI.OnPressMusicButton", "press SettingsUI.OnPressSFXButton", "press SettingsUI.OnPressPowerSaverButton");
                Assert.Equal(0, PlayerPrefs.GetInt("musicState"));
                Assert.Equal(0, PlayerPrefs.GetInt("soundState"));
                // The key is written as "powerSaverSate", so the read must use that spelling.
                Assert.Equal(1, PlayerPrefs.GetInt("powerSaverSate"));
                SettingsUI.sui.audioMixer.GetFloat("Music/Volume", out float music);
                SettingsUI.sui.audioMixer.GetFloat("Effects/Volume", out float effects);
                // Off means both mixer groups at -80 and the Soundy master volume at 0, while
                // power saver caps the frame rate at 30.
                Assert.Equal((-80f, -80f, 0f, 30), (music, effects, DoozyUI.UIManager.Soundy.masterVolume, Application.targetFrameRate));
                Assert.True(SettingsUI.sui.mapBoardLayout.musicStrikeOver.enabled);
                Assert.False(SettingsUI.sui.mapBoardLayout.powerSaverStrikeOver.enabled);
                game.Run("press SettingsUI.OnPressClose");
                Assert.True(WorldDefaultUI.wdui.isShowing);

                // A music disabler mutes the music while it is registered, and the player's choice comes back after it.
                game.Run("press SettingsUI.OnPressMusicButton", "press SettingsUI.AddMusicDisabler MapBoard", "press SettingsUI.RemoveMusicDisabler MapBoard");
                SettingsUI.sui.audioMixer.GetFloat("Music/Volume", out music);
                Assert.True(DoozyUI.UIManager.Instance.isMusicOn);
                Assert.NotEqual(-80f, music);
            }
        }

        /// <summary>
        /// The day's daily puzzle is daily_0 (one row of red and yellow threes) or daily_1 (two rows): each shot lands in the row
        /// below a group of its colour (a check slot holding that colour, the landing slot empty), swapping the magazine when
        /// no group of the loaded colour is left.
        /// </summary>
        static readonly (string color, float x, int land, int check)[] Targets =
        {
            ("RedBubble", -4.5f, 11, 0), ("YellowBubble", -0.5f, 15, 4), ("RedBubble", 1.5f, 17, 6), ("YellowBubble", 4.5f, 20, 9),
            ("YellowBubble", 0.5f, 16, 6), ("RedBubble", -2.5f, 13, 3), ("YellowBubble", -4.5f, 11, 0), ("RedBubble", 4.5f, 20, 9),
        };

        /// <summary>
        /// Stops after 8 shots or once the grid is empty. Afterwards it waits up to 30 one-second
        /// steps for the win panel.
        /// </summary>
        static void WinDaily(HostRun game)
        {
            for (int shot = 0; shot < 8 && PuzzleGrid.pg.GetSortedListOfObjects().Count > 0; shot++)
            {
                var grid = PuzzleGrid.pg;
                // A slot absent from the sorted object list reads as null rather than being
                // indexed, so an empty landing slot counts as open.
                string At(int i) => grid.GetSortedListOfObjects().Contains(i) ? grid[i].GetType().Name : null;
                // Open targets are rows whose check slot holds that colour and whose landing slot
                // is still empty, so a used row is never aimed at again.
                var open = Targets.Where(t => At(t.check) == t.color && At(t.land) == null).ToList();
                string Loaded() => Slingshot.ss.ammoMagazine[0].GetType().Name;
                // Tapping the second magazine bubble swaps it in when no open target matches the
                // loaded colour.
                if (!open.Any(t => t.color == Loaded()))
                {
                    var next = Camera.main.WorldToScreenPoint(Slingshot.ss.ammoMagazine[1].transform.position);
                    game.Run($"tap {next.x} {next.y}", "wait 1");
                }
                var target = open.First(t => t.color == Loaded());
                var p = Camera.main.WorldToScreenPoint(new Vector3(target.x, -0.86f, 0));
                // The drag ends on the aim point 40 pixels below its start, at the world height
                // -0.86. Four seconds lets the shot land and any matches clear.
                game.Run($"drag {p.x} {p.y - 40} {p.x} {p.y} 0.4", "wait 4");
            }
            for (int i = 0; i < 30 && !LevelCompleteUI.lcui.isShowing; i++) game.Run("wait 1");
        }

        [Fact]
        public void TheDailyPuzzleUnlocksWithAPopupOnceIsPlayedFromItsButtonAndPaysCoinsOnAWin()
        {
            var button = (Func<DailyButton>)(() => WorldDefaultUI.wdui.dailyButton);
            using (var game = Boot(Save(level: 2)))
            {
                game.Run("wait 3");
                Assert.True(button().lockedContainer.activeSelf);
                // Replacing "{0}" with "{0:0}" prints the number without decimals, so the expected
                // text is "unlocks at 3" formatted as the button does.
                Assert.Equal(string.Format(LocalizationManager.lm.GetLocalizedText("dailybutton_locked").Replace("{0}", "{0:0}"), 3), button().unlockText.text);
                game.Run("press DailyButton.OnClick");
                Assert.True(WorldDefaultUI.wdui.isShowing);
            }
            // The unlock popup is due only while hasShownDailyPopup is false, and it sets the flag
            // once shown.
            using (var game = Boot(Save(level: 4).Replace("\"hasShownDailyPopup\":true", "\"hasShownDailyPopup\":false")))
            {
                Assert.Contains("[ui] show Popup", game.Run("wait 3"));
                Assert.True((bool)game.Db["hasShownDailyPopup"]);
                game.Run("press PopupUI.OnPressedConfirm", "wait 2");
                Assert.True(button().availableContainer.activeSelf);

                game.Run("press DailyButton.OnClick", "wait 5", "press PuzzleBriefUI.Hide", "wait 2");
                Assert.True(BoardManager.bm.Puzzle.IsPlayingDaily());
                WinDaily(game);
                Assert.True(LevelCompleteUI.lcui.isShowing);
                Assert.Equal(DateTime.Today.DateToInt(), (int)game.Db["latestCompletedDailyDate"]);
                Assert.Equal(1, (int)game.Db["amountOfDailiesCompleted"]);

                game.Run("wait 4", "press LevelCompleteUI.PressedContinue", "wait 8");
                // Winning the daily pays 30 coins: 100 → 130. The button then shows its
                // done-for-today state.
                Assert.Equal(130, (int)game.Db["coins"]);
                Assert.True(button().disabledContainer.activeSelf);
            }
        }

        [Fact]
        public void TheCoinBagUnlocksFillsWithNewStarsShowsItsLayoutAndIsBoughtOnlyThroughAPassedPurchase()
        {
            // Having passed level 3 (its reward is the bag) unlocks it with 2 coins per star so far: 5 stars, 10 coins.
            using (var game = Boot(Save(level: 4).Replace("\"coinsInBag\":0,", "")))
            {
                Assert.Contains("[ui] show GotCoinbag", game.Run("wait 3"));
                Assert.Equal(10, (int)game.Db["coinsInBag"]);
                game.Run("press GotCoinbagUI.PressConfirm", "wait 2", "press CoinsUI.OnPressCoinbagButton", "wait 1");
                // The bag is shown as content over a capacity of 60; at 10 it uses the closed
                // layout.
                Assert.Equal("10<sub>/60</sub>", CoinsUI.cui.coinBagText.text);
                Assert.True(CoinbagUI.cb.closedLayout.gameObject.activeSelf);
                string output = game.Run("press CoinbagUI.OnPressPurchaseBag PurchaseButton_coinbag");
                // A closed bag refuses the purchase before billing, so no "[billing]" line is
                // logged.
                Assert.Contains("Coinbag is closed, but player is trying to buy.", output);
                Assert.DoesNotContain("[billing]", output);

                // Each new star of a won daily adds 2.
                game.Run("press CoinbagUI.Hide", "press DailyButton.OnClick", "wait 5", "press PuzzleBriefUI.Hide", "wait 2");
                WinDaily(game);
                game.Run("wait 6");
                Assert.InRange(StarMeter.sm.Stars, 1, 3);
                // The daily win adds 2 coins per star earned, on top of the 10 from the unlock.
                Assert.Equal(10 + 2 * StarMeter.sm.Stars, (int)game.Db["coinsInBag"]);
            }
            // The Replace drops the default "coinsInBag":0 so the key set through extra appears
            // only once in the JSON.
            using (var game = Boot(Save(extra: "\"coinsInBag\":60,").Replace("\"coinsInBag\":0,", "")))
            {
                game.Run("wait 3", "press CoinsUI.OnPressCoinbagButton", "wait 1");
                Assert.True(CoinbagUI.cb.fullLayout.gameObject.activeSelf);
            }
            using (var game = Boot(Save(extra: "\"coinsInBag\":30,").Replace("\"coinsInBag\":0,", "")))
            {
                game.Run("wait 3", "press CoinsUI.OnPressCoinbagButton", "wait 1");
                Assert.True(CoinbagUI.cb.openLayout.gameObject.activeSelf);
                // An open bag (30 of 60) sends the purchase, but billing declines it by default,
                // so coins and bag are unchanged.
                Assert.Contains("[billing] purchase coinbag_a declined", game.Run("press CoinbagUI.OnPressPurchaseBag PurchaseButton_coinbag"));
                Assert.Equal((100, 30), ((int)game.Db["coins"], (int)game.Db["coinsInBag"]));

                // After the declined purchase no handler stays subscribed to Purchaser's
                // processed-purchase event.
                Assert.Equal(0, Handlers(typeof(Purchaser), "OnProcessedPurchaseMethods"));

                BillingStandIn.PassNextPurchaseForTest();
                // A passed purchase moves the bag's 30 coins into coins (100 → 130), empties the
                // bag and closes its panel.
                game.Run("press CoinbagUI.OnPressPurchaseBag PurchaseButton_coinbag", "wait 5");
                Assert.Equal((130, 0), ((int)game.Db["coins"], (int)game.Db["coinsInBag"]));
                Assert.False(CoinbagUI.cb.isShowing);
                Assert.Equal("0<sub>/60</sub>", CoinsUI.cui.coinBagText.text);
            }
        }

        [Fact]
        public void LosingSpendsALifeAndQuittingMidLevelCostsOneOnTheNextStart()
        {
            string db;
            using (var game = Boot(Save()))
            {
                Run(game, "wait 3|" + LoseLevel1);
                Assert.Equal(4, (int)game.Db["lives"]);
                // The lost life makes the full recharge 1200 s from now. The range allows for
                // seconds passing between the write and this read.
                Assert.InRange((int)game.Db["livesFullyRecharchedTime"] - Now, 1190, 1200);
                // Quit during the retried level: the level flag stays in the save.
                Run(game, "press LevelFailedUI.OnPressedRetry|wait 5");
                // During the retried level the save holds the time play started. Saving the JSON
                // now keeps it, as if the app were closed mid-level.
                Assert.InRange(Now - (int)game.Db["isPlayingLevelTime"], 0, 10);
                db = game.Db.ToString();
            }
            using (var game = Boot(db))
            {
                game.Run("wait 2");
                // On the next boot the open level flag costs one more life (4 → 3) and is cleared
                // to -1.
                Assert.Equal(3, (int)game.Db["lives"]);
                Assert.Equal(-1, (int)game.Db["isPlayingLevelTime"]);
            }
            // A flag older than one recharge period costs nothing.
            using (var game = Boot(Save(extra: "\"isPlayingLevelTime\":" + (Now - 1300) + ",").Replace("\"isPlayingLevelTime\":-1,", "")))
            {
                game.Run("wait 2");
                Assert.Equal(5, (int)game.Db["lives"]);
            }
        }
    }
}
