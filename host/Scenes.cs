/*
 * Registers one builder per scene with SceneManager and assembles each scene's objects when that
 * scene loads. Register first names layers 8 to 10, then builds the shared assets and pool
 * templates, so every builder can reference them. Each builder wires its objects by hand and
 * returns its roots, then Finish runs Placeholders.Fill on each root, so placeholders go only
 * where nothing was set. The scenes share the layer names and the positions set by the constants,
 * e.g. the slingshot's ray masks and the Interactable layer of the plant and watering can.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The three scenes, built in code in place of Unity's scene files: "Persistent" (managers, Sunny, the
    /// panels), whose BoardManager loads "WorldMap" (the map board, its camera and the level route) and
    /// "GameScene" (the puzzle board, grid, slingshot, plant and the puzzle panels). Each builder makes only
    /// what the code reads, then fills the remaining empty art fields with placeholders.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The vertical distance between map level buttons. The camera's highest marker sits at
        /// this times (levels - 1), so 10 levels put it at y 45.
        /// </summary>
        public const float MapLevelSpacing = 5f;
        /// <summary>The map lies this far right of the puzzle: both scenes share one physics world, so the aim must not hit level buttons.</summary>
        public const float MapOffsetX = 100f;

        public static void Register()
        {
            // Layers are named before any builder runs, because GameScene asks NameToLayer and
            // GetMask for these names. An unnamed layer would give -1 from NameToLayer.
            LayerMask.SetLayerName(8, "WallLeft");
            LayerMask.SetLayerName(9, "WallRight");
            LayerMask.SetLayerName(10, "Interactable");
            // Assets comes before Prefabs, because the grid object templates read Assets' sprites
            // and add to its tutorial visuals.
            Assets.Create();
            Prefabs.Register();
            // Builders are only registered here. Each runs when its scene is loaded, starting with
            // "Persistent", which GameHost.Boot loads right after Register.
            SceneManager.RegisterBuilder("Persistent", () => Finish(Persistent()));
            SceneManager.RegisterBuilder("WorldMap", () => Finish(WorldMap()));
            SceneManager.RegisterBuilder("GameScene", () => Finish(GameScene()));
        }

        static void Finish(IEnumerable<GameObject> roots)
        {
            // Fill covers every descendant of a root, including inactive ones such as the lives
            // timer panel.
            foreach (var root in roots) Placeholders.Fill(root);
        }

        static IEnumerable<GameObject> Persistent()
        {
            // All managers share one GameManagers object. Four of them (coin purchaser, purchaser,
            // coin bag and localization) get their CSV tables as text assets here.
            var managers = Obj("GameManagers");
            managers.AddComponent<PlayerDataManager>();
            managers.AddComponent<ProgressionManager>();
            managers.AddComponent<LivesManager>();
            managers.AddComponent<CoinPurchaser>().IAPCoinDataCSV = Text("IAPCoinData");
            managers.AddComponent<Purchaser>().IAPDataCSV = Text("IAPData");
            managers.AddComponent<CoinbagManager>().coinbagCSV = Text("Coinbag");
            managers.AddComponent<LocalizationManager>().localizationCSV = Text("Localization");
            managers.AddComponent<LocalNotificationManager>();
            managers.AddComponent<DevelopmentTools>();
            managers.AddComponent<SoundEffectManager>();
            managers.AddComponent<MusicManager>();
            managers.AddComponent<AmbienceManager>();
            managers.AddComponent<AdManager>();
            managers.AddComponent<DailyPuzzleManager>();
            managers.AddComponent<DoozyUI.UIManager>();

            var sunny = Obj("Sunny");
            var sunnyAnimator = sunny.AddComponent<Animator>();
            sunnyAnimator.runtimeAnimatorController = Animators.Sunny();
            // SunnyAnimation is given the same Animator that holds the Sunny controller with its
            // OneShot layer.
            sunny.AddComponent<SunnyAnimation>().animator = sunnyAnimator;

            var canvas = Obj("PersistentCanvas");
            canvas.AddComponent<Canvas>();
            // BoardManager sits on its own root. Its overlay image is a child of the persistent
            // canvas, and both tunnel fields point at the one WindLeafTunnel from Prefabs.
            var boardManager = Obj("BoardManager").AddComponent<BoardManager>();
            boardManager.overlayImg = Child<Image>(canvas.transform, "Overlay");
            boardManager.windLeafTunnelOne = boardManager.windLeafTunnelTwo = Prefabs.WindLeafTunnel;

            var c = canvas.transform;
            var lives = Panel<LivesUI>("Lives", c);
            // Five hearts, Heart0 to Heart4, each a child of the panel with an Image and a
            // HeartImage.
            lives.hearts = Enumerable.Range(0, 5).Select(i => { var h = Obj("Heart" + i, lives.transform); h.AddComponent<Image>(); return h.AddComponent<HeartImage>(); }).ToArray();
            lives.timerPanel = Obj("TimerPanel", lives.transform);
            lives.lifeTimerText = Child<TMPro.TextMeshProUGUI>(lives.timerPanel.transform, "LifeTimerText");
            // The timer panel is deactivated after its text is added. Finish still fills it,
            // because Fill includes inactive children.
            lives.timerPanel.SetActive(false);
            var coins = Panel<CoinsUI>("Coins", c);
            coins.coinText = new CoinText();
            var bagText = Obj("CoinbagText", coins.transform);
            bagText.AddComponent<TMPro.TextMeshProUGUI>();
            coins.coinbagTextChange = bagText.AddComponent<CoinbagTextChange>();
            // Forty coin-enter sounds, coinEnter0 to coinEnter39, each a SoundEffect whose empty
            // fields Sound fills.
            coins.coinbagTextChange.coinEnterSounds = Enumerable.Range(0, 40).Select(i => Sound("coinEnter" + i)).ToArray();
            var store = Panel<StoreUI>("Store", c);
            store.coinText = new CoinText();
            // The store title is a TextMeshPro label and the settings title a uGUI Text label,
            // each keyed into the localization table.
            Label<LocalizedTMP_Text, TMPro.TextMeshProUGUI>(store.transform, "StoreTitle", "store_header");
            var settings = Panel<SettingsUI>("Settings", c);
            settings.mapBoardLayout = Child<SettingsLayout>(settings.transform, "MapLayout");
            settings.puzzleBoardLayout = Child<SettingsLayout>(settings.transform, "PuzzleLayout");
            Label<LocalizedText, Text>(settings.transform, "SettingsTitle", "settings_header");
            Panel<PopupUI>("Popup", c);
            // Both tutorial panels carry a nested Canvas of their own, and the tiny one is created
            // with locksInput false, so game input stays on while it shows.
            var tutorial = Panel<TutorialPopupUI>("TutorialPopup", c);
            tutorial.gameObject.AddComponent<Canvas>();
            tutorial.visualsDict = Assets.TutorialVisuals;
            Panel<TinyTutorialUI>("TinyTutorial", c, false).gameObject.AddComponent<Canvas>();
            Panel<LoadingUI>("LoadingScreen", c);
            var noLives = Panel<NoLivesUI>("NoLives", c);
            noLives.defaultLayout = Child<NoLivesLayout>(noLives.transform, "DefaultLayout");
            noLives.rewardedLayout = Child<NoLivesLayout>(noLives.transform, "RewardedLayout");
            Panel<RefillLivesUI>("RefillLives", c);
            var bag = Panel<CoinbagUI>("Coinbag", c);
            // The layout children are named after the enum value: ClosedLayout, OpenLayout and
            // FullLayout. Only the full layout also gets a fill-bonus key.
            bag.closedLayout = BagLayout<CoinbagLayout>(bag, CoinbagLayout.CoinLayoutEnum.Closed, "coinbag_closed_button");
            bag.openLayout = BagLayout<CoinbagLayout>(bag, CoinbagLayout.CoinLayoutEnum.Open, "coinbag_open_button");
            bag.fullLayout = BagLayout<CoinbagFullLayout>(bag, CoinbagLayout.CoinLayoutEnum.Full, "coinbag_full_button");
            bag.fullLayout.fillBonusLocalizationString = "coinbag_fillbonus";
            // A purchase button per IAP row: the coin bag's in its panel, the coin packs in the store, each
            // with a label of its coins.
            var iap = CSVParser.GetSheet(Text("IAPData").text);
            // Row 0 is skipped, and column 0 holds the product id. An id that contains "coinbag"
            // puts its button under the coin bag panel with no CoinsText child. Any other id goes
            // to the store with a CoinsText child that carries LocalizedStoreButton.
            for (int i = 1; i < iap.GetLength(1); i++)
            {
                bool coinbag = iap[0, i].Contains("coinbag");
                // Each button is named "PurchaseButton_" plus its id, so duplicate ids would give
                // same-named siblings.
                var button = Child<Lordarex.PurchaseButton>(coinbag ? bag.transform : store.transform, "PurchaseButton_" + iap[0, i]);
                button.iapId = iap[0, i];
                if (!coinbag) Child<TMPro.TextMeshProUGUI>(button.transform, "CoinsText").gameObject.AddComponent<LocalizedStoreButton>();
            }
            Panel<GotCoinbagUI>("GotCoinbag", c);
            Panel<ThreeFreeCansUI>("ThreeFreeCans", c);
            var wheel = Panel<SpinWheelUI>("SpinWheel", c);
            // Eight reward slots, Slot0 to Slot7, all children of the wheel panel.
            wheel.rewardSlots = Enumerable.Range(0, 8).Select(i => Child<SpinWheelReward>(wheel.transform, "Slot" + i)).ToArray();
            // The spin curve runs from value 0 at time 0 to value 1 at time 1.
            wheel.spinCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            wheel.csvDoc = Text("SpinWheel");
            wheel.rewardSprites = Assets.RewardSprites;
            Panel<RewardCardUI>("RewardCard", c).rewardSprites = Assets.RewardSprites;
            Panel<CoinRewardUI>("CoinReward", c);
            Panel<ReallyQuitUI>("ReallyQuit", c);
            // The world overlay leaves input enabled and shows lives and coins. Its daily button
            // is a child of the canvas, not of the panel.
            var worldDefault = Panel<WorldDefaultUI>("WorldDefault", c, false);
            worldDefault.dailyButton = Child<DailyButton>(c, "DailyButton");
            worldDefault.showLives = worldDefault.showCoins = true;
            Panel<CreditsUI>("Credits", c);
            Panel<ChestUI>("Chest", c);
            var webSheets = Obj("WebSheets");
            webSheets.AddComponent<WebSheets>();
            // Only these roots reach Finish. The canvas root covers every panel, label and
            // purchase button, since all were parented under it.
            return new[] { managers, sunny, canvas, boardManager.gameObject, webSheets };
        }

        /// <summary>A fixed label: a text component filled from the localization table by its key.</summary>
        static void Label<TLocalized, TText>(Transform parent, string name, string key) where TLocalized : LocalizedElementWithKey where TText : Component
            => Child<TText>(parent, name).gameObject.AddComponent<TLocalized>().key = key;

        /// <summary>
        /// Names the child after the layout id, points it back at the bag panel, and sets its id
        /// and button text key.
        /// </summary>
        static T BagLayout<T>(CoinbagUI bag, CoinbagLayout.CoinLayoutEnum id, string buttonText) where T : CoinbagLayout
        {
            var layout = Child<T>(bag.transform, id + "Layout");
            layout.myUIElement = bag;
            layout.coinLayoutId = id;
            layout.buttonLocalizationString = buttonText;
            return layout;
        }

        /// <summary>
        /// Creates a named SoundEffect and fills its empty asset fields at once, since Finish only
        /// walks scene objects.
        /// </summary>
        static SoundEffect Sound(string name)
        {
            var sound = Asset<SoundEffect>(name);
            Placeholders.FillAsset(sound);
            return sound;
        }

        static IEnumerable<GameObject> WorldMap()
        {
            var board = Obj("MapBoard");
            var map = board.AddComponent<MapBoard>();
            // The board is marked as the map, as the puzzle board in GameScene is marked as the
            // puzzle.
            map.boardId = BoardEnum.Map;

            // The map's size comes from the route built in Assets: one button per level, with the
            // camera's upper bound at the last button's height.
            int levels = Assets.Route.levels.Length;
            // The rig and the route sit at x MapOffsetX, while MapLowest and MapHighest are
            // separate roots at x 0.
            var rig = Obj("MapCameraRig", null, MapOffsetX);
            var mapCamera = rig.AddComponent<WorldMapCamera>();
            mapCamera.lowestCameraPosTrans = Obj("MapLowest").transform;
            // With 10 levels, the highest marker sits at y 5 × 9 = 45 and the lowest at y 0,
            // matching the first and last button heights.
            mapCamera.highestCameraPosTrans = Obj("MapHighest", null, 0, MapLevelSpacing * (levels - 1)).transform;
            var holder = Obj("MapCameraHolder", rig.transform, 0, 0, -20);
            // The puzzle camera's orthographic size, as one scene's cameras would share it: GameScreenCamera's Start
            // reads it from Camera.main, still this camera then.
            Camera(holder.transform, false, 60f).orthographicSize = 10f;
            // The map board and the camera are given the same holder transform, which sits 20
            // units behind the rig.
            map.cameraHolder = holder.transform;
            // The MapController is not added here; it must already be on the board once MapBoard
            // is added, or GetComponent returns null and Set throws. Its worldMapCam field is set
            // by reflection.
            Set(board.GetComponent<MapController>(), "worldMapCam", mapCamera);

            var route = Obj("LevelRoute", null, MapOffsetX);
            route.AddComponent<BLINDED_AM_ME.Path_Comp>();
            // LevelRoute reads the same route asset whose level count sized this scene.
            route.AddComponent<LevelRoute>().routeData = Assets.Route;
            for (int i = 0; i < levels; i++)
            {
                // Buttons zigzag: even indices at x -1.5 and odd ones at +1.5, each
                // MapLevelSpacing higher. Level3 (i = 2) sits at (-1.5, 10) in the route, which is
                // x 98.5 in the world.
                var button = Obj("Level" + (i + 1), route.transform, i % 2 == 0 ? -1.5f : 1.5f, MapLevelSpacing * i);
                // A solid circle of radius 1.2 on the Default layer, kept out of the puzzle's aim
                // rays by the map offset.
                Circle(button, 1.2f);
                var levelButton = button.AddComponent<LevelButton>();
                levelButton.stars = Enumerable.Range(0, 3).Select(s => Obj("Star" + s, button.transform)).ToArray();
                levelButton.backgroundTheme = Assets.Theme;
            }
            // The markers are returned as roots so that Finish fills them. The buttons are filled
            // through the route root.
            return new[] { board, rig, route, mapCamera.lowestCameraPosTrans.gameObject, mapCamera.highestCameraPosTrans.gameObject };
        }

        static IEnumerable<GameObject> GameScene()
        {
            var board = Obj("PuzzleBoard");
            var puzzle = board.AddComponent<PuzzleBoard>();
            // The board is marked as the puzzle, and it shares its camera holder with
            // GameScreenCamera below.
            puzzle.boardId = BoardEnum.Puzzle;

            // The grid's row 0 sits at y 0 and spans x -5..5; the camera rig follows the lowest row. The walls'
            // faces stand at x ±5, so an aim along a wall ends within the columns an odd row has.
            var grid = Obj("Grid", null, -5f, 0f);
            // PuzzleGrid and PoolManager share the Grid object, and the pool clones the templates
            // that Prefabs registered.
            grid.AddComponent<PuzzleGrid>();
            grid.AddComponent<PoolManager>();
            // The ceiling's box spans x -6 to 6 and y 0.5 to 1.5, just above row 0 and past both
            // walls' inner faces.
            var ceiling = Obj("Ceiling", null, 0f, 1f);
            Box(ceiling, 12f, 1f);
            // Each wall is 1 wide and 100 tall, centred at y -40, so it covers y -90 to 10. The
            // left wall's centre at x -5.5 puts its inner face at x -5, and the right wall's at
            // +5.
            var wallLeft = Obj("WallLeft", null, -5.5f, -40f);
            // The layer comes from the names set in Register; if the name were unregistered,
            // NameToLayer would give -1.
            wallLeft.layer = LayerMask.NameToLayer("WallLeft");
            Box(wallLeft, 1f, 100f);
            var wallRight = Obj("WallRight", null, 5.5f, -40f);
            wallRight.layer = LayerMask.NameToLayer("WallRight");
            Box(wallRight, 1f, 100f);

            var rig = Obj("GameCameraRig");
            var screenCamera = rig.AddComponent<GameScreenCamera>();
            var holder = Obj("GameCameraHolder", rig.transform, 0, 0, -10);
            // With an orthographic half-height of 10, the view is 20 units tall. The holder's z of
            // -10 puts the camera in front of the board plane.
            Camera(holder.transform, true, 10f);
            screenCamera.cameraHolder = puzzle.cameraHolder = holder.transform;
            // sunnyParent is private and set by reflection. It sits at the rig's lower right,
            // beside the plant.
            Set(puzzle, "sunnyParent", Obj("SunnyParent", rig.transform, 3.5f, -6.5f).transform);

            // The slingshot is a child of the camera rig, so it keeps its place on screen as the
            // rig follows the grid.
            var slingshotObj = Obj("Slingshot", rig.transform, 0f, -7f);
            var slingshot = slingshotObj.AddComponent<Slingshot>();
            slingshot.animator = slingshotObj.AddComponent<Animator>();
            slingshot.animator.runtimeAnimatorController = Animators.Slingshot();
            // Each mask holds the Default layer, where the grid objects sit, plus one wall's
            // layer.
            slingshot.hitRightWall = LayerMask.GetMask("Default", "WallLeft");
            slingshot.hitLeftWall = LayerMask.GetMask("Default", "WallRight");
            slingshot.bandHolder = Obj("BandHolder", slingshotObj.transform, 0f, 0.5f).transform;
            // Slot 0 hangs under the band holder, so it moves with the band. Slots 1 and 2 wait
            // beside the slingshot at (-1.6, -0.8) and (-2.7, -1.1).
            slingshot.ammoSlots = new[] { Child<AmmoSlot>(slingshot.bandHolder, "AmmoSlot0"), Child<AmmoSlot>(slingshotObj.transform, "AmmoSlot1", -1.6f, -0.8f), Child<AmmoSlot>(slingshotObj.transform, "AmmoSlot2", -2.7f, -1.1f) };
            // The sling points sit 0.5 to each side of the band holder, which is itself 0.5 above
            // the slingshot.
            slingshot.slingPoints = new[] { Obj("SlingPointLeft", slingshot.bandHolder, -0.5f).transform, Obj("SlingPointRight", slingshot.bandHolder, 0.5f).transform };
            slingshot.slingLines = new[] { Child<LineRenderer>(slingshotObj.transform, "SlingLineLeft", -0.8f), Child<LineRenderer>(slingshotObj.transform, "SlingLineRight", 0.8f) };
            // Each band line holds exactly two points.
            foreach (var line in slingshot.slingLines) line.positionCount = 2;
            // The dead zones mark heights 1.5 above and 2.2 below the slingshot.
            slingshot.deadZoneTop = Obj("DeadZoneTop", slingshotObj.transform, 0f, 1.5f).transform;
            slingshot.deadZoneBot = Obj("DeadZoneBot", slingshotObj.transform, 0f, -2.2f).transform;
            slingshot.aimLine = Child<AimLine>(slingshotObj.transform);
            slingshot.aimingSoundLooper = Child<SoundLooper>(slingshotObj.transform);
            slingshot.ammoCountMesh = Child<TMPro.TextMeshPro>(slingshotObj.transform, "AmmoCount", 0f, -1.2f);
            Obj("ForceField", rig.transform, 0f, -5.2f).AddComponent<ForceField>().gameObject.AddComponent<SpriteRenderer>();

            // The plant and the can sit on the Interactable layer with the Interactable tag and
            // solid circles, at the rig's lower right next to the slingshot.
            var plantObj = Obj("PowerupPlant", rig.transform, 3.5f, -7.5f);
            plantObj.tag = "Interactable";
            plantObj.layer = LayerMask.NameToLayer("Interactable");
            Circle(plantObj, 1f);
            var plant = plantObj.AddComponent<PowerupPlant>();
            plant.animator = plantObj.AddComponent<Animator>();
            plant.animator.runtimeAnimatorController = Animators.PowerupPlant();
            var can = Obj("WateringCan", rig.transform, 4.6f, -9f);
            can.tag = "Interactable";
            can.layer = LayerMask.NameToLayer("Interactable");
            Circle(can, 0.6f);
            can.AddComponent<WateringCan>();

            var systems = Obj("PuzzleSystems");
            systems.AddComponent<LevelGenerator>();
            systems.AddComponent<BubbleShooter>();
            // CycleManager starts with an empty, non-null add-on list.
            systems.AddComponent<CycleManager>().addOnsToActivateBetween = new List<BubbleAddon>();
            systems.AddComponent<StarMeter>();
            // ScoreManager's board canvas is a plain child transform of the systems object.
            systems.AddComponent<ScoreManager>().gameBoardCanvas = Obj("GameBoardCanvas", systems.transform).transform;
            // The slot machine's reel icon is a sibling SpriteRenderer, not one of its own
            // children.
            Child<SlotMachine>(systems.transform).reelIcon = Child<SpriteRenderer>(systems.transform, "ReelIcon");
            Child<ParticleSystem>(systems.transform, "HoverEffect").gameObject.AddComponent<HoverEffect>();
            Child<CheerAudience>(systems.transform);

            var background = Obj("Background");
            var generator = background.AddComponent<BackgroundGenerator>();
            // The generator has the single meadow theme from Assets to choose from.
            generator.bgThemes = new[] { Assets.Theme };
            var bgTemplate = Obj("BGSprite", background.transform);
            var bgSprite = bgTemplate.AddComponent<BGSprite>();
            bgSprite.spriteRend = Child<SpriteRenderer>(bgTemplate.transform, "Sprite");
            // The BGSprite template shows the cloud, the theme's first duplicable sprite.
            bgSprite.spriteRend.sprite = Assets.Theme.duplicableSprites[0].sprite;

            var canvas = Obj("GameCanvas");
            canvas.AddComponent<Canvas>();
            var c = canvas.transform;
            // The in-game HUD leaves input enabled while it shows.
            var gameUI = Panel<GameUI>("Game", c, false);
            gameUI.settingsButton = Child<Lordarex.UIButton>(gameUI.transform, "SettingsButton");
            // TopHolder is created with a RectTransform and parented without keeping its world
            // position.
            gameUI.topHolder = new GameObject("TopHolder", typeof(RectTransform)).GetComponent<RectTransform>();
            gameUI.topHolder.SetParent(gameUI.transform, false);
            gameUI.starImages = Children<Image>(gameUI.transform, 3, "Star");
            // Four show-star sounds (showStar0 to showStar3) but three star-reach sounds
            // (starReach0 to starReach2).
            gameUI.showStarSounds = Enumerable.Range(0, 4).Select(i => Sound("showStar" + i)).ToArray();
            gameUI.starReachHUDSounds = Enumerable.Range(0, 3).Select(i => Sound("starReach" + i)).ToArray();
            var complete = Panel<LevelCompleteUI>("LevelComplete", c);
            complete.starImages = Children<Image>(complete.transform, 3, "Star");
            complete.continueButton = Child<Lordarex.UIButton>(complete.transform, "ContinueButton");
            complete.closeButton = Child<Lordarex.UIButton>(complete.transform, "CloseButton");
            complete.confetti = Child<LevelCompleteConfetti>(complete.transform);
            // Two confetti systems, Confetti0 and Confetti1, under the confetti child.
            complete.confetti.confettiParticles = Children<ParticleSystem>(complete.confetti.transform, 2, "Confetti");
            Panel<LevelFailedUI>("LevelFailed", c);
            Panel<NoMovesUI>("NoMoves", c);
            Panel<NoCansUI>("NoCans", c);
            // c.Find("PuzzleBrief") returns the panel just made, because Panel names its object
            // after the element name.
            Panel<PuzzleBriefUI>("PuzzleBrief", c).starImages = Children<Image>(c.Find("PuzzleBrief"), 3, "Star");
            Panel<ClaimRewardUI>("ClaimReward", c);
            Panel<NewPowerupUI>("NewPowerup", c);
            // The walls, ceiling and grid are separate roots, so Finish fills each of them.
            return new[] { board, grid, ceiling, wallLeft, wallRight, rig, systems, background, canvas };
        }
    }
}
