/*
 * Runs the lives system: up to five lives, each lost life taking twenty minutes to return. The
 * saved livesFullyRecharchedTime is the Unix time when all lives will be full; each loss pushes it
 * later, and the next life falls due one recharge period per still-missing life before it. While
 * below the maximum, Update refreshes the UI, grants due lives and raises the timer event at most
 * once per Unix second. On start and on regaining focus, lives earned while away are added in one
 * step. A timestamp refreshed during play lets a relaunch charge a life for quitting mid-level.
 */
using Lordarex;
using System;
using UnityEngine;

public class LivesManager : MonoBehaviour {
    public delegate void OnLifeTimerUpdated(int secsLeftForNextLife);
    public static event OnLifeTimerUpdated OnLifeTimerUpdatedMethods;

    public delegate void OnLivesChanged(int lives);
    public static event OnLivesChanged OnLivesChangedMethods;

    public static LivesManager lm;

    //NOTE: neither of these should be changeable in prod
    const int maxLives = 5;
    const int rechargeTimeMinutes = 20;

    public int Lives => PlayerDataManager.pdm.playerData.lives;

    int lastUpdateUnixTime;

    bool timerTicking;
    Coroutine updateLevelFlagCorutine;

    void Awake() {
        lm = this;
    }

    void Start() {
        if (IsBelowMaxLives()) CheckLostLifeTime();
        RemoveLivesIfQuitAppDuringLevel();

        GameMode.OnWinMethods += OnGameWin;
        GameMode.OnGiveUpMethods += OnGameGiveUp;

        if (Lives == 0) AdManager.ads.RequestAd(FyberPlugin.AdFormat.REWARDED_VIDEO);
    }

    void OnGameWin() {
        ResetAndStopUpdatingLevelFlag();
    }

    void OnGameGiveUp() {
        ResetAndStopUpdatingLevelFlag();
        AddOrRemoveLives(-1);
    }

    void RemoveLivesIfQuitAppDuringLevel() {
        int time = PlayerDataManager.pdm.GetIsPlayingLevelTime();

        if (time == -1) return; //NOTE: -1 means player didn't quit during level

        PlayerDataManager.pdm.SaveIsPlayingLevelTime(-1);

        // Example: with the last stamp at 10000, a relaunch at 11300 is past 10000 + 1200, so no
        // life is taken; a relaunch at 10500 costs one. The flag is cleared first so the penalty
        // applies once.
        if (Utils.GetUnixTimestamp() > time + GetRechargeTimeSeconds()) return; //NOTE: If over recharge time then they shouldn't be punished

        AddOrRemoveLives(-1);
    }

    void OnApplicationFocus(bool hasFocus) {
        //NOTE: Needed to keep checking whether they quit during level
        if (updateLevelFlagCorutine != null) {
            // Restarting the coroutine writes a fresh timestamp at once, since its loop stores the
            // time before its first wait.
            ResetAndStopUpdatingLevelFlag();
            StartUpdatingLevelFlag();
        }

        if (hasFocus == true && IsBelowMaxLives() == true) CheckLostLifeTime();
    }

    #region Add/Remove/Set

    public void AddOrRemoveLives(int change) {
        if (change == 0) return;

        var pdm = PlayerDataManager.pdm;

        int newAmount = pdm.SaveLivesChange(change);

        if (OnLivesChangedMethods != null) OnLivesChangedMethods(newAmount);
        if (newAmount == GetMaxLives()) StopTimer();

        if (change < 0) {
            // Example: losing one life at time 1000 with no timer running sets the full time to
            // 2200; losing another while ticking moves it to 3400. Gains never move the full time.
            var amountSeconds = Math.Abs(change) * GetRechargeTimeSeconds();

            if (timerTicking == false) {
                pdm.SaveLivesFullyRechargedTimeSet(Utils.GetUnixTimestamp() + amountSeconds);
                StartRechargeTimer();
            } else {
                pdm.SaveLivesFullyRechargedTimeChange(amountSeconds);
            }
        }

        // Fires at the stored full-recharge time.
        LocalNotificationManager.localNotifs.ScheduleFullLivesNotif(pdm.playerData.livesFullyRecharchedTime - Utils.GetUnixTimestamp());
    }

    public void SetLives(int value) {
        value = Mathf.Clamp(value, 0, GetMaxLives());

        var changeAmount = value - Lives;
        AddOrRemoveLives(changeAmount);
    }
    #endregion

    #region Public API
    void Update() {
        if (timerTicking == true) RechargeLifeTimer();
    }
    #endregion

    #region Recharge Logic

