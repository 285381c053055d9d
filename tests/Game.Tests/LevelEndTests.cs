using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The game modes and special objects played to the end of a level: win, rewards, no moves, lose and retry.</summary>
    public class LevelEndTests
    {
        /// <summary>A save at the given level with the earlier ones done (2 stars each), the coin bag (and from level 5 the cans) unlocked.</summary>
        static string Save(int level, int lives = 5) =>
            "{\"currentLevel\":{\"mainRoute\":" + level + "},\"currentRoute\":\"mainRoute\",\"savedRouteData\":{\"mainRoute\":{"
            + string.Join(",", Enumerable.Range(1, level - 1).Select(i => "\"" + i + "\":{\"numberOfStars\":2}")) + "}},\"coins\":50,\"lives\":" + lives
            + ",\"livesFullyRecharchedTime\":" + (Lordarex.Utils.GetUnixTimestamp() + (5 - lives) * 1200) + ",\"isPlayingLevelTime\":-1,\"wateringCanCharges\":" + (level >= 5 ? 3 : -1) + ",\"coinsInBag\":0,\"hasShownDailyPopup\":true,"
            + "\"latestDailySpinDate\":999999,\"latestCompletedDailyDate\":-1,\"meta\":{\"testGroup\":\"a\"}}";

        /// <summary>Boots on the map at a later level and taps its button (or an earlier one's); <paramref name="before"/> runs on the map first.</summary>
        static HostRun Level(int level, Action before = null, int play = 0)
        {
            var game = new HostRun(Save(level));
            game.Run("wait 3");
            before?.Invoke();
            var p = Camera.main.WorldToScreenPoint(ProgressionManager.pm.routes["mainRoute"].GetLevelButton(play > 0 ? play : level).transform.position);
            game.Run($"tap {p.x:0} {p.y:0}", "wait 10", "press PuzzleBriefUI.Hide", "wait 4");
            return game;
        }

        /// <summary>Aims straight at each slot's centre in turn and lets go.</summary>
        static void Shoot(HostRun game, params int[] slots)
        {
            foreach (int slot in slots) ShootAt(game, PuzzleGrid.pg.transform.TransformPoint(GridSlotManager.GetGridSlot(slot).localPosition));
        }

        static void ShootAt(HostRun game, Vector3 world)
        {
            var p = Camera.main.WorldToScreenPoint(world);
            game.Run($"drag {p.x:0} {p.y:0} {p.x:0} {p.y:0} 0.3", "wait 4");
        }

        static bool Has(params int[] slots) => slots.Any(PuzzleGrid.pg.Contains);

        static int Stars(HostRun game, int level) => (int)game.Db["savedRouteData"]["mainRoute"][level.ToString()]["numberOfStars"];

        [Fact]
        public void TheBirdClimbsToTheTopRowAndTheMagpieLeavesAfterItsHitsDroppingItsBackpack()
        {
            using (var game = Level(2))
            {
                Shoot(game, 29); // blue pops 6, 7, 18, 19: an empty way from the bird up to slot 7
                Assert.True(GameMode.gm.IsLevelCompleted());
                Assert.Contains("show LevelComplete", game.Run("wait 12"));
                Assert.Equal(3, (int)game.Db["currentLevel"]["mainRoute"]);
                Assert.Contains(typeof(TornadoBubble), ProgressionManager.pm.GetUnlockedPowerups());
            }
            using (var game = Level(3))
            {
                var magpie = Object.FindObjectOfType<MagpieGridObj>();
                Assert.Equal((15, 2, true), (magpie.gridIndex, magpie.GetHitsLeft(), magpie.backpack.activeSelf));
                Shoot(game, 26);
                Assert.Equal((16, 1), (magpie.gridIndex, magpie.GetHitsLeft()));
                Shoot(game, 15); // a yellow by blues 4, 5 and red 14: the magpie's last hit is the shot's only effect
                Assert.Equal(-1, magpie.gridIndex);
                Assert.NotNull(GameObject.Find("droppedBackpackPrefab(Clone)"));
                Assert.Contains("show GotCoinbag", game.Run("wait 12")); // L03's reward is the coin bag
                Assert.Contains("show LevelComplete", game.Run("press GotCoinbagUI.PressConfirm", "wait 2"));
                Assert.Equal(4, (int)game.Db["currentLevel"]["mainRoute"]);
            }
        }

        [Fact]
        public void AMagpieLevelsBackpackPaysItsCoinsOrItsPowerup()
        {
            using (var game = Level(8)) // no reward set: magpie_complete coins
            {
                Shoot(game, 26, 26);
                Assert.Contains("show ClaimReward", game.Run("wait 12"));
                string claimed = game.Run("press ClaimRewardUI.OnPressBackpack", "wait 5");
                Assert.Contains("show CoinReward", claimed);
                Assert.Contains("show LevelComplete", claimed);
                Assert.Equal(50 + 10, (int)game.Db["coins"]); // magpie_complete
            }
            using (var game = Level(10)) // a SnowBubble reward
            {
                Shoot(game, 26, 26);
                Assert.Contains("show NewPowerup", game.Run("wait 12", "press ClaimRewardUI.OnPressBackpack", "wait 1"));
                Assert.Contains(typeof(SnowBubble), ProgressionManager.pm.GetUnlockedPowerups());
            }
        }

        [Fact]
        public void PortalsBarrelKeyLockConnectorsAndLadybugActOnTheGrid()
        {
            using (var game = Level(5))
            {
                var outlines = Object.FindObjectsOfType<PortalAnimation>().Select(p => p.outline.localScale.x).ToArray();
                Assert.Equal(2, outlines.Distinct().Count()); // each portal's loop starts at its own point
                Shoot(game, 22, 26, 27, 16); // yellows, the reds under portal 5, yellows, blues: a red comes up
                Shoot(game, 5);      // into portal 5, out of portal 8 upward: both portals go, the red lands by reds 9, 10
                Assert.False(Has(5, 8, 9, 10));
                ShootAt(game, new Vector3(-3.3f, -0.86f)); // a yellow past blue 13 into the barrel: re-shot right onto yellows 3, 4
                Assert.False(Has(2, 3, 4, 13, 14));
                Assert.DoesNotContain("Exception", game.Output);
            }
            using (var game = Level(6))
            {
                Shoot(game, 29, 19); // blues go, then a bubble lands by the key: it flies to the lock of its group
                Assert.True(Has(19));
                Assert.False(Has(2, 8));
                Shoot(game, 28, 24, 20); // yellows 17, 18 and blues 13, 14 go; reds 9, 10 pop; 10's connector sets off the other connector, on red 0
                Assert.False(Has(0));
                Assert.True(Has(1));
                int before = PuzzleGrid.pg.Count;
                Shoot(game, 22); // yellows 11, 12 pop; 11's ladybug flies off and pops one bubble more
                Assert.Equal(before - 3, PuzzleGrid.pg.Count);
            }
        }

        [Fact]
        public void WinningTheFirstLevelSavesItsStarsAndNextLevelAndContinueStartsTheNext()
        {
            using var game = new HostRun();
            game.StartFirstLevel();
            Shoot(game, 26, 15);
            game.Run("tap 386 211", "wait 1"); // the magazine turned: the blue first
            Shoot(game, 16, 8, 24, 22, 3);
            Assert.Equal(0, PuzzleGrid.pg.Count);
            game.Run("wait 8");
            Assert.Contains("show LevelComplete", game.Output);
            Assert.Equal("Next level", LevelCompleteUI.lcui.continueButtonText.text);
            Assert.Equal(3, Stars(game, 1));
            Assert.Equal(2, (int)game.Db["currentLevel"]["mainRoute"]);
            Assert.Contains("show PuzzleBrief", game.Run("press LevelCompleteUI.PressedContinue", "wait 10"));
            Assert.Equal("L02", BoardManager.bm.Puzzle.levelID);
        }

        [Fact]
        public void AChestRewardPaysItsCoinsAndCloseGoesBackToTheMap()
        {
            using var game = Level(4);
            Shoot(game, 29, 26, 22, 12, 9); // yellows; the ten reds (the plant's tornado comes next); the tornado; yellows; pinks
            game.Run("wait 12");
            Assert.Contains("show Chest", game.Output);
            Assert.Contains("show LevelComplete", game.Run("press ChestUI.OnPressChest", "wait 5"));
            Assert.Equal(50 + 25, (int)game.Db["coins"]); // chest_open
            Assert.True(ProgressionManager.pm.routes["mainRoute"].GetLevelButton(4).chestOpened.activeSelf);
            Assert.Contains("show WorldDefault", game.Run("press LevelCompleteUI.PressedClose", "wait 8"));
            Assert.True(BoardManager.bm.Map.boardState == Board.BoardState.Active);
            Assert.Equal(5, (int)game.Db["currentLevel"]["mainRoute"]);
        }

        /// <summary>Shots up the left side, each landing under the last on the left edge of the grid.</summary>
        static void ShootLeft(HostRun game, int shots)
        {
            for (int i = 0; i < shots; i++) game.Run("drag 200 1500 200 1500 0.3", "wait 4");
        }

        [Fact]
        public void OutOfMovesTheFirstBubblesAreFreeThenTheyCostCoinsTooFewOpenTheStoreAndDecliningLoses()
        {
            using var game = new HostRun(Save(1, lives: 1));
            game.StartFirstLevel();
            ShootLeft(game, 1);
            game.Run("press TutorialPopupUI.OnPressedConfirm"); // the basics tutorial after a shot that popped nothing
            ShootLeft(game, 11);
            Assert.Contains("show NoMoves", game.Output);
            Assert.Equal("Free", NoMovesUI.nmui.priceText.text);
            game.Run("press NoMovesUI.PressBuyMoves", "wait 4");
            Assert.Equal(5, Slingshot.ss.AmmoCount);
            Assert.True((bool)game.Db["hasUsedFirstEverFreeMoves"]);

            ShootLeft(game, 5);
            Assert.Equal("60", NoMovesUI.nmui.priceText.text);
            Assert.Contains("show Store", game.Run("press NoMovesUI.PressBuyMoves"));
            Assert.True(NoMovesUI.nmui.isShowing);
            string lost = game.Run("press StoreUI.Hide", "press NoMovesUI.Hide", "wait 3");
            Assert.Contains("show LevelFailed", lost);
            Assert.Equal(50, (int)game.Db["coins"]);
            Assert.Equal(0, (int)game.Db["lives"]);
            Assert.Contains("show NoLives", game.Run("press LevelFailedUI.OnPressedRetry", "wait 2"));
            Assert.DoesNotContain("Exception", game.Output);
        }

        [Fact]
        public void GivingUpFromSettingsSpendsALifeRetryRebuildsTheLevelAndQuitGoesToTheMap()
        {
            using var game = new HostRun();
            game.StartFirstLevel();
            Shoot(game, 26);
            const string giveUp = "press SettingsUI.OnPressQuitLevel|press ReallyQuitUI.OnReallyQuit|wait 3";
            Assert.Contains("show LevelFailed", game.Run(giveUp.Split('|')));
            var db = game.Db;
            Assert.Equal((4, -1), ((int)db["lives"], (int)db["isPlayingLevelTime"]));
            Assert.InRange((int)db["livesFullyRecharchedTime"] - Lordarex.Utils.GetUnixTimestamp(), 1190, 1200);

            game.Run("press LevelFailedUI.OnPressedRetry", "wait 6");
            game.StartFirstLevel();
            Assert.Equal((21, 12, 0), (PuzzleGrid.pg.Count, Slingshot.ss.AmmoCount, ScoreManager.sm.GetScore()));
            Assert.True(Has(15, 16));

            game.Run(giveUp.Split('|'));
            Assert.Contains("show WorldDefault", game.Run("press LevelFailedUI.OnPressedQuit", "wait 8"));
            Assert.True(BoardManager.bm.IsOnMap);
            Assert.Equal((3, 1), ((int)game.Db["lives"], (int)game.Db["currentLevel"]["mainRoute"]));
        }

        [Fact]
        public void ReplayingAWonLevelRaisesItsStarsButNotTheCurrentLevelAndContinueGoesToTheMap()
        {
            using var game = Level(2, play: 1);
            game.Run("press TutorialPopupUI.OnPressedConfirm", "wait 3");
            Shoot(game, 26, 15, 5, 8, 24, 22, 3); // the random refills differ from a first play's
            game.Run("wait 8");
            Assert.Equal("Continue", LevelCompleteUI.lcui.continueButtonText.text);
            Assert.Equal((3, 2), (Stars(game, 1), (int)game.Db["currentLevel"]["mainRoute"]));
            Assert.Contains("show WorldDefault", game.Run("press LevelCompleteUI.PressedContinue", "wait 8"));
            Assert.True(BoardManager.bm.IsOnMap);
        }
    }
}
