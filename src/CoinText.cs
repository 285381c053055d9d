/*
 * Shows a coin total in a text mesh, counting to each new total over three seconds, with an
 * optional particle, sound and scale punch when the total rises.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;

[Serializable]
public class CoinText
{
    public TextMeshProUGUI coinTextMesh;
    public ParticleSystem getCoinParticle;        
    public Transform scaleTrans;
    
    Tween textAnim;
    int coinsOnDisplay;

    /// <summary>
    /// Moves the particle to worldPos, then runs the default update with text animation and effects
    /// on.
    /// </summary>
    public void SetCoins(int coins, Vector3 worldPos)
    {
        if(getCoinParticle != null)
            getCoinParticle.transform.position = worldPos;        
        
        SetCoins(coins);
    }
    
    public void SetCoins(int coins, bool animateText = true, bool animationEffects = true)
    {
        // Stops any running count so two tweens never write coinsOnDisplay at once; the new count
        // starts from whatever value is on screen.
        if(textAnim != null)
            textAnim.Kill();
        
        if (animationEffects)
        {
            if (coins > coinsOnDisplay)
            {
                if(getCoinParticle != null)
                    getCoinParticle.Play();
                
                SoundEffectManager.sem.PlaySound(StoreUI.sui.getCoinsSound);
            }

            // Completing the earlier punch first returns the transform to its resting scale before
            // the new punch starts.
            scaleTrans.DOKill(true);
            scaleTrans.DOPunchScale(Vector3.one * 0.2f, 0.8f);
        }

        if (animateText)
        {
            textAnim = DOTween.To(() => coinsOnDisplay, x => coinsOnDisplay = x, coins, 3).SetEase(Ease.OutQuint).OnUpdate(SetText);
        }
        else
        {
            coinsOnDisplay = coins;
            SetText();
        }
    }

    void SetText()
    {
        coinTextMesh.text = coinsOnDisplay.ToString("N0");
    }
}
