/*
 * Builds the shared asset instances in code, once, before any scene builder runs: the level route
 * from a CSV sheet plus one JSON text per level, a meadow background theme with one duplicable
 * cloud, and the reward, key-and-lock, portal and tutorial-visual assets. The results sit in
 * public static fields that Prefabs and Scenes read, so Create must run before either of them
 * registers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The game's data assets that the editor would hold: the route built from the route table and the level
    /// JSON in src/Resources, and plain instances of the art assets (blank sprites) the code indexes into.
    /// </summary>
    static class Assets
    {
        public static LVLRouteData Route;
        public static BackgroundTheme Theme;
        public static RewardSprites RewardSprites;
        public static KeyAndLockSprites KeyAndLockSprites;
        public static PortalAppearances PortalAppearances;
        public static TutorialVisualsDict TutorialVisuals;

        public static void Create()
        {
            Route = Asset<LVLRouteData>("mainRoute");
            string[,] sheet = CSVParser.GetSheet(Text("mainRoute").text);
            // The sheet is indexed [column, row]. Row 0 is skipped, so the range covers rows 1 to
            // GetLength(1) - 1, and columns 0 to 5 give id, mode, blueprint, reward, tutorial and
            // map event. Each level's JSON is loaded from "Levels/" plus its id. A sheet with 3
            // rows yields 2 levels.
            Route.levels = Enumerable.Range(1, sheet.GetLength(1) - 1).Select(row => new LevelData(new LVLRouteData.SheetData
            {
                id = sheet[0, row], gameMode = sheet[1, row], levelBlueprint = sheet[2, row],
                reward = sheet[3, row], tutorialAtStart = sheet[4, row], mapEvent = sheet[5, row],
            }, Text("Levels/" + sheet[0, row]))).ToArray();

            var cloud = Asset<BGSpriteSettings>("cloud");
            cloud.sprite = Sprite("cloud");
            cloud.moveAnims = BGAnimMove.BopUpAndDown;
            cloud.scaleAnims = BGAnimScale.Cloudlike;
            Theme = Asset<BackgroundTheme>("meadow");
            Theme.uniqueSprites = new List<BGSpriteSettings>();
            // The cloud is the theme's only duplicable sprite. GameScene reads
            // duplicableSprites[0] for its background template, so this list must not be left
            // empty.
            Theme.duplicableSprites = new List<BGSpriteSettings> { cloud };
            Theme.topGradient = new Gradient(); Theme.midGradient = new Gradient(); Theme.botGradient = new Gradient();

            RewardSprites = Asset<RewardSprites>("rewardSprites");
            // Set goes by reflection, so the string must match the field name exactly. If the
            // field is renamed, GetField returns null and Set throws.
            Set(RewardSprites, "coinSprites", new[] { Sprite("coins_few"), Sprite("coins_some"), Sprite("coins_many") });
            Set(RewardSprites, "wateringCanSprite", Sprite("wateringCan"));

            KeyAndLockSprites = Asset<KeyAndLockSprites>("keyAndLockSprites");
            KeyAndLockSprites.keyAndLockSprites = new[] { Sprite("lock_A"), Sprite("lock_B") };

            PortalAppearances = Asset<PortalAppearances>("portalAppearances");
            // Each appearance lists the main sprite first and the ring sprite second, the same
            // order as the portal's two sprite renderers in Prefabs.
            PortalAppearances.portalAppearances = new[] { "A", "B" }
                .Select(g => new PortalAppearance { sprites = new[] { Sprite("portal_" + g), Sprite("portal_ring_" + g) }, particleColor = Color.white }).ToArray();

            // Prefabs.Register adds the match-bubbles entry to this asset's visuals afterwards.
            TutorialVisuals = Asset<TutorialVisualsDict>("tutorialVisuals");
        }
    }
}
