/*
 * Abstract base for the puzzle game modes. It holds the turn, win and loss flow that subclasses
 * share, while each subclass supplies the objective, the completion test, the camera height and
 * the force-field setup. The active instance is published in the static gm between
 * RequestedFromPool and Pooled, and static events let other code react to new turns, a near win, a
 * near loss, a win or giving up. WinGame, NoMovesLeft and Lose are coroutines that chain UI
 * screens by polling each screen's isShowing flag, and they end in the next level, a retry or the
 * map.
 */
using System.Collections;
using UnityEngine;
using Lordarex;
using SimpleJSON;
using DG.Tweening;
using EZCameraShake;
using Lordarex.Debugging;

   
public abstract class GameMode : PoolableObject {

    public delegate void OnCloseToLosing();
    public static event OnCloseToLosing OnCloseToLosingMethods;

    public delegate void OnCloseToWinning();
    public static event OnCloseToWinning OnCloseToWiningMethods;

    public delegate void OnNewTurn();
    public static event OnNewTurn OnNewTurnMethods;

    public delegate void OnWin();
    public static event OnWin OnWinMethods;

    public delegate void OnGiveUp();
    public static event OnGiveUp OnGiveUpMethods;

    public static GameMode gm;

    public Sprite objectiveIcon;
    public Sprite briefIcon;
    public string briefLocalizationKey;

    /// <summary>
    /// -1 means nothing has been shown yet; UpdateObjectiveText only pushes values that differ from
    /// this one, and Pooled resets it so a reused instance sends its first value.
    /// </summary>
    int objectiveNumber = -1;
    /// <summary>
    /// Limits the almost-there message and the close-to-winning event to one firing per use of this
    /// instance.
    /// </summary>
    bool hasShownAlmostThereMessage = false;

    /// <summary>
    /// Written by SaveLevelCompleted during WinGame, then read to set up the level-complete screen
    /// and to decide whether Continue starts the next level.
    /// </summary>
    bool completedLevelFirstTime = false;

    public abstract IEnumerator InizializeMode(JSONNode settings);

    public abstract float GetNewCameraPosY(float currentPosY);
    public abstract bool IsLevelCompleted();

    protected abstract void ForceFieldSettings();
    protected abstract int GetObjectiveNumber();
    protected abstract bool IsCloseToWinning();

    public override void RequestedFromPool() {
        base.RequestedFromPool();
        gm = this;
    }

    public override void Pooled() {
        this.objectiveNumber = -1;
        gm = null;
        this.hasShownAlmostThereMessage = false;
        base.Pooled();
    }

    /// <summary>
    /// Compares the puzzle's object total with what is still in play. Example: 50 needed, 20
    /// objects left in the grid and 10 shots in the slingshot give (50 - 30) / 50 = 0.4; if objects
    /// plus ammo exceed the total, the ratio turns negative and Clamp01 makes it 0.
    /// </summary>
    public virtual float GetStarProgress() {
        int amountNeededForSuccess = BoardManager.bm.Puzzle.jsonData.NumberOfGridObjects;
        int amountMovesLeft = PuzzleGrid.pg.Count + Slingshot.ss.AmmoCount;
        int actualAmount = amountNeededForSuccess - amountMovesLeft;
        return Mathf.Clamp01((float)actualAmount / (float)amountNeededForSuccess);
    }

    public void NewTurn() {
        if (OnNewTurnMethods != null) OnNewTurnMethods();

        // Unlike the almost-there check below, this event fires on every turn while the condition
        // holds.
        if (this.IsCloseToLosing() && OnCloseToLosingMethods != null) OnCloseToLosingMethods();


        if (!this.hasShownAlmostThereMessage && this.IsCloseToWinning()) {
            this.hasShownAlmostThereMessage = true;
            GameUI.gu.ShowAlmostThere();
            if (OnCloseToWiningMethods != null) OnCloseToWiningMethods();
        }
        Slingshot.ss.Reload();
    }

    public bool IsMovesLeft() {
        // A full powerup meter counts as a move left even when the slingshot is empty.
        if (PowerupPlant.pp.HasFullMana()) {
            return true;
        }

        return Slingshot.ss.AmmoCount > 0;
    }

    public void UpdateObjectiveText() {
        int newObjective = this.GetObjectiveNumber();
        if (newObjective == this.objectiveNumber) return;
        this.objectiveNumber = newObjective;

        GameUI.gu.SetObjectiveText(newObjective);
    }

    bool IsCloseToLosing() {
        int amountMovesLeft = Slingshot.ss.AmmoCount;
        // 8 or fewer shots left counts as close to losing; powerup mana plays no part here.
        return amountMovesLeft <= 8;
    }

