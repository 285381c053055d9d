/*
 * Shown when the player has no lives. It offers a coin refill to full lives or, when ads allow, a
 * rewarded video worth one life. While it is up it listens to the life timer: it shows the
 * countdown and closes itself once a life has come back. Either way of getting lives then retries
 * the puzzle, or starts the level button it was opened from. Closing from a puzzle returns to the
 * map, after an interstitial ad if one is shown.
 */
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NoLivesUI : Lordarex.UIElement {

    public static NoLivesUI nlui;

    public NoLivesLayout defaultLayout, rewardedLayout;
    NoLivesLayout currentLayout;
    bool rewarded;

    /// <summary>
    /// Set through SetOpenedFromLvlButton and cleared on every Hide, so it lasts only for one
    /// showing.
    /// </summary>
    LevelButton openedFrom;

    const string coinPurchaseId = "lives_full";

    void Awake()
    {
        nlui = this;
    }

    [ContextMenu("Show")]
    public override void Show()
    {
        base.Show();

        // Hides the layout from the earlier showing before picking the one for this showing.
        if (currentLayout != null)
            currentLayout.HideLayout();

        rewarded = AdManager.ads.ShouldShowRewarded();

        // This subscription is paired with the removal in Hide.
        LivesManager.OnLifeTimerUpdatedMethods += OnLifeTimerUpdated;

        if (rewarded)
        {
            AdManager.ads.RequestAd(FyberPlugin.AdFormat.REWARDED_VIDEO);
            currentLayout = rewardedLayout;
        }
        else
        {
            currentLayout = defaultLayout;
        }

        currentLayout.ShowLayout();
    }


    public override void Hide()
    {
        base.Hide();
        openedFrom = null;
        LivesManager.OnLifeTimerUpdatedMethods -= OnLifeTimerUpdated;
    }

    void OnLifeTimerUpdated(int secsLeftForNextLife)
    {
        // A life restored by the timer closes the panel through the same path as the close button,
        // including the return to the map from a puzzle.
        if (LivesManager.lm.Lives > 0)
        {
            OnPressClose();
        }
        else
        {
            currentLayout.timerText.SetText(Lordarex.Utils.GetTimerFormatted(secsLeftForNextLife));
        }
    }

    public void PressBuyLives()
    {
        bool bought = CoinPurchaser.cp.TryBuyItem(coinPurchaseId);
        if(!bought)
        {
            StoreUI.sui.Show();
            return;
        }

        // A successful purchase sets lives straight to the maximum instead of adding to the
        // current count.
        LivesManager.lm.SetLives(LivesManager.GetMaxLives());
        OpenOrRetryLevel();
    }

    public void PressWatchRewarded()
    {
        bool validShow = AdManager.ads.TryShowRewarded(OnRewardedWatched);
        Debug.Log("TryShowRewarded success = " + validShow);
        // When no ad could be shown, the method returns without moving the next rewarded time.
        if (!validShow)
        {
            return;
        }

        // Stamps the next rewarded offer one hour ahead: a timestamp of 1,000,000 gives 1,003,600.
        // It is saved here on a successful show, apart from OnRewardedWatched.
        int currTimeStamp = Lordarex.Utils.GetUnixTimestamp();
        int newTimeStamp = currTimeStamp + 3600;
        PlayerDataManager.pdm.SaveRewardedReadyTime(newTimeStamp);
    }

    void OnRewardedWatched()
    {
        LivesManager.lm.SetLives(LivesManager.lm.Lives + 1);
        OpenOrRetryLevel();
    }

    void OpenOrRetryLevel()
    {
        // On the puzzle board the puzzle is retried. On the map the remembered button starts its
        // level. In any other case only the panel hides.
        if (BoardManager.bm.IsOnPuzzleBoard)
        {
            BoardManager.bm.Puzzle.RetryLevel();
        }
        else if (BoardManager.bm.IsOnMap && openedFrom != null)
        {
            openedFrom.StartAfterShortDelay();
        }

        Hide();
    }

    public void OnPressClose()
    {
        // Hide runs first, so openedFrom is cleared and the timer handler removed before any ad or
        // transition starts.
        Hide();

        if (!BoardManager.bm.IsOnPuzzleBoard)
            return;

        // The transition is passed to TryShowInterstitial as a callback. When the call returns
        // false, the transition runs directly below instead.
        bool transition = AdManager.ads.TryShowInterstitial(BoardManager.bm.Puzzle.GetLevelNumber(),
                                                            false,
                                                            () => PuzzleToMapTransition());

        if (!transition)
        {
            PuzzleToMapTransition();
        }
    }

    void PuzzleToMapTransition()
    {
        BoardManager.bm.PuzzleToMapTransition(false);
    }

    public void SetOpenedFromLvlButton(LevelButton from)
    {
        openedFrom = from;
    }
}
