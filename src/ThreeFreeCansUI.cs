/*
 * Popup whose button grants three watering can charges. On the puzzle board it also plays a can
 * particle and shakes the watering can before closing.
 */
using System.Collections;
using Lordarex;
using DG.Tweening;
using DoozyUI;
using UnityEngine;

public class ThreeFreeCansUI : Lordarex.UIElement
{
    public static ThreeFreeCansUI threeCansUI;
    
    public ParticleSystem canParticle;

    bool pressedButton;
    const int chargesToGive = 3;

    void Awake()
    {
        threeCansUI = this;
    }
    
    public override void Show()
    {
        base.Show();
        pressedButton = false;
    }

    public void OnPressButton()
    {
        // Further presses are ignored until Show clears the flag.
        if (pressedButton)
            return;
        
        pressedButton = true;
        PlayerDataManager.pdm.SaveWateringCanChargesChange(chargesToGive);
        
        //no effects needed if not on puzzleboard
        if (!BoardManager.bm.IsOnPuzzleBoard)
        {
            Hide();
            return;
        }
        
        canParticle.Emit(3);
        // Waits for the particle's longest start lifetime, so the can reacts as the particles
        // finish.
        StartCoroutine(Effects(canParticle.main.startLifetime.constantMax));
    }

    IEnumerator Effects(float delay)
    {
        yield return new WaitForSeconds(delay);
        
        WateringCan.wc.UpdateChargesText();
        WateringCan.wc.transform.DOShakeScale(0.4f, 0.5f, 10, 90, true);

        // A short pause lets the shake show before the popup closes.
        yield return new WaitForSeconds(0.25f);
        
        Hide();
    }
}
