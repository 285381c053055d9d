/*
 * Shows a reward popup while the backpack image shakes in a loop. When the player presses the
 * backpack, the popup hides and opens either the coin reward screen or the new powerup screen,
 * depending on the current puzzle. Awake stores the instance in the static crui so other code can
 * reach it.
 */
using DoozyUI;
using UnityEngine;
using DG.Tweening;

public class ClaimRewardUI : Lordarex.UIElement
{
    public RectTransform backpack;

    public SoundEffect boomSE;
    public SoundEffect fanfareSE;
    public SoundQue claimRewardSQ;
    public SoundQue shakeSQ;

    Sequence vibrationSeq;

    public static ClaimRewardUI crui;

    void Awake()
    {
        crui = this;
    }

    [ContextMenu("Show")]
    public override void Show()
    {
        SoundEffectManager.sem.PlaySound(boomSE);
        SoundEffectManager.sem.PlaySound(fanfareSE);
        base.Show();

        DOTween.Kill(backpack, true);
        vibrationSeq = DOTween.Sequence();
        vibrationSeq.Append(backpack.DOShakePosition(0.8f,30, 10, 90, false, true));
        vibrationSeq.Join(backpack.DOShakeScale(0.5f, 0.12f, 10, 90, true));
        vibrationSeq.AppendInterval(1f);
        // With -1 loops the sequence repeats until killed. Each loop is a 0.8s position shake with
        // a 0.5s scale shake, then a 1s pause. OnStepComplete fires once per loop and plays
        // shakeSQ.
        vibrationSeq.SetLoops(-1);
        vibrationSeq.OnStepComplete(() => { SoundEffectManager.sem.PlaySound(shakeSQ); });
        vibrationSeq.SetId(backpack);
    }

    public override void Hide()
    {
        base.Hide();
        // Stops the endless shake, which can be found here because it was tagged with backpack as
        // its id.
        backpack.DOKill();
    }

    public void OnPressBackpack()
    {
        Hide();
        if (BoardManager.bm.Puzzle.IsCoinReward())
        {
            CoinRewardUI.crui.SetId("magpie_complete");
            CoinRewardUI.crui.SetAmount(CoinManager.GetCoinReward("magpie_complete"));
            CoinRewardUI.crui.Show();
        }
        else
        {
            NewPowerupUI.npui.Show();
        }
        SoundEffectManager.sem.PlaySound(claimRewardSQ);
    }
}
