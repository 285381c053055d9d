/*
 * Puts a daily-puzzle button into one of three visible states: Locked, Available or Disabled.
 * UpdateState picks the state from the unlock flag and ProgressionManager, stores it, and reports
 * whether it changed. Nothing is redrawn until UpdateButtonGUI runs, which shows the matching
 * container and starts a looping wiggle for Available. OnClick plays a refusal punch unless the
 * daily is available; when it is, it starts the daily level or shows the no-lives screen.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Lordarex;

public class DailyButton : MonoBehaviour
{
    [Header("In hierarchy")]
    public GameObject lockedContainer;
    public GameObject disabledContainer;
    public GameObject availableContainer;
    public GameObject notificationBubble;
    public TMP_Text unlockText;

    private Sequence seq;
    private enum DailyState { none, Locked, Disabled, Available }
    /// <summary>
    /// Starts at none, so the first UpdateState always reports a change. ResetDailyState sets it
    /// back to none to force the next update to report one.
    /// </summary>
    private DailyState dailyState = DailyState.none;

    public bool UpdateState(bool dailyIsUnlocked)
    {
        // Locked wins over availability: when dailyIsUnlocked is false, availability is never
        // checked.
        if (!dailyIsUnlocked)
        {
            return SetDailyState(DailyState.Locked);
        }
        if (ProgressionManager.pm.IsDailyAvailable())
        {
            return SetDailyState(DailyState.Available);
        }

        return SetDailyState(DailyState.Disabled);
    }

    private bool SetDailyState(DailyState newState)
    {
        // Returns false for an unchanged state, so a caller can skip the redraw.
        if (dailyState == newState)
        {
            return false;
        }

        dailyState = newState;
        return true;
    }

    public void UpdateButtonGUI()
    {
        lockedContainer.SetActive(false);
        disabledContainer.SetActive(false);
        availableContainer.SetActive(false);

        // Kill animation in case we are in the middle of one.
        if (seq != null)
        {
            seq.Kill();
            availableContainer.transform.DOKill();
            // Scale and rotation are reset because the shake may have been killed partway and
            // would otherwise leave the container tilted or resized.
            availableContainer.transform.localScale = Vector3.one;
            availableContainer.transform.localRotation = Quaternion.identity;
        }

        switch (dailyState)
        {
            case DailyState.none:
                break;
            case DailyState.Locked:
                lockedContainer.SetActive(true);
                // The localized text is a format string, and the unlock level is passed as its
                // argument.
                unlockText.SetText(LocalizationManager.lm.GetLocalizedText("dailybutton_locked"), ProgressionManager.pm.GetUnlockDailyLevel());
                break;
            case DailyState.Disabled:
                disabledContainer.SetActive(true);
                break;
            case DailyState.Available:
                availableContainer.SetActive(true);
                seq = DOTween.Sequence();
                // Each loop plays a 1s rotation shake and scale shake together, then waits 2s.
                // With -1 loops it repeats until the next UpdateButtonGUI kills it.
                seq.Append(availableContainer.transform.DOShakeRotation(1, Vector3.forward * 25 * Utils.GetRandomPosOrNeg(), 10, 90, true));
                seq.Join(availableContainer.transform.DOShakeScale(1, 0.2f * Utils.GetRandomPosOrNeg(), 10, 90, true));
                seq.AppendInterval(2f);
                seq.SetLoops(-1);
                seq.Play();
                break;
        }
    }

    public void OnClick()
    {
        // Completing any running tween first stops repeated taps from stacking punches on top of
        // each other.
        transform.DOKill(true);

        if (dailyState != DailyState.Available)
        {
            float duration = Random.Range(0.3f, 0.5f);
            Vector3 punchOffset = Vector3.right * 100 * Utils.GetRandomPosOrNeg();
            // The refusal cue is a horizontal punch of 100 units that lasts a random 0.3 to 0.5
            // seconds.
            transform.DOPunchPosition(punchOffset, duration, 10, 1, false);
        }
        else
        {
            transform.DOShakeScale(1, 0.2f * Utils.GetRandomPosOrNeg(), 10, 90, true);
            // Lives are checked before the level starts; a player without enough lives sees
            // NoLivesUI instead.
            if (!LivesManager.lm.HasEnoughLivesToPlayLevel())
            {
                NoLivesUI.nlui.Show();
            }
            else
            {
                DailyPuzzleManager.dpm.StartDailyLevel();
            }
        }
    }

    public void ResetDailyState()
    {
        dailyState = DailyState.none;
    }
}
