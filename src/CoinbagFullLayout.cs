/*
 * Full-bag variant of the coin bag layout: it shows a fill bonus label and counts the bag amount
 * up to the bonus total, emitting a particle on each frame the shown number changes.
 */
using System.Collections;
using Lordarex;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class CoinbagFullLayout : CoinbagLayout
{
    [Header("Full specific vars")]
    public ParticleSystem fillBonusParticle;
    public TMP_Text fillBonusText;
    public string fillBonusLocalizationString;

    int coinsInBagVisualLastFrame;
    int coinsInBagVisual;
    
    public override void Hide()
    {
        base.Hide();
        
        fillBonusText.transform.DOKill(true);
        fillBonusText.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Coroutine: starts the count from the saved bag amount and waits for the amount text to scale
    /// in. It then plays the bonus sound, counts to CoinbagManager.cm.FullWithBonus over one
    /// second, and shrinks the bonus label away.
    /// </summary>
    public IEnumerator IncrementText(int fillBonusAmount)
    {
        coinsInBagVisual = PlayerDataManager.pdm.playerData.coinsInBag;
        coinsInBagVisualLastFrame = coinsInBagVisual;
        
        string localizedFillBonusText = LocalizationManager.lm.GetLocalizedText(fillBonusLocalizationString);
        fillBonusText.SetText(localizedFillBonusText, fillBonusAmount);
        
        fillBonusText.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack);
        
        yield return amountText.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack).WaitForCompletion();
        SoundEffectManager.sem.PlaySound(myUIElement.coinBonusSE);
        yield return DOTween.To(() => coinsInBagVisual, x => coinsInBagVisual = x, CoinbagManager.cm.FullWithBonus, 1f).OnUpdate(OnCoinsInBagVisualUpdate).WaitForCompletion();
        
        yield return fillBonusText.transform.DOScale(0, 0.5f).SetEase(Ease.InBack).WaitForCompletion();
    }

    void OnCoinsInBagVisualUpdate()
    {
        UpdateAmountText(coinsInBagVisual);
        
        // Tween frames can repeat the same integer, so the last shown value is kept and a particle
        // is emitted only on a real change.
        if (coinsInBagVisualLastFrame != coinsInBagVisual)
        {
            coinsInBagVisualLastFrame = coinsInBagVisual;
            fillBonusParticle.Emit(1);
        }
    }
}
