/*
 * Boots the game headlessly through HostRun and drives it with scripted commands ("wait", "tap",
 * "drag", "press"), then checks the written save (game.Db), the logged output and the live
 * singletons. Most tests build a save JSON with Save, boot from it, and wait a few seconds so the
 * map or first level is up before acting. Tap and MapY turn map state into commands and readings:
 * Tap aims at a level button through the main camera, and MapY reads the height that drags scroll.
 * Each HostRun is disposed at the end of its using scope, so every case starts from its own boot.
 */
using System;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Boot and the save, the map, the boot-time unlocks, tapping a level, and a level built from its JSON.</summary>
    public class BootAndMapTests
    {
        /// <summary>A save at <paramref name="level"/>, stars[i] on level i + 1; no spin wheel or daily popup due.</summary>
        static string Save(int level, int[] stars = null, int bag = 0, int can = 0, int lives = 5, string route = "mainRoute") =>
            "{\"currentLevel\":{\"" + route + "\":" + level + "},\"currentRoute\":\"" + route + "\",\"savedRouteData\":{\"" + route + "\":{"
            + string.Join(",", (stars ?? new int[0]).Select((s, i) => $"\"{i + 1}\":{{\"numberOfStars\":{s}}}")) + "}},"
            + $"\"coins\":120,\"lives\":{lives},\"livesFullyRecharchedTime\":2100000000,\"isPlayingLevelTime\":-1,\"coinsInBag\":{bag},"
            + $"\"wateringCanCharges\":{can},\"latestDailySpinDate\":991231,\"hasShownDailyPopup\":true,\"meta\":{{\"testGroup\":\"a\"}}}}";

        /// <summary>
        /// Looks the button up on the current route, so it is only used after the boot wait has
        /// loaded the route.
        /// </summary>
        static LevelButton Button(int level) => ProgressionManager.pm.GetCurrentRoute().GetLevelButton(level);

        /// <summary>
        /// Projects the button's world position through the main camera, so the tap lands on the
        /// button wherever the map has scrolled.
        /// </summary>
        static string Tap(int level)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(Button(level).transform.position);
            // InvariantCulture writes the coordinates with a '.' decimal point whatever the
            // machine's culture, so the command text is the same on every machine.
            return string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y);
        }

        /// <summary>
        /// Used as the map's scroll position: it starts at the current level's button and, on this
        /// route, stays between 0 and 65 however far it is dragged.
        /// </summary>
        static float MapY => GameObject.Find("MapCameraRig").transform.position.y;

        [Fact]
        public void Boot_AFreshSaveIsCreatedWithItsDefaultsAndGoesStraightIntoLevel1()
        {
            // No save is passed, so boot logs the missing db.json and writes defaults: 50 coins, 5
            // lives, -1 for both the can charges and the bag, and a test group of a, b or c. A
            // fresh save goes to level 1's brief rather than the map.
            using var game = new HostRun();
            string output = game.Run("wait 4");
            Assert.Contains("db.json does not exist.", game.Output);
            JObject db = game.Db;
            Assert.Equal(1, (int)db["currentLevel"]["mainRoute"]);
            Assert.Equal((50, 5, -1, -1), ((int)db["coins"], (int)db["lives"], (int)db["wateringCanCharges"], (int)db["coinsInBag"]));
            Assert.Contains((string)db["meta"]["testGroup"], new[] { "a", "b", "c" });
            Assert.Contains("[ui] show PuzzleBrief", output);
            Assert.Equal("L01", BoardManager.bm.Puzzle.levelID);
        }

        [Fact]
        public void Boot_ATruncatedSaveIsReplacedByAFreshOne()
        {
            // The save text stops in the middle of a key, so reading it throws
            // JsonReaderException. The 120 coins it held are gone: the save is rebuilt with the
            // defaults.
            using var game = new HostRun("{\"coins\":120,\"currentLevel\":{\"mainRo");
            string output = game.Run("wait 4");
            Assert.Contains("JsonReaderException", game.Output);
            Assert.Equal((1, 50), ((int)game.Db["currentLevel"]["mainRoute"], (int)game.Db["coins"]));
            Assert.Contains("[ui] show PuzzleBrief", output);
        }

        [Fact]
        public void Boot_AnOldSaveIsLoadedAndItsMainRouteKeyMovedToMainRoute()
        {
            // With route "main", the level and star data sit under "main". After boot the same
            // values are expected under "mainRoute", with the "main" entry removed. Level 3 is
            // past level 1, so boot opens the map (WorldDefault) rather than a brief.
            using var game = new HostRun(Save(3, new[] { 2, 3 }, route: "main"));
            string output = game.Run("wait 3");
            JObject db = game.Db;
            Assert.Equal("{\"mainRoute\":3}", db["currentLevel"].ToString(Newtonsoft.Json.Formatting.None));
            Assert.Equal("mainRoute", (string)db["currentRoute"]);
            Assert.Equal(3, (int)db["savedRouteData"]["mainRoute"]["2"]["numberOfStars"]);
            Assert.Null(db["savedRouteData"]["main"]);
            Assert.Equal(120, (int)db["coins"]);
            Assert.Contains("[ui] show WorldDefault", output);
            Assert.Equal(3, ProgressionManager.pm.GetCurrentLevel());
            Assert.Equal(2, Button(1).stars.Count(s => s.activeSelf));
        }

        [Fact]
        public void Map_ShowsTheRouteFromTheSaveAndScrollsWithADragWithinItsBounds()
        {
            // Stars 3,1,0,2 on levels 1–4 with the current level 5: buttons 1–5 are unlocked and
            // 6–14 locked. The last ten buttons show no stars, and the camera starts at level 5's
            // button.
            using var game = new HostRun(Save(5, new[] { 3, 1, 0, 2 }));
            game.Run("wait 3");
            var route = ProgressionManager.pm.GetCurrentRoute();
            Assert.Equal(Enumerable.Range(1, 14).Select(i => i > 5), Enumerable.Range(1, 14).Select(i => Button(i).IsLocked));
            Assert.Equal(new[] { 3, 1, 0, 2 }.Concat(new int[10]), Enumerable.Range(1, 14).Select(i => Button(i).stars.Count(s => s.activeSelf)));
            Assert.True(Button(6).lockVisual.activeSelf);
            Assert.True(Button(4).chestOpened.activeSelf); // level 4's chest: completed
            Assert.Equal(5, route.GetComponent<BLINDED_AM_ME.Path_Comp>().updatedToLevel);
            Assert.Equal(Button(5).transform.position.y, MapY);

            // A short drag keeps the map near the bottom. Three long drags one way and then three
            // the other show that scrolling stops at 65 and at 0 rather than going past them.
            game.Run("drag 540 800 540 1400 0.3", "wait 2");
            Assert.InRange(MapY, 0f, 19f);
            game.Run("drag 540 1600 540 300 0.3", "wait 3", "drag 540 1600 540 300 0.3", "wait 3", "drag 540 1600 540 300 0.3", "wait 3");
            Assert.Equal(65f, MapY); // the highest level's y
            game.Run("drag 540 300 540 1600 0.3", "wait 3", "drag 540 300 540 1600 0.3", "wait 3", "drag 540 300 540 1600 0.3", "wait 3");
            Assert.Equal(0f, MapY);
        }

        [Fact]
        public void BootUnlocks_TheCoinbagAndTheCanAreUnlockedWithTheirPanelsOnceTheRouteHasPassedTheirLevels()
        {
            // Both unlocks are pending (-1) and level 6 is past the levels they depend on. Boot
            // shows the coin bag panel first and the can panel only after its confirm. The charges
            // read 0 while that panel waits and become 3 when it is pressed.
            using var game = new HostRun(Save(6, new[] { 3, 3, 3, 3, 3 }, bag: -1, can: -1));
            string output = game.Run("wait 3");
            Assert.Contains("[ui] show GotCoinbag", output);
            Assert.Equal(18, (int)game.Db["coinsInBag"]); // 2 × 15 stars, clamped to Claimable − 2
            output = game.Run("press GotCoinbagUI.PressConfirm", "wait 1");
            Assert.Contains("[ui] show ThreeFreeCans", output);
            Assert.Equal(0, (int)game.Db["wateringCanCharges"]);
            output = game.Run("press ThreeFreeCansUI.OnPressButton", "wait 1");
            Assert.Equal(3, (int)game.Db["wateringCanCharges"]);
            Assert.Contains("[ui] show WorldDefault", output);
        }

        [Fact]
        public void BootUnlocks_TheCoinbagWaitsUntilItsLevelIsPassedAndThenCountsThePassedLevelsStars()
        {
            // Level 3's reward is the coin bag: at level 3 it is not passed yet, so winning it unlocks the bag once.
            using (var game = new HostRun(Save(3, new[] { 3, 1 }, bag: -1, can: -1)))
            {
                // At level 3, level 3 itself is not yet won, so the bag stays locked and boot goes
                // straight to the map.
                string output = game.Run("wait 3");
                Assert.DoesNotContain("GotCoinbag", output);
                Assert.Contains("[ui] show WorldDefault", output);
                Assert.False(PlayerDataManager.pdm.playerData.IsCoinBagUnlocked());
            }
            // At level 4 the bag unlocks with 2 coins for each of the 3+1+2 = 6 stars, which is
            // 12. The can's level is not yet passed, so its charges stay -1 and its panel never
            // appears.
            using (var game = new HostRun(Save(4, new[] { 3, 1, 2 }, bag: -1, can: -1)))
            {
                string output = game.Run("wait 3", "press GotCoinbagUI.PressConfirm", "wait 1");
                Assert.Contains("[ui] show GotCoinbag", output);
                Assert.DoesNotContain("ThreeFreeCans", output);
                Assert.Equal((12, -1), ((int)game.Db["coinsInBag"], (int)game.Db["wateringCanCharges"]));
            }
        }

        [Fact]
        public void TapLevel_AnUnlockedLevelStartsThroughTheTransitionBriefAndTutorialPopup()
        {
            // Half a second after the tap the map is still shown and the camera is zooming. After
            // five more seconds level 1 is on the board, and dismissing the brief and then the
            // tutorial starts play.
            using var game = new HostRun(Save(3, new[] { 3, 1 }));
            game.Run("wait 3");
            string output = game.Run(Tap(1), "wait 0.5");
            Assert.Contains("[ui] hide WorldDefault", output);
            Assert.True(BoardManager.bm.IsOnMap);
            Assert.True(DOTween.IsTweening(BoardManager.bm.Map.cameraHolder)); // zooming in on the button
            output = game.Run("wait 5");
            Assert.True(BoardManager.bm.IsOnPuzzleBoard);
            Assert.Equal("L01", BoardManager.bm.Puzzle.levelID);
            Assert.Contains("[ui] show PuzzleBrief", output);
            Assert.Contains("[ui] show TutorialPopup", game.Run("press PuzzleBriefUI.Hide", "wait 1"));
            Assert.Contains("[ui] show Game", game.Run("press TutorialPopupUI.OnPressedConfirm", "wait 3"));
            Assert.True(BoardManager.bm.Puzzle.isPlaying);
        }

        [Fact]
        public void TapLevel_ALockedLevelOnlyPlaysItsAnimationAndWithNoLivesTheNoLivesPanelOpens()
        {
            // With level 3 current, level 4 is locked: tapping it only tweens the button. Tapping
            // level 3 with 0 lives opens NoLives, the map stays, and no level button is bound to
            // the puzzle.
            using var game = new HostRun(Save(3, new[] { 3, 1 }, lives: 0));
            game.Run("wait 3");
            string output = game.Run(Tap(4));
            Assert.True(DOTween.IsTweening(Button(4).transform));
            Assert.DoesNotContain("NoLives", output);
            output = game.Run("wait 1", Tap(3), "wait 3");
            Assert.Contains("[ui] show NoLives", output);
            Assert.True(BoardManager.bm.IsOnMap);
            Assert.Null(BoardManager.bm.Puzzle.levelButton);
        }

        [Fact]
        public void Level_IsBuiltFromItsJsonWithSettingsAddonsModeAndAmmo()
        {
            // Level 6 is the current level in Save(6), so tapping it starts it. The asserts check
            // single slots of its JSON: a lock in group A, a key, a "random" slot built as one of
            // the three colours, a ladybug aimed at slot 20, two connectors, the mode, a
            // FreeRechargeLB component, and 14 ammo both as a count and as the displayed text.
            using var game = new HostRun(Save(6));
            game.Run("wait 3");
            game.Run(Tap(6), "wait 6");
            var grid = PuzzleGrid.pg;
            Assert.Equal("A", ((LockGridObj)grid[2]).Group);
            Assert.IsType<KeyGridObj>(grid[8]);
            Assert.Contains(grid[5].GetType(), new[] { typeof(RedBubble), typeof(YellowBubble), typeof(BlueBubble) }); // "random"
            Assert.Equal(20, ((BubbleGridObj)grid[11]).bubbleAddons.OfType<LadybugAddon>().Single().targetIndex);
            Assert.Single(((BubbleGridObj)grid[0]).bubbleAddons.OfType<ConnectorAddon>());
            Assert.Single(((BubbleGridObj)grid[10]).bubbleAddons.OfType<ConnectorAddon>());
            Assert.IsType<DestroyAllBubblesMode>(GameMode.gm);
            Assert.NotNull(GameMode.gm.GetComponent<FreeRechargeLB>());
            Assert.Equal((14, "14"), (Slingshot.ss.AmmoCount, Slingshot.ss.ammoCountMesh.text));
        }

        [Fact]
        public void Level_ABackgroundSpriteWithNoAnimationFlagsSetStillBuildsTheBackground()
        {
            // Both animation fields of the first theme's first duplicable sprite are zeroed before
            // the first level is built. The level must still build all 21 grid slots with no
            // exception in the output.
            using var game = new HostRun();
            BackgroundGenerator.bg.bgThemes[0].duplicableSprites[0].moveAnims = 0;
            BackgroundGenerator.bg.bgThemes[0].duplicableSprites[0].scaleAnims = 0;
            game.StartFirstLevel();
            Assert.DoesNotContain("Exception", game.Output);
            Assert.Equal(21, PuzzleGrid.pg.Count);
        }

        [Fact]
        public void Level_EveryLevelOfTheRouteBuildsAsItsJsonSaysWithoutErrors()
        {
            // Each level gets its own boot at level 14, so every button is unlocked; StartLevel is
            // called directly rather than through a tap. The using var inside the loop disposes
            // each run before the next level.
            for (int level = 1; level <= 14; level++)
            {
                using var game = new HostRun(Save(14));
                game.Run("wait 3");
                var levelData = ProgressionManager.pm.GetCurrentRoute().routeData.levels[level - 1];
                JSONNode json = JSON.Parse(levelData.JsonTextAsset.text);
                Button(level).StartLevel();
                game.Run("wait 8");
                Assert.True(BoardManager.bm.Puzzle.levelID == levelData.id, levelData.id);
                for (int i = 0; i < json["gridObjects"].Count; i++)
                {
                    string name = json["gridObjects"][i].Value;
                    // A "null" entry is skipped, so no grid object is checked for it.
                    if (name == "null") continue;
                    string built = PuzzleGrid.pg[i].GetType().Name;
                    // A "random" entry passes for any ColorBubble subtype; every other entry must
                    // build a type whose name equals the JSON string.
                    Assert.True(name == "random" ? PuzzleGrid.pg[i] is ColorBubble : built == name, $"{levelData.id} slot {i}: {name} built as {built}");
                    // Reflection finds a Group property on any grid type that has one, so every
                    // such type is checked against its settings entry "index_<i>" without listing
                    // the types.
                    var group = PuzzleGrid.pg[i].GetType().GetProperty("Group");
                    if (group != null) Assert.Equal(json["gridObjectSettings"]["index_" + i]["group"].Value, group.GetValue(PuzzleGrid.pg[i]));
                }
                // The mode's class name must equal the JSON "gameMode" string, and the slingshot's
                // ammo must equal "ammoAmount".
                Assert.Equal(json["gameMode"].Value, GameMode.gm.GetType().Name);
                Assert.Equal(json["ammoAmount"].AsInt, Slingshot.ss.AmmoCount);
                Assert.DoesNotContain("Exception", game.Output);
            }
        }
    }
}
