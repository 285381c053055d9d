/*
 * Each test boots a fresh HostRun and then drives it in one of two ways: through script lines
 * (drag, tap, press, wait, grid), or directly through FingersScript touches and Engine steps. It
 * checks the results in the "grid" printout, in the game's static singletons, and in private
 * fields read by reflection. StartFirstLevel has to run before any shot, because the brief and
 * tutorial popups are still open until then. Hold, Move and Up keep a finger down across asserts,
 * so the aim state can be inspected mid-gesture.
 */
using System;
using System.Linq;
using System.Reflection;
using DigitalRubyShared;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Play in a level, from the start program. The screen is 1080x1920 px, 96 px a unit; the camera rig rests
    /// at y -7.8, so the band sits at screen y 384, the dead zone spans y 77..432, the magazine's second and
    /// third slots are at (386, 211) and (281, 182), the plant at (876, 240) and the watering can at (982, 96).
    /// </summary>
    public class PlayTests
    {
        [Fact]
        public void AShotStraightUpLandsBetweenTwoRedsAndTheThreePopWithScore()
        {
            using var game = new HostRun();
            game.StartFirstLevel();
            string before = game.Run("grid");
            Assert.Contains("15:RedBubble 16:RedBubble", before);
            Assert.Contains("magazine RedBubble YellowBubble ammo 12 score 0", before);

            // A drag straight up from below the band fires straight up, landing between reds 15
            // and 16 so that the three reds pop.
            string after = game.Run("drag 540 1000 540 1400 0.3", "wait 4", "grid");
            Assert.DoesNotContain("15:", after);
            Assert.DoesNotContain("16:", after);
            Assert.Contains("magazine YellowBubble", after);
            Assert.Contains("ammo 11 score 45", after);
        }

        [Fact]
        public void TheAimLineAndPopIndicatorFollowADragInBothModesTheDeadZoneCancelsAndAQuickReleaseIsATap()
        {
            using var game = new HostRun();
            game.StartFirstLevel();
            var ss = Slingshot.ss;
            // A drag released after only 0.05 s counts as a tap, so nothing fires and the ammo
            // stays at 12.
            Assert.Contains("ammo 12", game.Run("drag 540 1000 540 1400 0.05", "wait 1", "grid"));

            // The finger is held up and to the right, which aims at slot 30 while the gesture is
            // still open.
            Hold(540, 1000, 840, 1400);
            var aim = Field<AimData>(ss, "visualAimData");
            Assert.True(ss.animator.GetBool("IsAiming"));
            Assert.Equal(30, aim.SlotAimingAt.index);
            Assert.True(aim.directions[0] == ss.bandHolder.up);
            // The dots count one per 0.75 units along the first segment, from the loaded bubble to
            // the first waypoint, rounded down by the int cast.
            Assert.Equal((int)(Vector2.Distance(ss.ammoSlots[0].transform.position, aim.Waypoints[0]) / 0.75f), InUse<AimDot>().Length);
            // The indicator circle sits on the centre of the aimed slot.
            Assert.Equal(GridSlotManager.GetGridSlot(30).localPosition, (Vector2)InUse<AimIndicatorCircle>().Single().transform.localPosition);

            // y 300 lies inside the dead zone (77..432).
            Move(540, 300); // into the dead zone
            Assert.False(ss.animator.GetBool("IsAiming"));
            Up(540, 300);
            // Releasing in the dead zone fires nothing and returns every dot and circle to the
            // pool.
            Assert.Empty(InUse<AimDot>());
            Assert.Empty(InUse<AimIndicatorCircle>());

            // The touch starts below the dead zone at y 60, which selects slingshot mode, where
            // the pull direction is reversed.
            Hold(540, 60, 300, 20); // slingshot mode: a pull down and to the left aims up and to the right
            Assert.True(ss.bandHolder.up.x > 0.3f && ss.bandHolder.up.y > 0.8f);
            Assert.Single(InUse<AimIndicatorCircle>());
            Move(540, 600); // back over the dead zone's top, which is dead in this mode
            Assert.False(ss.animator.GetBool("IsAiming"));
            Up(540, 600);
            // Neither cancelled gesture fired, so the ammo and the score are unchanged.
            Assert.Contains("ammo 12 score 0", game.Run("grid"));
        }

        [Fact]
        public void AShotBouncesOffTheRightWallAndLandsInTheSlotItAimedAt()
        {
            using var game = new HostRun();
            game.StartFirstLevel();
            Hold(860, 899, 860, 900);
            var aim = Field<AimData>(Slingshot.ss, "visualAimData");
            // One bounce gives two waypoints: the hit on the wall and the end of the path.
            Assert.Equal(2, aim.Waypoints.Length);
            Assert.Equal(4.8f, aim.Waypoints[0].x, 2); // the wall's face less the cast's radius
            // The aimed slot and the loaded bubble are captured before release, so the landing can
            // be compared with the aim.
            int slot = aim.SlotAimingAt.index;
            var bubble = Slingshot.ss.ammoMagazine[0];

            FingersScript.Instance.TouchUp(0, 860, 900);
            float furthestRight = 0;
            // The frames are stepped by hand so the bubble's largest x can be recorded; passing
            // 4.5 shows it actually went to the wall instead of flying straight.
            for (int i = 0; i < 60; i++) { Engine.Step(); furthestRight = Mathf.Max(furthestRight, bubble.transform.position.x); }
            Assert.True(furthestRight > 4.5f);
            Assert.Contains("ammo 11", game.Run("wait 3", "grid"));
            // The fired bubble itself now fills the slot, snapped to its centre.
            Assert.Same(bubble, PuzzleGrid.pg[slot]);
            Assert.Equal(GridSlotManager.GetGridSlot(slot).localPosition, (Vector2)bubble.transform.localPosition);
        }

        [Fact]
        public void AnAimAlongTheWallPastAnOddRowsLastSlotStillLandsOnTheBoard()
        {
            using var game = new HostRun();
            game.StartFirstLevel();
            // The drag ends at x 60, aiming steeply left along the wall; the landing must resolve
            // to a real slot instead of throwing.
            string output = game.Run("drag 540 1000 60 877 0.3", "wait 4", "grid");
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("20:BlueBubble 23:RedBubble", output);
            Assert.Contains("ammo 11", output);
        }

        [Fact]
        public void ThreeOfAColourPopWithScoreAndABubbleThatHungFromThemDrops()
        {
            using var game = new HostRun();
            game.StartFirstLevel();
            Assert.Contains("magazine YellowBubble RedBubble", game.Run("drag 540 1000 540 1400 0.3", "wait 4", "grid"));
            // Tapping the magazine's second slot swaps the two bubbles, so red is loaded again.
            Assert.Contains("magazine RedBubble YellowBubble", game.Run("tap 386 211", "wait 1", "grid"));

            // This shot pops nothing, so the basics tutorial popup opens and has to be confirmed
            // before play continues.
            string hung = game.Run("drag 700 1399 700 1400 0.3", "wait 4", "press TutorialPopupUI.OnPressedConfirm", "wait 1", "grid");
            Assert.Contains("17:YellowBubble 18:YellowBubble 19:BlueBubble 20:BlueBubble 28:RedBubble", hung);

            string after = game.Run("drag 640 1399 640 1400 0.3", "wait 4", "grid");
            // The trailing newline shows that 20 ends the printout, so the red at 28, which hung
            // from the popped yellows, has gone.
            Assert.Contains("14:BlueBubble 19:BlueBubble 20:BlueBubble\n", after);
            Assert.Contains("ammo 9 score 115", after); // 45 for the first three, 45 for these three, 25 for the drop
        }

        [Fact]
        public void ALooseChunkDropsItsBubblesUnlessAnAnchorHoldsItAndLeavesItsOtherObjects()
        {
            using var game = new HostRun();
            game.StartFirstLevel();
            // Takes an object from the pool at the slot's position and registers it in the grid,
            // skipping a shot.
            GridObject Put(Type type, int slot)
            {
                var obj = (GridObject)PoolManager.pm.RequestFromPool(type, GridSlotManager.GetGridSlot(slot).localPosition, false);
                PuzzleGrid.pg.AddToGrid(obj, slot);
                return obj;
            }
            Put(typeof(RedBubble), 33); // row 3, under an empty row
            Put(typeof(BlueBubble), 36).isAnchor = true;
            Put(typeof(BlueBubble), 37);
            Put(typeof(KeyGridObj), 40);
            // One frame runs before the drop is counted.
            Engine.Step();

            Assert.Equal(2, PuzzleGrid.pg.DropBubbles());
            game.Run("wait 2");
            // Only red 33 leaves: the anchored blue holds its neighbour 37, and the key at 40
            // stays even though nothing holds it.
            Assert.Equal(new[] { false, true, true, true }, new[] { 33, 36, 37, 40 }.Select(PuzzleGrid.pg.Contains));
        }

        [Fact]
        public void AtTurnEndAColourNoLongerOnTheBoardIsSwappedOutOfTheMagazine()
        {
            using var game = new HostRun();
            game.StartFirstLevel();
            // The pink goes into the magazine's second place, behind the loaded red.
            Slingshot.ss.ReplaceNextBubble(typeof(PinkBubble)); // as the developer tools load a colour
            Assert.Contains("magazine RedBubble PinkBubble", game.Run("grid"));

            string after = game.Run("drag 540 1000 540 1400 0.3", "wait 4", "grid");
            Assert.Contains("ammo 11 score 45", after);
            // Once the turn ends, pink is swapped out because no pink bubble is on the board.
            Assert.DoesNotContain("Pink", after);
        }

        [Fact]
        public void TheCameraFollowsTheBirdUpAndTheForceFieldDropsTheLowestRowItReaches()
        {
            using var game = new HostRun(Save(2));
            // Save(2) boots on the map; the wait lets the map finish loading.
            game.Run("wait 3");
            // A bird level, loaded as the developer tools load a downloaded one: a pillar of reds down the left
            // edge to row 15 and a full row 4, under which the bird stops.
            var cells = Enumerable.Repeat("null", 159).ToArray();
            // Two rows hold 21 slots and odd rows start 11 later, so index = row / 2 * 21 + row %
            // 2 * 11; for row 15 that is 7 * 21 + 11 = 158, the last of the 159 cells.
            for (int row = 0; row <= 15; row++) cells[row / 2 * 21 + row % 2 * 11] = "\"RedBubble\"";
            // Row 4 starts at 4 / 2 * 21 = 42 and holds 11 slots, 42 to 52.
            for (int i = 42; i < 53; i++) cells[i] = "\"BlueBubble\"";
            var puzzle = BoardManager.bm.Puzzle;
            // The loaded level is removed before its id and JSON are replaced, and the transition
            // then builds the new one.
            puzzle.RemoveLevel();
            puzzle.levelID = "tall";
            puzzle.levelJSON = "{\"gameMode\":\"SaveTheBirdMode\",\"gameModeSettings\":{},\"activePowerup\":\"\",\"ammoAmount\":5,\"specifiedAmmo\":[],"
                + "\"gridObjectSettings\":{},\"addons\":[],\"gridObjects\":[" + string.Join(",", cells) + "]}";
            BoardManager.bm.RunMapToPuzzleTrans();

            game.Run("wait 2");
            Assert.Equal(-12.36f, GameScreenCamera.cs.transform.position.y, 2); // 1.4 above the row below the lowest
            Assert.True(PuzzleGrid.pg.Contains(158));
            game.Run("wait 12");
            Assert.Equal(-8.06f, GameScreenCamera.cs.transform.position.y, 2); // 3.76 under the bird at row 5
            // The force field has removed the red at 158 on row 15, but the red at 147 on row 14
            // remains.
            Assert.False(PuzzleGrid.pg.Contains(158));
            Assert.True(PuzzleGrid.pg.Contains(147));
        }

        [Fact]
        public void TheSessionPowerupGrowsADepositAndPopsChargeItTheCanFillsItIntoTheMagazineAndTheNoCansPanelSellsCans()
        {
            using var game = new HostRun(Save(7, cans: 1));
            game.Run("wait 3", "tap 415 960", "wait 4", "press PuzzleBriefUI.Hide", "wait 1", "press PopupUI.OnPressedConfirm", "wait 3");
            var plant = PowerupPlant.pp;
            // The plant's state is private, so it is read by reflection through Field.
            Assert.Equal(typeof(SunBubble), Field<Type>(plant, "activePowerup"));
            Assert.True(Field<bool>(plant, "hasSeed"));
            Assert.True(WateringCan.wc.Coll2D.enabled);

            Assert.Contains("ammo 13", game.Run("tap 876 240", "wait 8", "grid")); // the loaded bubble goes into the plant
            Assert.Equal(20f, Field<float>(plant, "manaAmount"));
            Assert.IsType<SunBubble>(plant.powerup);

            // The can at (982, 96) spends the save's single charge.
            game.Run("tap 982 96", "wait 8");
            Assert.Equal(0, (int)game.Db["wateringCanCharges"]);
            var magazine = Magazine();
            Assert.Equal(3, magazine.Length);
            Assert.Equal("SunBubble", magazine[0]);
            Assert.Equal(20f, Field<float>(plant, "manaAmount")); // given back after the full plant's reload
            Assert.Contains("ammo 14", game.Run("tap 876 240", "wait 1", "grid")); // a loaded powerup is not deposited

            game.Run("tap 386 211", "wait 1");
            // Tapping the second slot rotates all three, [a, b, c] becoming [c, a, b]; tapping the
            // third slot then turns them back to [a, b, c].
            Assert.Equal(new[] { magazine[2], magazine[0], magazine[1] }, Magazine());
            game.Run("tap 281 182", "wait 1");
            Assert.Equal(magazine, Magazine());

            Assert.Contains("[ui] show NoCans", game.Run("tap 982 96", "wait 1"));
            game.Run("press NoCansUI.OnPressBuyCans", "wait 1");
            // The coins start at 500, as set by this file's Save.
            Assert.Equal(500 - CoinPurchaser.cp.GetPrice("wateringCan_refill"), (int)game.Db["coins"]);
            Assert.Equal(CoinPurchaser.cp.GetAmount("wateringCan_refill"), (int)game.Db["wateringCanCharges"]);
            game.Run("tap 982 96", "wait 2"); // with a powerup in the magazine the can only shakes
            Assert.Equal(CoinPurchaser.cp.GetAmount("wateringCan_refill"), (int)game.Db["wateringCanCharges"]);

            game.Run("drag 540 1000 540 1400 0.3", "wait 4");
            Assert.Equal(14, PuzzleGrid.pg.Count); // the sun's two rings
            Assert.Equal(27f, Field<float>(plant, "manaAmount"));

            // Leaving the level while drops are in the air leaves no drop counted for the next level.
            game.Run("press SettingsUI.OnPressQuitLevel", "press ReallyQuitUI.OnReallyQuit", "wait 3");
            // Drops are reported to the plant after the level has been left, as if they were still
            // in flight.
            for (int i = 0; i < 20; i++) plant.BubblePoppedOrDropped(Vector2.zero, new Color(1, 0, 0, 1));
            game.Run("press LevelFailedUI.OnPressedQuit", "wait 8");
            Assert.False(plant.gameObject.activeSelf);
            // The pending-drop counter has been reset, so nothing carries over into the next
            // level.
            Assert.Equal(0, Field<int>(plant, "currentAmountOfManaParticles"));
        }

        [Theory]
        [InlineData("Snow", "5:YellowBubble 7:BlueBubble", "4: 6: 15: 16: 26:")]
        [InlineData("Thunder", "5:YellowBubble 6:BlueBubble", "4: 15: 26:")]
        [InlineData("Sun", "3:YellowBubble 7:BlueBubble", "4: 5: 6: 14: 15: 16: 17: 26:")]
        [InlineData("Tornado", "4:RedBubble 5:RedBubble 6:RedBubble 7:BlueBubble", "14:BlueBubble 17:YellowBubble 26:")]
        public void APowerupShotStraightUpDoesItsEffect(string powerup, string kept, string gone)
        {
            // A debug build accepts the console command that loads a powerup.
            using var game = new HostRun(debugBuild: true);
            game.StartFirstLevel();
            Assert.Contains(powerup + "Bubble", game.Run("console [GAME] Load With " + powerup, "wait 1", "grid"));
            // The loaded powerup sits in the third magazine place; tapping it brings it to the
            // front.
            game.Run("tap 281 182", "wait 1");
            Assert.Equal(powerup + "Bubble", Magazine()[0]);

            // The sound is checked only 0.1 s after firing, while the shot's audio source is still
            // in the scene.
            game.Run("drag 540 1000 540 1400 0.3", "wait 0.1");
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<PoolableAudioSource>(), s => s.pSource.clip == ((SoundEffect)Slingshot.ss.powerUpShootSQ).clip);
            string after = game.Run("wait 6", "grid");
            Assert.Contains(kept, after);
            // The leading space stops "4:" from matching inside "14:" or "24:".
            foreach (var slot in gone.Split(' ')) Assert.DoesNotContain(" " + slot, after);
            if (powerup == "Tornado") Assert.Contains("magazine RedBubble RedBubble", after); // the colour it hit is next
        }

        /// <summary>
        /// Builds a save with 500 coins and five lives; cans defaults to -1 unless a count is
        /// given.
        /// </summary>
        static string Save(int level, int cans = -1) =>
            "{\"currentLevel\":{\"mainRoute\":" + level + "},\"currentRoute\":\"mainRoute\",\"coins\":500,\"lives\":5,\"coinsInBag\":0,\"wateringCanCharges\":" + cans
            + ",\"hasShownDailyPopup\":true,\"latestDailySpinDate\":" + DateTime.Today.DateToInt() + ",\"meta\":{\"hasBeenPromptedForNotifs\":true}}";

        /// <summary>
        /// Reads a private instance field by name; a wrong name makes GetField return null and
        /// GetValue then throws.
        /// </summary>
        static T Field<T>(object obj, string name) => (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);

        static string[] Magazine() => Slingshot.ss.ammoMagazine.Select(b => b.GetType().Name).ToArray();

        /// <summary>
        /// Counts the scene objects of T that are not in the pool's unused set; if T has no unused
        /// pool yet, every object found counts.
        /// </summary>
        static T[] InUse<T>() where T : PoolableObject =>
            UnityEngine.Object.FindObjectsOfType<T>().Where(o => !(PoolManager.pm.unused.TryGetValue(typeof(T), out var pool) && pool.Contains(o))).ToArray();

        /// <summary>A finger down, moved to a point, and held there for 0.3 s.</summary>
        static void Hold(float x1, float y1, float x2, float y2)
        {
            FingersScript.Instance.TouchDown(0, x1, y1);
            // One frame lets the touch-down register before the finger moves.
            Engine.Step();
            Move(x2, y2);
            Engine.RunSeconds(0.3f);
        }

        static void Move(float x, float y)
        {
            FingersScript.Instance.TouchMove(0, x, y);
            Engine.RunFrames(2);
        }

        static void Up(float x, float y)
        {
            FingersScript.Instance.TouchUp(0, x, y);
            // A full second lets the release, and any shot it fires, play out.
            Engine.RunSeconds(1);
        }
    }
}