    /// <summary>
    /// Runs the full win sequence: celebration, clearing the board, saving progress, rewards, the
    /// level-complete screen, an optional ad and then the next level or the map. Each wait loop
    /// polls once per frame.
    /// </summary>
    public virtual IEnumerator WinGame() {

        if (OnWinMethods != null) OnWinMethods();

        BoardManager.bm.Puzzle.isPlaying = false;
        MusicManager.mm.StartPlayingTrack(MusicManager.mm.winMusic);

        if (Debug.isDebugBuild) {
            this.PrintAmmoStatsDebug();
        }

        Lordarex.UIElement.HideAllUIExcept(GameUI.gu);
        GameUI.gu.HideSettingsButton();



        // Queued star animations must finish before the win banner shows; the same wait repeats
        // after the remaining bubbles are shot out.
        while (GameUI.gu.IsShowingStarOrStarsInQueue) {
            yield return null;
        }

        GameUI.gu.ShowYouWin();
        yield return new WaitForSeconds(1f);

        if (StarMeter.sm.ShouldGetThirdStar()) {
            StarMeter.sm.GetThirdStar = true;
            StarMeter.sm.UpdateMeter();
        }

        PuzzleGrid.pg.DropAllRemainingGridObjects();

        CycleManager.cm.ActivateAddons();

        yield return StartCoroutine(Slingshot.ss.ShootOutRemainingBubbles());


        while (CycleManager.cm.ShouldWaitForNextTurn) {
            yield return null;
        }

        while (GameUI.gu.IsShowingStarOrStarsInQueue) {
            yield return null;
        }
        GameUI.gu.Hide();

        // Progress is saved before any reward screen, so completedLevelFirstTime is set by the
        // time the level-complete screen reads it.
        this.SaveLevelCompleted();

        // Only one reward screen runs: the chest first, else the coin bag, else the subclass's
        // ShowRewardBackpack, which does nothing in this base class.
        if (BoardManager.bm.Puzzle.HasReward()) {
            if (BoardManager.bm.Puzzle.HasChestReward) {
                BoardManager.bm.Puzzle.levelButton.UpdateChest();
                ChestUI.cui.Show();
                while (ChestUI.cui.isShowing) {
                    yield return null;
                }
            } else if (BoardManager.bm.Puzzle.HasCoinbagReward) {
                ProgressionManager.pm.UnlockCoinbagWithCorrectAmountOfStars(BoardManager.bm.Puzzle.GetLevelNumber());
                GotCoinbagUI.gcb.Show();
                while (GotCoinbagUI.gcb.isShowing) {
                    yield return null;
                }
            } else {
                yield return StartCoroutine(this.ShowRewardBackpack());
            }
        }


        this.LevelWinCameraAnim();

        LevelCompleteUI.lcui.SetCompletedLevelFirstTime(this.completedLevelFirstTime);
        LevelCompleteUI.lcui.Show();

        yield return new WaitForSeconds(1.2f);

        BackgroundGenerator.bg.MoveAllToTheSides();

        while (LevelCompleteUI.lcui.isShowing) {
            yield return null;
        }
        yield return StartCoroutine(this.TryShowAdAndWait());

        // Going straight to the next level needs all three conditions: Continue was chosen, this
        // was the first completion and the puzzle unlocks a new level. Any other case goes to the
        // map.
        if (LevelCompleteUI.lcui.SelectedCloseAction == LevelCompleteUI.CloseAction.Continue &&
            this.completedLevelFirstTime &&
            BoardManager.bm.Puzzle.UnlocksNewLevel()) {
            BoardManager.bm.ExitLevelAndStartNext();
            yield break;
        }

        BoardManager.bm.PuzzleToMapTransition(this.completedLevelFirstTime);
    }

    void PrintAmmoStatsDebug() {
        // Ammo used is the starting stash length minus the current ammo; for example, 30 at start
        // and 12 left logs 18 used.
        int startAmount = BoardManager.bm.Puzzle.jsonData.ammoStash.Length;
        int actualAmount = Slingshot.ss.AmmoCount;
        Debug.LogFormat("Ammo used: {0}, Ammo left: {1}, Starting ammo: {2} \n(ammo used is not correct if player bought ammo)", startAmount - actualAmount, actualAmount, startAmount);

    }

    protected virtual IEnumerator ShowRewardBackpack() {
        yield break;
    }

    void SaveLevelCompleted() {
        LevelButton levelButton = BoardManager.bm.Puzzle.levelButton;

        if (BoardManager.bm.Puzzle.IsPlayingDaily()) {
            // A daily puzzle stores today's date as the latest daily completed and is always
            // treated as a first completion.
            PlayerDataManager.pdm.SaveLatestDailyCompleted(ExtensionMethods.DateToInt(System.DateTime.Today));
            completedLevelFirstTime = true;
        } else {
            this.completedLevelFirstTime = ProgressionManager.pm.SaveLevelCompleted(levelButton.RouteName);
        }
    }

