/*
 * Shows a card for a reward set through SetReward: the amount with a plus sign, the type name, and
 * a sprite from RewardSprites. Show animates the plate rising, shaking and shrinking away, then
 * hides the card. Hide drops the reward, so SetReward must be called before every Show.
 */
using DG.Tweening;
using DoozyUI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewardCardUI : Lordarex.UIElement {

    public static RewardCardUI rc;

    [Header("Child refs")]
    public Image iconSRend;
    public TMP_Text amountText;
    public TMP_Text typeText;
    public Transform plate;

    [Header("Project refs")]
    public RewardSprites rewardSprites;


    /// <summary>
    /// Captured in Awake and restored on each Show, so a card shown again starts from the same
    /// place rather than from where the previous rise ended.
    /// </summary>
    Vector3 plateLocalStartPos;

    Lordarex.Reward reward;

    private void Awake()
    {
        rc = this;
        plateLocalStartPos = plate.localPosition;
    }

    public void SetReward(Lordarex.Reward reward)
    {
        this.reward = reward;
    }

    [ContextMenu("Show")]
    public override void Show()
    {
        if (reward == null)
        {
            Debug.LogException(("Reward was not set in RewardCardUI").ToException());
            return;
        }

        if (string.IsNullOrEmpty(reward.id))
        {
            Debug.LogException(("Id was not set in RewardCardUI").ToException());
            return;
        }

        base.Show();

        // Reset values
        plate.localScale = Vector3.one;
        plate.localPosition = plateLocalStartPos;

        // Only a missing type is logged, and the card is still filled in and shown.
        switch (reward.rewardType)
        {
            case RewardType.none:
                Debug.LogException(("Rewardtype was not set in RewardCardUI").ToException());
                break;
            case RewardType.Coin:
                break;
            case RewardType.WateringCan:
                break;
        }

        amountText.SetText("+" + reward.amount.ToString());

        string type = reward.rewardType.ToString();
        // The plural is formed by appending "s" to the enum name: an amount of 3 Coin reads "+3"
        // and "Coins", while an amount of 1 stays "Coin".
        if (reward.amount > 1)
            type += "s";

        typeText.SetText(type);

        iconSRend.sprite = rewardSprites.GetSprite(reward);
        
        // An earlier card's run is stopped, so its Hide can't cut this card short.
        StopAllCoroutines();
        StartCoroutine(AnimateAndHide());
    }

    IEnumerator AnimateAndHide()
    {
        // The 300-unit rise over 0.5 s runs alongside the shake; the coroutine waits only on the
        // shake. The shake (1 s), pause (0.5 s) and shrink (0.5 s) add up to a hide about 2 s
        // after Show.
        plate.DOLocalMoveY(plateLocalStartPos.y + 300, 0.5f).SetEase(Ease.OutBack, 10);

        yield return plate.DOShakeScale(1, 0.4f).WaitForCompletion();

        yield return new WaitForSeconds(0.5f);
        
        yield return plate.DOScale(0, 0.5f).SetEase(Ease.InBack).WaitForCompletion();

        Hide();
    }

    public override void Hide()
    {
        base.Hide();
        reward = null;
    }
}