    void RechargeLifeTimer() {
        var unixTimestamp = Utils.GetUnixTimestamp();
        // Update runs every frame; this makes the rest run at most once per Unix second.
        if (unixTimestamp == lastUpdateUnixTime) return;

        lastUpdateUnixTime = Utils.GetUnixTimestamp();

        LivesUI.lui.SetTimerText(GetSecsLeftForNextLife());

        if (ShouldRecharge()) RechargeLife();

        if (OnLifeTimerUpdatedMethods != null) OnLifeTimerUpdatedMethods(GetSecsLeftForNextLife());
    }

    void StartRechargeTimer() {
        if (timerTicking) return;

        LivesUI.lui.ShowTimerPanel(true);

        timerTicking = true;
    }

    void RechargeLife() {
        AddOrRemoveLives(1);

        if (IsBelowMaxLives() == false) return;
        StartRechargeTimer();
    }

    public void StopTimer() {
        timerTicking = false;

        LivesUI.lui.ShowTimerPanel(false);
    }

    void CheckLostLifeTime() {
        if (IsBelowMaxLives() == false) return;

        var time = PlayerDataManager.pdm.playerData.livesFullyRecharchedTime;
        var unixTimestamp = Utils.GetUnixTimestamp();

        if (unixTimestamp >= time) {
            SetLives(maxLives);
        } else {
            // Example: 2 lives (3 lost) and the full time 1500 s away give needed 3600, elapsed
            // 2100 and floor(2100 / 1200) = 1 life added. The full time stays put, so the other
            // two still arrive by 1500 s from now.
            var loseTime = time - unixTimestamp;
            var neededRechargeTime = GetLostLives() * GetRechargeTimeSeconds();
            var timeLost = neededRechargeTime - loseTime;

            var amountOfLives = Mathf.FloorToInt(timeLost * 1.0f / (GetRechargeTimeSeconds() * 1.0f));
            if (amountOfLives > 0) {
                time -= amountOfLives * GetRechargeTimeSeconds();
                AddOrRemoveLives(amountOfLives);
            }

            if (timerTicking == false) {
                StartRechargeTimer();
            }
        }
    }

    public int GetSecsLeftForNextLife() {
        var time = PlayerDataManager.pdm.playerData.livesFullyRecharchedTime;
        var unixTimestamp = Utils.GetUnixTimestamp();
        var diff = time - unixTimestamp;

        if (diff > 0) {
            // Steps down by whole recharge periods until at most 1200 remain. Example: 2500 gives
            // 1300, then 100; exactly 2400 stops at 1200.
            int i = diff;
            for (; i > GetRechargeTimeSeconds(); i -= GetRechargeTimeSeconds()) {
            }

            return i;
        } else {
            return 0;
        }
    }

    bool ShouldRecharge() {
        if (IsBelowMaxLives()) {
            var rechargeTime = PlayerDataManager.pdm.playerData.livesFullyRecharchedTime;
            // Example: 2 lives lost with the full time at 3400 makes the next life due at 3400 -
            // 1200 = 2200.
            var shouldRecharge = rechargeTime - ((GetLostLives() - 1) * GetRechargeTimeSeconds()) <= Utils.GetUnixTimestamp();

            if (shouldRecharge) {
                return true;
            }
        }

        return false;
    }
    #endregion

    #region Util
    public bool IsBelowMaxLives() => Lives < maxLives;
    int GetLostLives() => maxLives - Lives;
    static int GetRechargeTimeSeconds() => rechargeTimeMinutes * 60;
    public static int GetMaxLives() => maxLives;
    #endregion

    #region Cheating Corutine Logic
    public void StartUpdatingLevelFlag() {
        updateLevelFlagCorutine = StartCoroutine(UpdateLevelFlag());
    }

    System.Collections.IEnumerator UpdateLevelFlag() {
        do {
            PlayerDataManager.pdm.SaveIsPlayingLevelTime(Utils.GetUnixTimestamp());
            // The loop ends only when the flag reads -1 after a wait, so clearing it elsewhere
            // stops the refresh at the next wake.
            yield return new WaitForSeconds(300);
        }
        while (PlayerDataManager.pdm.GetIsPlayingLevelTime() != -1);
    }

    void ResetAndStopUpdatingLevelFlag() {
        StopCoroutine(updateLevelFlagCorutine);
        updateLevelFlagCorutine = null;
        PlayerDataManager.pdm.SaveIsPlayingLevelTime(-1);
    }
    #endregion

    public bool HasEnoughLivesToPlayLevel() {
        //NOTE: Infinite lives for testing
        if (Debug.isDebugBuild && (bool)Variables.unlimitedLives) return true;

        return Lives > 0;
    }
}