    /// <summary>
    /// Moves the camera holder to local z -13 over 1 s and then to 50 over 4 s. A second sequence
    /// starts a sideways sway at 2 s (x to 1 until 3 s, to -1 until 4 s, back to 1 until 5 s), and
    /// a one-off shake is added on top.
    /// </summary>
    void LevelWinCameraAnim() {
        Transform camTransform = GameScreenCamera.cs.cameraHolder;

        Sequence shakeCamSequence = DOTween.Sequence();
        shakeCamSequence.Append(camTransform.DOLocalMoveZ(-13f, 1f).SetEase(Ease.InOutSine));
        shakeCamSequence.Append(camTransform.DOLocalMoveZ(50f, 4).SetEase(Ease.InOutSine));

        Sequence sideShakeCamSequence = DOTween.Sequence();
        sideShakeCamSequence.Insert(2f, camTransform.DOLocalMoveX(1f, 1f).SetEase(Ease.InOutSine));
        sideShakeCamSequence.Append(camTransform.DOLocalMoveX(-1f, 1f).SetEase(Ease.InOutSine));
        sideShakeCamSequence.Append(camTransform.DOLocalMoveX(1f, 1f).SetEase(Ease.InOutSine));

        CameraShaker.Instance.ShakeOnce(3, 1f, 0, 2);
    }

    /// <summary>
    /// Choosing Buy starts BuyMoves without waiting for it; every other choice, including none,
    /// loses the level.
    /// </summary>
    public IEnumerator NoMovesLeft() {

        CameraShaker.Instance.ShakeOnce(3, 1f, 0, 2);
        yield return new WaitForSeconds(0.5f);

        NoMovesUI.nmui.Show();

        while (NoMovesUI.nmui.isShowing) {
            yield return null;
        }
        switch (NoMovesUI.nmui.SelectedCloseAction) {
            case NoMovesUI.CloseAction.Buy:
                StartCoroutine(this.BuyMoves());
                yield break;
            case NoMovesUI.CloseAction.none:
            default:
                this.Lose();
                yield break;
        }
    }

    IEnumerator BuyMoves() {
        SunnyAnimation.sunnyAnim.RunHappyAnimation();
        yield return new WaitForSeconds(0.7f);
        GameUI.gu.PlayBuyMovesParticle();
        yield return new WaitForSeconds(1.7f);

        // The new stash has one entry per purchased bubble, each left null, and it replaces the
        // slingshot's stash before the shooter is loaded.
        System.Type[] newAmmoStash = new System.Type[NoMovesUI.nmui.AmountOfPurchasedBubbles];
        Slingshot.ss.SetAmmoStash(newAmmoStash);

        Slingshot.ss.LoadShooter();
    }

    public void Lose() {
        BoardManager.bm.Puzzle.isPlaying = false;
        GameUI.gu.HideSettingsButton();
        StartCoroutine(this.LoseEnumerator());
    }

    IEnumerator LoseEnumerator() {
        // Input and the lives display are held under the "GiveUp" key until the failed screen is
        // up, then released under the same key.
        PlayerController.DisableInput("GiveUp");
        LivesUI.lui.Show("GiveUp");
        MusicManager.mm.StartPlayingTrack(MusicManager.mm.loseMusic);

        // A failure is sent to analytics only for levels the player has not yet completed.
        if (ProgressionManager.pm.IsPlayingUncompletedLevel()) {
            LordarexAnalytics.Progression.LogLevelFailed();
        }

        yield return new WaitForSeconds(0.5f);

        if (GameMode.OnGiveUpMethods != null) GameMode.OnGiveUpMethods();

        yield return new WaitForSeconds(0.7f);

        LevelFailedUI.lfui.Show();

        PlayerController.EnableInput("GiveUp");
        LivesUI.lui.Hide("GiveUp");

        while (LevelFailedUI.lfui.isShowing) {
            yield return null;
        }

        switch (LevelFailedUI.lfui.SelectedCloseAction) {
            case LevelFailedUI.CloseAction.Retry:
                // Retry without enough lives opens the no-lives screen and stops here, with no ad
                // and no retry.
                bool hasEnoughLives = LivesManager.lm.HasEnoughLivesToPlayLevel();
                if (!hasEnoughLives) {
                    NoLivesUI.nlui.Show();
                    yield break;
                }
                yield return StartCoroutine(this.TryShowAdAndWait());
                BoardManager.bm.Puzzle.RetryLevel();
                yield break;
            case LevelFailedUI.CloseAction.Quit:
                yield return StartCoroutine(this.TryShowAdAndWait());
                BoardManager.bm.PuzzleToMapTransition(false);
                yield break;
            // A missing choice is logged as an exception and then handled the same way as Quit.
            default:
                Debug.LogException("No close action selected".ToException());
                yield return StartCoroutine(this.TryShowAdAndWait());
                BoardManager.bm.PuzzleToMapTransition(false);
                yield break;
        }
    }

    IEnumerator TryShowAdAndWait() {
        // The coroutine waits only if an interstitial was actually shown for this level number;
        // otherwise it ends without waiting.
        bool showedInterstitial = AdManager.ads.TryShowInterstitial(BoardManager.bm.Puzzle.GetLevelNumber());
        if (showedInterstitial) {
            while (AdManager.ads.IsShowingInterstitial) {
                yield return null;
            }
        }
    }
}
