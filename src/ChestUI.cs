using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reward screen after a level whose reward is "Chest". The chest rattles until it is pressed,
/// then opens and pays the coins of the CoinRewards id "chest_open" through the coin reward popup.
/// It stays showing until that popup closes, as the win sequence waits on isShowing.
/// </summary>
public class ChestUI : Lordarex.UIElement
{
    const string coinRewardId = "chest_open";

    public static ChestUI cui;

    [Header("Hierarchy")]
    public Image chestImage;
    public ParticleSystem openParticle;

    [Header("Project")]
    public Sprite chestClosedSprite;
    public Sprite chestOpenSprite;

    [Header("Audio")]
    public SoundQue rattleSQ;
    public SoundQue openSQ;

    bool isOpening;

    void Awake()
    {
        cui = this;
    }

    public override void Show()
    {
        base.Show();

        isOpening = false;
        chestImage.sprite = chestClosedSprite;

        chestImage.transform.DOKill(true);
        chestImage.transform.DOShakeScale(0.6f, 0.2f, 10, 90, true).SetDelay(0.3f);
        SoundEffectManager.sem.PlaySound(rattleSQ);
    }

    public void OnPressChest()
    {
        // Presses while hidden or already opening are ignored, so the coins are paid once.
        if (!isShowing || isOpening)
            return;

        isOpening = true;
        StartCoroutine(OpenChest());
    }

    IEnumerator OpenChest()
    {
        chestImage.transform.DOKill(true);
        yield return chestImage.transform.DOShakeScale(0.4f, 0.3f, 14, 90, true).WaitForCompletion();

        chestImage.sprite = chestOpenSprite;
        openParticle.Play();
        SoundEffectManager.sem.PlaySound(openSQ);

        yield return new WaitForSeconds(0.5f);

        CoinRewardUI.crui.SetId(coinRewardId);
        CoinRewardUI.crui.SetAmount(CoinManager.GetCoinReward(coinRewardId));
        CoinRewardUI.crui.Show();
        while (CoinRewardUI.crui.isShowing)
        {
            yield return null;
        }

        Hide();
    }
}
