using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Host;
using LunarConsolePlugin;
using UnityEngine;
using UnityEngine.Purchasing;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Game.Tests
{
    /// <summary>Text, notifications, analytics, ads, tutorials, popups, credits and the developer tools.</summary>
    public class ServicesTests
    {
        /// <summary>A save on the map at the level, with the map's one-off popups and unlocks already seen.</summary>
        static string MapSave(int level, string more = "") =>
            "{\"currentLevel\":{\"mainRoute\":" + level + "},\"hasShownDailyPopup\":true,\"latestDailySpinDate\":991231,\"coinsInBag\":0,\"wateringCanCharges\":3"
            + more + "}";

        /// <summary>Taps a level's button on the map, then waits through the zoom to the brief.</summary>
        static string TapLevel(HostRun game, int level)
        {
            // The button's world position goes through the main camera to get screen coordinates,
            // so the tap lands on the button wherever the map has scrolled.
            var p = Camera.main.WorldToScreenPoint(ProgressionManager.pm.GetCurrentRoute().GetLevelButton(level).transform.position);
            // Invariant formatting keeps '.' as the decimal separator in the coordinates under any
            // culture.
            return game.Run(FormattableString.Invariant($"tap {p.x} {p.y}"), "wait 8");
        }

        /// <summary>Gives up the level through the settings' quit, then presses the failed panel's Quit (to the map) or Retry.</summary>
        static string GiveUp(HostRun game, string then = "Quit") => game.Run("press ReallyQuitUI.OnReallyQuit", "wait 2", "press LevelFailedUI.OnPressed" + then, "wait 6");

        /// <summary>Closes the brief and level 1's start tutorial.</summary>
        static readonly string[] IntoPlay = { "press PuzzleBriefUI.Hide", "wait 3.1", "press TutorialPopupUI.OnPressedConfirm", "wait 3" };

        /// <summary>Level 1: drops all but the reds at 15 and 16; the first bubble, a red, shot straight up pops them and wins.</summary>
        static string WinWithOneShot(HostRun game)
        {
            // The indices are copied into a list before any drop runs, so the filter works on the
            // grid as it stood. Only bubbles 15 and 16 are left in place.
            foreach (int i in PuzzleGrid.pg.GetSortedListOfObjects().Where(i => i != 15 && i != 16).ToList()) PuzzleGrid.pg[i].DropByForceField();
            // The drag runs from (540, 1000) to (540, 1400), which is straight up. The 15 seconds
            // cover the pop and the win sequence.
            return game.Run("wait 2", "drag 540 1000 540 1400 0.3", "wait 15");
        }

        /// <summary>A shot to the left in level 1 that touches no bubble of its colour.</summary>
        const string MissShot = "drag 540 1000 200 1400 0.3";

        [Fact]
        public void PanelsShowTheTableTextAndAMissingKeyIsLoggedAndShownAsTheKey()
        {
            // With no save string, the host starts fresh and opens level 1's brief.
            using var game = new HostRun();
            game.Run("wait 4");
            // The small coins button, the store title and the settings title all take their text
            // from the localization table.
            Assert.Equal("100 coins", GameHost.FindObject("PurchaseButton_coins_small").GetComponentInChildren<LocalizedStoreButton>().GetComponent<TMPro.TMP_Text>().text);
            Assert.Equal("Store", GameHost.FindObject("StoreTitle").GetComponent<TMPro.TMP_Text>().text);
            Assert.Equal("Settings", GameHost.FindObject("SettingsTitle").GetComponent<UnityEngine.UI.Text>().text);
            Assert.False(LivesUI.lui.timerPanel.activeSelf);
            Assert.Equal("Level 1", PuzzleBriefUI.pbui.levelText.text);
            Assert.Equal("Pop all the bubbles", PuzzleBriefUI.pbui.briefGamemodeText.text);
            // `Take(2)` hides the brief and waits 3.1 seconds, so the start tutorial's text can be
            // read before `Skip(2)` confirms it.
            game.Run(IntoPlay.Take(2).ToArray());
            Assert.Equal("Drag to aim and let go to shoot.", TutorialPopupUI.tp.bigText.text);
            game.Run(IntoPlay.Skip(2).ToArray());
            WinWithOneShot(game);
            Assert.Equal("Next level", LevelCompleteUI.lcui.continueButtonText.text);
            // The score line opens with a rich-text size tag and a line break, and the number
            // follows after that.
            Assert.StartsWith("<size=-40>Score:</size>\n", LevelCompleteUI.lcui.scoreText.text);

            // An unknown key comes back as the key itself, and a log line names both the key and
            // the language.
            Assert.Equal("no_such_key", LocalizationManager.lm.GetLocalizedText("no_such_key"));
            Assert.Contains("No localization found for no_such_key in language English", game.Output);
        }

        [Fact]
        public void TheDailyReminderAndTheLivesNotificationAreScheduledInPlaceOfTheOldOnesWithTheirIdsSaved()
        {
            using var game = new HostRun();
            game.StartFirstLevel();
            var scheduled = NPBinding.NotificationService.Scheduled;
            // At level start exactly one notification is scheduled, the daily repeating reminder,
            // and its identifier is saved under `meta.dailyNotifId`.
            var reminder = Assert.Single(scheduled);
            Assert.Equal(eNotificationRepeatInterval.DAY, reminder.RepeatInterval);
            Assert.Equal("Come back and pop some bubbles!", reminder.AlertBody);
            Assert.Equal(reminder.Identifier, (string)game.Db["meta"]["dailyNotifId"]);

            // Giving up costs a life, so a lives-full notification is added. `Last` picks it out
            // because it is the newest entry.
            GiveUp(game);
            var lives = scheduled.Last();
            Assert.Equal("Your lives are full again!", lives.AlertBody);
            Assert.InRange((lives.FireDate - DateTime.Now).TotalSeconds, 1190, 1200); // one life's recharge
            Assert.Equal(lives.Identifier, (string)game.Db["meta"]["livesNotifsId"]);

            // A life is added and the reminder is rescheduled. Exactly two notifications must then
            // remain, lives first and daily second, both matching the saved ids. The earlier lives
            // notification must be gone, so each schedule replaces the old one rather than adding
            // to it.
            LivesManager.lm.AddOrRemoveLives(1);
            LocalNotificationManager.localNotifs.ScheduleDailyReminder();
            // This short wait lets a frame run before the list is read.
            game.Run("wait 0.1");
            Assert.Equal(new[] { (string)game.Db["meta"]["livesNotifsId"], (string)game.Db["meta"]["dailyNotifId"] }, scheduled.Select(n => n.Identifier));
            Assert.DoesNotContain(lives, scheduled);
        }

        [Fact]
        public void OnIPhoneTheMapAsksForNotificationsAndAYesSchedulesTheReminderAndPaysItsCoins()
        {
            // The save puts the map at level 6 and the host reports the iPhone platform. The
            // notifications prompt is only checked on that platform.
            using var game = new HostRun(MapSave(6), platform: RuntimePlatform.IPhonePlayer);
            string asked = game.Run("wait 4");
            Assert.Contains("[ui] show Popup", asked);
            Assert.Equal("Yes please", PopupUI.pui.confirmSmall.text);
            Assert.Empty(NPBinding.NotificationService.Scheduled);
            // The prompted flag is saved as soon as the popup appears, before any answer is given.
            Assert.True((bool)game.Db["meta"]["hasBeenPromptedForNotifs"]);

            string yes = game.Run("press PopupUI.OnPressedConfirm", "wait 3");
            Assert.Equal("Come back and pop some bubbles!", Assert.Single(NPBinding.NotificationService.Scheduled).AlertBody);
            Assert.Contains("[ui] show CoinReward", yes);
            Assert.Contains("[ui] show WorldDefault", yes);
            // The starting balance is 50, and saying yes pays 20 more through the coin reward
            // panel.
            Assert.Equal(50 + 20, (int)game.Db["coins"]);
        }

        /// <summary>
        /// A map at level 4 shows no prompt and a map at level 5 does. In both cases pressing
        /// decline leaves nothing scheduled and the balance at its starting 50.
        /// </summary>
        [Theory]
        [InlineData(4, false)]
        [InlineData(5, true)]
        public void TheNotificationsPromptComesFromItsLevelOnAndANoSchedulesNothing(int level, bool asks)
        {
            using var game = new HostRun(MapSave(level), platform: RuntimePlatform.IPhonePlayer);
            Assert.Equal(asks, game.Run("wait 3").Contains("[ui] show Popup"));
            // In the level 4 case there is no popup for this press to act on. The map still
            // reaches `WorldDefault` and the assertions hold either way.
            game.Run("press PopupUI.OnPressedDecline", "wait 2");
            Assert.Contains("[ui] show WorldDefault", game.Output);
            Assert.Empty(NPBinding.NotificationService.Scheduled);
            Assert.Equal(50, PlayerDataManager.pdm.playerData.coins);
        }

        [Fact]
        public void LevelStartFailureCompletionCoinsAndPurchasesEachPrintTheirEvents()
        {
            using var game = new HostRun();
            // Starting a level writes two lines: a GameAnalytics progression Start and a Firebase
            // LevelStarted.
            Assert.Contains("[analytics] GameAnalytics NewProgressionEvent Start 1 L01", game.Run("wait 4"));
            Assert.Contains("[analytics] Firebase LogEvent LevelStarted LevelNumber=1", game.Output);
            game.Run(IntoPlay);

            // Retrying logs the failure and then a fresh Start for the restarted level.
            string failed = GiveUp(game, "Retry");
            Assert.Contains("[analytics] Firebase LogEvent LevelFailed LevelNumber=1 LevelID=L01", failed);
            Assert.Contains("[analytics] GameAnalytics NewProgressionEvent Start 1 L01", failed);

            game.Run(IntoPlay);
            string won = WinWithOneShot(game);
            Assert.Contains("[analytics] GameAnalytics NewProgressionEvent Complete 1 L01", won);
            Assert.Contains("[analytics] Firebase LogEvent LevelCompleted LevelNumber=1 LevelID=L01", won);

            // The output length is recorded so that only the purchase's lines are sliced out
            // afterwards.
            int before = game.Output.Length;
            // The coins_small purchase is completed directly and must return `Complete`. It logs a
            // resource event for 100 coins, a Google Play business event and an AppLovin iap
            // event.
            Assert.Equal(PurchaseProcessingResult.Complete, BillingStandIn.CompletePurchaseForTest("coins_small"));
            string bought = game.Output.Substring(before);
            Assert.Contains("[analytics] GameAnalytics NewResourceEvent Source Coins 100 Purchase coins_small", bought);
            Assert.Contains("[analytics] GameAnalytics NewBusinessEventGooglePlay", bought);
            Assert.Contains("[analytics] AppLovin TrackEvent iap", bought);
        }

        [Fact]
        public void AReplayedLevelLogsNeitherItsStartNorItsFailure()
        {
            // Level 2 is current, so tapping level 1 replays a level that is already done.
            using var game = new HostRun(MapSave(2));
            game.Run("wait 4");
            string replay = TapLevel(game, 1) + game.Run(IntoPlay) + GiveUp(game);
            Assert.Contains("[ui] show LevelFailed", replay);
            Assert.DoesNotContain("LevelStarted", replay);
            // Searching for "LevelFailed LevelNumber" picks out the analytics line and ignores
            // "[ui] show LevelFailed", which is expected to appear.
            Assert.DoesNotContain("LevelFailed LevelNumber", replay);
        }

        [Fact]
        public void WithNoAdToShowTheRequestsAndOffersComeToNothingAndPlayGoesOnWhileTheCounterCountsLevelEnds()
        {
            // The save gives 2 lives with the full recharge an hour away and puts the player in
            // test group "a".
            using var game = new HostRun("{\"lives\":2,\"livesFullyRecharchedTime\":" + (Lordarex.Utils.GetUnixTimestamp() + 3600) + ",\"meta\":{\"testGroup\":\"a\"}}");
            string start = game.Run("wait 4");
            // "none" in these lines means the request found no ad to show.
            Assert.Contains("[ads] request INTERSTITIAL none", start);
            Assert.DoesNotContain("REWARDED_VIDEO", start);
            game.Run(IntoPlay);

            string retry = GiveUp(game, "Retry");
            // One level end brings the counter to 1.
            Assert.Equal(1, (int)game.Db["meta"]["adCounter"]);
            Assert.Contains("[ads] request REWARDED_VIDEO none", retry);
            game.Run(IntoPlay);

            // The second give-up leaves no lives. The NoLives panel opens with its rewarded-video
            // option active.
            string noLives = GiveUp(game, "Retry");
            Assert.Contains("[ui] show NoLives", noLives);
            Assert.True(NoLivesUI.nlui.rewardedLayout.gameObject.activeSelf);
            Assert.Contains("[ads] request REWARDED_VIDEO none", noLives);
            // The rewarded video fails, and the panel stays open.
            Assert.Contains("TryShowRewarded success = False", game.Run("press NoLivesUI.PressWatchRewarded", "wait 1"));
            Assert.True(NoLivesUI.nlui.isShowing);

            Assert.Contains("[ui] show WorldDefault", game.Run("press NoLivesUI.OnPressClose", "wait 6"));
            var meta = game.Db["meta"];
            // After the panel is closed, the counter is still 1, no rewarded video was counted and
            // the player has 0 lives. The level end that used up the last life did not move the
            // counter.
            Assert.Equal(new[] { 1, 0, 0 }, new[] { (int)meta["adCounter"], (int)meta["rewardedsWatched"], (int)game.Db["lives"] });
        }

        /// <summary>
        /// The save starts the counter at 2 on level 6. With ads on, the level end raises it to 3
        /// and asks for an interstitial. With ads off, the counter stays at 2 and no request is
        /// made.
        /// </summary>
        [Theory]
        [InlineData(false, 3, true)]
        [InlineData(true, 2, false)]
        public void AnInterstitialIsSoughtFromLevelFiveAfterThreeLevelEndsUnlessAdsAreOff(bool adsDisabled, int counterAfter, bool sought)
        {
            using var game = new HostRun(MapSave(6, ",\"meta\":{\"testGroup\":\"a\",\"adCounter\":2,\"adsDisabled\":" + (adsDisabled ? "true" : "false") + "}"));
            game.Run("wait 4");
            TapLevel(game, 6);
            // Only the brief is closed here, and no tutorial is confirmed.
            game.Run("press PuzzleBriefUI.Hide", "wait 3");
            string end = GiveUp(game);
            Assert.Equal(sought, end.Contains("[ads] request INTERSTITIAL none"));
            Assert.Contains("[ui] show WorldDefault", end);
            Assert.Equal(counterAfter, (int)game.Db["meta"]["adCounter"]);
        }

        [Fact]
        public void TheStartTutorialAndTheMatchTipShowAndTheTinyButtonReopensTheTip()
        {
            using var game = new HostRun();
            var tp = TutorialPopupUI.tp;
            // At 2.8 seconds the start tutorial is showing but its confirm button is not yet
            // active. The extra 0.4 seconds at 209 lets it appear before the press.
            game.Run("wait 4", "press PuzzleBriefUI.Hide", "wait 2.8");
            Assert.True(tp.isShowing);
            Assert.False(tp.confirmBigGO.activeSelf);
            game.Run("wait 0.4", "press TutorialPopupUI.OnPressedConfirm", "wait 3");
            Assert.False(TinyTutorialUI.tt.isShowing);

            // A shot that pops nothing opens the match tip. It uses the small text, hides the big
            // text and holds one animation.
            Assert.Contains("[ui] show TutorialPopup", game.Run(MissShot, "wait 4"));
            Assert.Equal("Match three bubbles of one colour to pop them.", tp.smallText.text);
            Assert.False(tp.bigText.gameObject.activeSelf);
            Assert.Equal(1, tp.animationHolder.childCount);

            // Confirming the tip leaves the tiny button. Clicking that button reopens the tip with
            // its big confirm showing, and confirming again hides the tiny button.
            game.Run("press TutorialPopupUI.OnPressedConfirm", "wait 1");
            Assert.True(TinyTutorialUI.tt.isShowing);
            game.Run("press TinyTutorialUI.OnClick", "wait 1.1");
            Assert.True(tp.isShowing && tp.confirmBigGO.activeSelf && !TinyTutorialUI.tt.isShowing);
            Assert.Equal("Match three bubbles of one colour to pop them.", tp.smallText.text);
            Assert.Contains("[ui] hide TinyTutorial", game.Run("press TutorialPopupUI.OnPressedConfirm", "wait 9"));
            Assert.False(TinyTutorialUI.tt.isShowing);
        }

        [Fact]
        public void OnAReplayedLevelTheStartTutorialWaitsOneSecondAndTheTipComesAsTheTinyButton()
        {
            using var game = new HostRun(MapSave(2));
            game.Run("wait 4");
            TapLevel(game, 1);
            // On a replay the start tutorial's confirm is already active after 1.1 seconds.
            game.Run("press PuzzleBriefUI.Hide", "wait 1.1");
            Assert.True(TutorialPopupUI.tp.confirmBigGO.activeSelf);
            // On a replay the missed shot brings the tiny button instead of the popup.
            game.Run("press TutorialPopupUI.OnPressedConfirm", "wait 3", MissShot, "wait 4");
            Assert.False(TutorialPopupUI.tp.isShowing);
            Assert.True(TinyTutorialUI.tt.isShowing);
        }

        [Theory]
        [InlineData(2, "Bounce shots off the walls.")]
        [InlineData(3, "Tap the next bubble to swap it.")]
        public void AShotThatPopsNothingBringsTheLevelsTip(int level, string tip)
        {
            using var game = new HostRun(MapSave(level));
            game.Run("wait 4");
            TapLevel(game, level);
            game.Run("press PuzzleBriefUI.Hide", "wait 3", MissShot, "wait 4");
            Assert.True(TutorialPopupUI.tp.isShowing);
            Assert.Equal(tip, TutorialPopupUI.tp.bigText.text);
        }

        [Fact]
        public void TheCansLevelGivesThreeCansTheFreeRechargeLevelMakesThemUnlimitedAndTheLastLevelSaysItIsTheLast()
        {
            // The save has -1 charges on a debug build, and the tools server answers with an empty
            // level list.
            using (var game = new HostRun(MapSave(5, ",\"wateringCanCharges\":-1"), debugBuild: true))
            using (new ToolsServer(("/bubbles/filelist.json", "[]")))
            {
                // Straight into level 5, as after level 4's "next level" (a start from the map unlocks the can there).
                Assert.Contains("[ui] show ThreeFreeCans", game.Run("set Start in level 5", "wait 8", "press PuzzleBriefUI.Hide", "wait 1"));
                // The free-cans panel holds play back until its button is pressed. After the press
                // the save holds 3 charges and play starts.
                Assert.False(BoardManager.bm.Puzzle.isPlaying);
                game.Run("press ThreeFreeCansUI.OnPressButton", "wait 8");
                Assert.Equal(3, (int)game.Db["wateringCanCharges"]);
                Assert.True(BoardManager.bm.Puzzle.isPlaying);
            }
            // On level 6 the can has unlimited charges.
            using (var game = new HostRun(MapSave(6)))
            {
                game.Run("wait 4");
                TapLevel(game, 6);
                Assert.True(WateringCan.wc.UnlimitedCharges);
            }
            // Level 14 shows the last-level popup after its brief.
            using (var game = new HostRun(MapSave(14)))
            {
                game.Run("wait 4");
                TapLevel(game, 14);
                Assert.Contains("[ui] show Popup", game.Run("press PuzzleBriefUI.Hide", "wait 3"));
                Assert.Equal("This is the last level for now.", PopupUI.pui.body.text);
            }
        }

        [Fact]
        public void ThePlantLevelHidesTheCanAndItsFirstShotDamagingTenFillsThePlantWhosePowerupIsLoadedAtTheReload()
        {
            // The save puts the map at level 4, with -1 charges stored for the can.
            using var game = new HostRun(MapSave(4, ",\"wateringCanCharges\":-1"));
            game.Run("wait 4");
            TapLevel(game, 4); // L04: ten reds in rows 0 and -1; a yellow first, then a red
            game.Run("press PuzzleBriefUI.Hide", "wait 3");
            Assert.IsType<PlantTutorialLB>(LevelBlueprint.lb);
            // The can is hidden by scaling it to zero rather than by deactivating it.
            Assert.Equal(Vector3.zero, WateringCan.wc.transform.localScale);

            game.Run("drag 540 1000 880 1400 0.3", "wait 5"); // the yellows 18, 19 (and 8, 9): 5 damaged
            Assert.False(PowerupPlant.pp.HasFullMana());
            game.Run("drag 540 1000 540 1400 0.3", "wait 1.5"); // the red under 15, 16 joins the ten reds: 11 damaged
            Assert.True(PowerupPlant.pp.HasFullMana());
            // After the reload wait, the plant's powerup sits in magazine slot 0 as a
            // `TornadoBubble`.
            game.Run("wait 6");
            Assert.IsType<TornadoBubble>(Slingshot.ss.ammoMagazine[0]);
        }

        [Fact]
        public void PopupsRunTheirCallbacksOnConfirmDeclineAndCloseAndASecondWaitsForTheFirst()
        {
            using var game = new HostRun(MapSave(2));
            game.Run("wait 4");
            // `calls` records which callbacks run and in what order.
            string calls = "";
            var first = new GenericPopup.PopupData { id = "notifsprompt", pressConfirm = () => calls += "confirm ", pressDecline = () => calls += "decline ", pressClose = () => calls += "close " };
            var second = new GenericPopup.PopupData { id = "reachedlastlevel", pressConfirm = () => calls += "second " };
            PopupUI.pui.ShowPopup(first);
            // The second popup is shown while the first is still up, so it waits. The first shows
            // its decline and close buttons.
            PopupUI.pui.ShowPopup(second);
            game.Run("wait 1");
            Assert.Equal("No thanks", PopupUI.pui.decline.text);
            Assert.True(PopupUI.pui.closeButton.activeSelf);
            // Declining runs the first popup's decline callback. The queued popup then appears
            // with only a confirm button.
            game.Run("press PopupUI.OnPressedDecline", "wait 1");
            Assert.Equal("This is the last level for now.", PopupUI.pui.body.text);
            Assert.False(PopupUI.pui.declineGO.activeSelf || PopupUI.pui.closeButton.activeSelf);
            game.Run("press PopupUI.OnPressedConfirm", "wait 1");
            Assert.False(PopupUI.pui.isShowing);
            // Input comes back once the last popup is closed.
            Assert.True(PlayerController.inputEnabled);

            PopupUI.pui.ShowPopup(first);
            // Close runs the close callback. An unknown popup id falls back to "Good luck!" with
            // an OK button.
            game.Run("press PopupUI.OnPressedClose");
            PopupUI.pui.ShowPopup(new GenericPopup.PopupData { id = "no_such_popup" });
            Assert.Equal("Good luck!", PopupUI.pui.body.text);
            Assert.Equal("OK", PopupUI.pui.confirmBig.text);
            // The first popup's confirm callback never runs, since only decline and close were
            // pressed on it.
            Assert.Equal("decline second close ", calls);
        }

        [Fact]
        public void TheCreditsShowThePlatformTheTestGroupAndTheVersion()
        {
            using var game = new HostRun(MapSave(2, ",\"meta\":{\"testGroup\":\"b\"}"));
            game.Run("wait 3", "press CreditsUI.Show");
            // The credits show the platform, the test group and the version joined together. The
            // host defaults to Android, which gives "Android_b v1.0".
            Assert.Equal("Android_b v1.0", GameHost.FindObject("Credits").GetComponent<CreditsUI>().versionText.text);
        }

        /// <summary>The tools host: a local HTTP server of the test's files, mapped to the tools host name; stopped on dispose.</summary>
        sealed class ToolsServer : IDisposable
        {
            /// <summary>
            /// The listener is created with the server and closed in `Dispose`.
            /// </summary>
            readonly HttpListener listener = new HttpListener();

            public ToolsServer(params (string path, string body)[] files)
            {
                // Binding a probe to port 0 gets a free port from the OS. The probe is stopped and
                // the HTTP listener then takes that port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                // Requests the game makes to the tools host name are redirected to this local
                // server.
                WWW.HostMap[GameHost.ToolsHostName] = "127.0.0.1:" + port;
                Task.Run(async () =>
                {
                    // The loop serves one request at a time. After `Close`, `GetContextAsync`
                    // throws and the task returns.
                    while (listener.IsListening)
                    {
                        HttpListenerContext context;
                        try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
                        // Paths must match exactly. An unknown path gets the tuple's default with
                        // a null body, which is answered as 404 with an empty body.
                        string body = files.FirstOrDefault(f => f.path == context.Request.Url.AbsolutePath).body;
                        context.Response.StatusCode = body == null ? 404 : 200;
                        // The body is written as UTF-8 bytes and the response is closed without
                        // blocking.
                        context.Response.Close(Encoding.UTF8.GetBytes(body ?? ""), false);
                    }
                });
            }

            /// <summary>
            /// Closing the listener ends `IsListening` and stops the serving loop.
            /// </summary>
            public void Dispose() => listener.Close();
        }

        [Fact]
        public void TheConsoleLoadsEachPowerupPrintsTheLevelOpensOneFromTheToolsListAndReloadsTheGame()
        {
            using var game = new HostRun(debugBuild: true);
            // The list holds one level with three fields, and the level file itself comes from the
            // bundled L02 resource.
            using var tools = new ToolsServer(("/bubbles/filelist.json", "[[\"L02\",\"Bounce\",\"two\"]]"), ("/bubbles/levels/L02.json", Resources.Load<TextAsset>("Levels/L02").text));
            game.StartFirstLevel();
            foreach (var powerup in new[] { typeof(SnowBubble), typeof(TornadoBubble), typeof(SunBubble), typeof(ThunderBubble) })
            {
                // Each console command names the powerup with "Bubble" stripped from its type
                // name. The loaded bubble lands in magazine slot 1.
                game.Run("console [GAME] Load With " + powerup.Name.Replace("Bubble", ""), "wait 2");
                Assert.IsType(powerup, Slingshot.ss.ammoMagazine[1]);
            }
            Assert.Contains("Filename: L01  | Title: First pops", game.Run("console [LVL] Print level data"));

            game.Run("console [LVL] Refresh Levels");
            // Refreshing adds one console action per listed level, each starting "[LVL][". The
            // action is named from its index and the list's third and second fields.
            Assert.Single(LunarConsole.ActionNames, n => n.StartsWith("[LVL]["));
            string opened = game.Run("console [LVL][0] two - Bounce", "wait 8", "grid");
            Assert.Equal("L02", BoardManager.bm.Puzzle.levelID);
            Assert.Contains("[ui] show PuzzleBrief", opened);
            Assert.Contains("[grid] 0:YellowBubble 1:YellowBubble 2:BlueBubble", opened);

            // Reloading goes back to level 1's brief with time running at normal speed.
            string reloaded = game.Run("console [GLOBAL] Reload game", "wait 4");
            Assert.Contains("[ui] show PuzzleBrief", reloaded);
            Assert.Equal("L01", BoardManager.bm.Puzzle.levelID);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void AfterTheConsolesReloadTheStoreButtonsShowTheirPrices()
        {
            using var game = new HostRun(MapSave(2), debugBuild: true);
            // After a reload, opening the store must raise no `KeyNotFoundException`, and the
            // price labels are filled in.
            string reloaded = game.Run("wait 3", "console [GLOBAL] Reload game", "wait 4", "press CoinsUI.OnPressCoinButton");
            Assert.DoesNotContain("KeyNotFoundException", reloaded);
            Assert.Equal("$9.99", GameHost.FindObject("PurchaseButton_coins_large").GetComponent<Lordarex.PurchaseButton>().priceTextComp.text);
        }

        [Fact]
        public void TheDebugVariablesSkipTheBriefStartInALevelLiftTheLivesLimitAndUnlockLevels()
        {
            // The save has no lives, with the recharge 6000 seconds away.
            using var game = new HostRun(MapSave(3, ",\"lives\":0,\"livesFullyRecharchedTime\":" + (Lordarex.Utils.GetUnixTimestamp() + 6000)), debugBuild: true);
            using var tools = new ToolsServer(("/bubbles/filelist.json", "[]"));
            // These debug variables start level 2 straight into play without a brief. They give it
            // an active powerup and set the current level to 5, which unlocks the watering can.
            string started = game.Run("set Start in level 2", "set Skip level brief true", "set Unlimited lives 1", "set Unlocked level override 5", "wait 5");
            Assert.Equal("L02", BoardManager.bm.Puzzle.levelID);
            Assert.DoesNotContain("PuzzleBrief", started);
            Assert.Contains("[ui] show Game", started);
            Assert.NotNull(BoardManager.bm.Puzzle.jsonData.activePowerup);
            Assert.Equal(5, ProgressionManager.pm.GetCurrentLevel());
            Assert.True(ProgressionManager.pm.ShouldUnlockWateringCan());

            // With unlimited lives, retrying with 0 lives does not open the NoLives panel.
            Assert.DoesNotContain("NoLives", GiveUp(game, "Retry"));
            Assert.True(BoardManager.bm.Puzzle.isPlaying);

            // Opening the console stops time, and closing it restores the scale set earlier, 2.
            game.Run("set Time scale 2", "console open");
            Assert.Equal(0f, Time.timeScale);
            game.Run("console close");
            Assert.Equal(2f, Time.timeScale);
        }

        [Fact]
        public void TheEditorContextMenuMethodsRunThroughPress()
        {
            using var game = new HostRun(MapSave(3, ",\"coins\":99"));
            // On the map, "grid" reports no level. `GetTable` retrieves nothing, and a method the
            // host cannot find prints a "nothing to press" line.
            Assert.Contains("[grid] no level", game.Run("wait 4", "grid"));
            Assert.Contains("0 objects retrieved", game.Run("press WebSheets.GetTable"));
            Assert.Contains("[host] nothing to press for Purchaser.OnPurchaseFailed", game.Run("press Purchaser.OnPurchaseFailed"));
            TapLevel(game, 1);
            game.Run(IntoPlay);
            game.Run("press DevelopmentTools.LoadWithPink");
            Assert.IsType<PinkBubble>(Slingshot.ss.ammoMagazine[1]);
            // These tool methods print grid slot coordinates, disabled input ids and an object
            // array test.
            Assert.Contains("Index: 21, Coordinate: (0, -2)", game.Run("press DevelopmentTools.DebugGridSlots"));
            Assert.Contains("Disabled input id's: 0", game.Run("press DevelopmentTools.LogInputDisabledIds"));
            Assert.Contains("2\n(12, -3)\n(0, 0)", game.Run("press DevelopmentTools.ObjectArrayTest"));
            // Level 1 has 21 bubbles at its start. None of them are loose, so dropping loose
            // bubbles leaves the count at 21.
            Assert.Equal(21, PuzzleGrid.pg.Count);
            game.Run("press DevelopmentTools.DropLooseBubbles");
            Assert.Equal(21, PuzzleGrid.pg.Count);

            // A reset reload goes back to level 1 with 50 coins, even though the save held 99.
            string reset = game.Run("press DevelopmentTools.ReloadGameAndResetProgress", "wait 4");
            Assert.Contains("[ui] show PuzzleBrief", reset);
            Assert.Equal(new[] { 1, 50 }, new[] { (int)game.Db["currentLevel"]["mainRoute"], (int)game.Db["coins"] });
        }
    }
}
