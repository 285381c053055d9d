/*
 * Drives one visual state of the coin bag popup: a bag image plus extra transforms that are scaled
 * in and out. Show resets everything to full size. DisableUIButtonsToAnimateInLater zeroes the
 * extras so that AnimateInTransforms can grow them, and AnimateInCoinBag pops the bag out of a
 * squashed shape. AnimateOutTransforms shrinks the extras and then squashes the bag. Hide
 * completes running tweens and zeroes every scale.
 */
using System.Collections;
using Lordarex;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class CoinbagLayout : MonoBehaviour
{
    public enum CoinLayoutEnum{
        none,
        Closed,
        Open,
        Full
    }
    
    [Header("Scene refs")]
    public CoinbagUI myUIElement;
    public Image coinbagImage;
    public TMP_Text buttonText;
    public TMP_Text amountText;
    public Transform[] transformsToAnimate;
    public CoinLayoutEnum coinLayoutId;
    public string buttonLocalizationString;

    /// <summary>
    /// Squashed bag shape, 1.3 wide by 0.7 tall, used as the end of the out animation and the start
    /// of the in animation.
    /// </summary>
    Vector2 squishScale = new Vector2(1.3f,0.7f);

    public void Initialize()
    {
        // Only the Closed layout puts the claimable amount into its button text; the other layouts
        // use the localized string unchanged.
        if (coinLayoutId == CoinLayoutEnum.Closed)
        {
            string localizedButtonText = LocalizationManager.lm.GetLocalizedText(buttonLocalizationString);
            buttonText.SetText(localizedButtonText, CoinbagManager.cm.Claimable);
        }
        else
        {
            string localizedButtonText = LocalizationManager.lm.GetLocalizedText(buttonLocalizationString);
            buttonText.SetText(localizedButtonText);
        }
    }
    
    public void Show()
    {
        gameObject.SetActive(true);
        coinbagImage.transform.localScale = Vector3.one;
        
        for (int i = 0; i < transformsToAnimate.Length; i++)
        {
            transformsToAnimate[i].localScale = Vector3.one;
        }
        
        UpdateAmountText();
    }
    
    public void Rattle()
    {
        SoundEffectManager.sem.PlaySound(myUIElement.rattleSQ);
        coinbagImage.transform.DOShakeScale(0.6f, 0.2f, 10, 90, true);
    }
    
    void UpdateAmountText()
    {
        UpdateAmountText(PlayerDataManager.pdm.playerData.coinsInBag);
    }
    
    protected void UpdateAmountText(int coinsInBag)
    {
        string localizedText = LocalizationManager.lm.GetLocalizedText("popup_coinbag_amount");
        amountText.SetText(localizedText, coinsInBag);
    }

    public IEnumerator AnimateOutTransforms(float time)
    {
        for (int i = 0; i < transformsToAnimate.Length; i++)
        {
            // The extras shrink together without being awaited; the fixed wait below covers their
            // shared duration before the bag squashes.
            transformsToAnimate[i].DOScale(0, time).SetEase(Ease.InBack);
        }
        yield return new WaitForSeconds(time);
        // InBack with overshoot 6 pulls the bag back hard before the squash.
        yield return coinbagImage.transform.DOScale(squishScale, time).SetEase(Ease.InBack,6).WaitForCompletion();
    }

    public void DisableUIButtonsToAnimateInLater()
    {
        for (int i = 0; i < transformsToAnimate.Length; i++)
        {
            transformsToAnimate[i].localScale = Vector3.zero;
        }
    }
    
    public IEnumerator AnimateInCoinBag(bool playSound = true)
    {
        coinbagImage.transform.localScale = squishScale;
        
        if (playSound)
        {
            myUIElement.confettiParticle.Play();
            SoundEffectManager.sem.PlaySound(myUIElement.changeStateSQ);
        }

        // The rattle plays on every entry; confetti and the state-change sound play only when
        // playSound is true.
        SoundEffectManager.sem.PlaySound(myUIElement.rattleSQ);
        yield return coinbagImage.transform.DOScale(1, 1f).SetEase(Ease.OutElastic).WaitForCompletion();
    }

    public IEnumerator AnimateInTransforms()
    {
        for (int i = 0; i < transformsToAnimate.Length; i++)
        {
            transformsToAnimate[i].DOScale(1, 0.5f).SetEase(Ease.OutBack);
        }
        yield return new WaitForSeconds(0.5f);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
        
        // Tweens are completed before the scale is zeroed, so a tween still running cannot write
        // over the zero afterwards.
        coinbagImage.transform.DOKill(true);
        coinbagImage.transform.localScale = Vector3.zero;
        
        for (int i = 0; i < transformsToAnimate.Length; i++)
        {
            transformsToAnimate[i].DOKill(true);
            transformsToAnimate[i].localScale = Vector3.zero;
        }
    }
}
