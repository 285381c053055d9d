using System;
using System.Linq;
using Lordarex;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    /// <summary>Lives, coins, the coin bag, the store, the spin wheel, the daily puzzle and the settings, from the start program.</summary>
    public class EconomyTests
    {
        /// <summary>A save on the map at the given level; times are seconds from the test's clock (see Clock).</summary>
        static string Save(int level = 3, int lives = 5, int fullIn = 0, int coins = 100, string extra = "")
            => "{\"currentLevel\":{\"mainRoute\":" + level + "},\"currentRoute\":\"mainRoute\",\"savedRouteData\":{\"mainRoute\":{\"1\":{\"numberOfStars\":3},\"2\":{\"numberOfStars\":2}}},"
               + "\"coins\":" + coins + ",\"lives\":" + lives + ",\"livesFullyRecharchedTime\":" + (Now + fullIn) + ",\"isPlayingLevelTime\":-1,\"coinsInBag\":0,"
               + "\"hasShownDailyPopup\":true,\"latestDailySpinDate\":999999," + extra + "\"meta\":{\"testGroup\":\"a\",\"lastLoadedStorePrices\":{}}}";

        static readonly DateTime T0 = DateTime.UtcNow;
        static int Now => (int)(T0 - DateTime.UnixEpoch).TotalSeconds;

        /// <summary>Pins the game's clock at T0 plus the given seconds (a boot resets it, so set it after one).</summary>
        static void Clock(int seconds) => Utils.UtcNow = () => T0.AddSeconds(seconds);

        static HostRun Boot(string db, int seed = 1)
        {
            var game = new HostRun(db, seed: seed);
            Clock(0);
            return game;
        }

        const string LoseLevel1 = "press LevelButton.StartLevel|wait 4|press PuzzleBriefUI.Hide|wait 2|press TutorialPopupUI.OnPressedConfirm|wait 3|"
            + "press SettingsUI.Show|press SettingsUI.OnPressQuitLevel|press ReallyQuitUI.OnReallyQuit|wait 3";

        static string Run(HostRun game, string lines) => game.Run(lines.Split('|'));

        [Fact]
        public void LivesRechargeFromTheSavedTimeAlsoWhileAwayAndTheTimerCountsDown()
        {
            // 3 lives lost, all back in 2000 s: 1600 s have passed, one life is credited at start.
            using var game = Boot(Save(lives: 2, fullIn: 2000));
            game.Run("wait 2");
            Assert.Equal(3, (int)game.Db["lives"]);
            Assert.Equal("13:20", LivesUI.lui.lifeTimerText.text);
            Assert.True(LivesUI.lui.timerPanel.activeSelf);

            Clock(15);
            game.Run("wait 1");
            Assert.Equal("13:05", LivesUI.lui.lifeTimerText.text);

            // The next life comes due while the game runs, the one after while it is away.
            Clock(800);
            game.Run("wait 1");
            Assert.Equal(4, (int)game.Db["lives"]);
            Clock(2000);
            game.Run("focus false", "focus true", "wait 1");
            Assert.Equal(5, (int)game.Db["lives"]);
            Assert.False(LivesUI.lui.timerPanel.activeSelf);
        }

        [Fact]
        public void LosingSpendsALifeAndQuittingMidLevelCostsOneOnTheNextStart()
        {
            string db;
            using (var game = Boot(Save()))
            {
                Run(game, "wait 3|" + LoseLevel1);
                Assert.Equal(4, (int)game.Db["lives"]);
                Assert.Equal(Now + 1200, (int)game.Db["livesFullyRecharchedTime"]);
                // Quit during the retried level: the level flag stays in the save.
                Run(game, "press LevelFailedUI.OnPressedRetry|wait 5");
                Assert.Equal(Now, (int)game.Db["isPlayingLevelTime"]);
                db = game.Db.ToString();
            }
            using (var game = Boot(db))
            {
                game.Run("wait 2");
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
