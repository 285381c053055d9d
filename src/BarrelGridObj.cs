/*
 * Barrel cell that catches a bubble landing in it and fires it back out along a fixed aim
 * direction. The direction comes from level settings in SetSettings. If play starts and no
 * direction was ever set, it falls back to up-right. The direction also sets the sprite's
 * rotation. When a bubble lands inside, the barrel hides it, waits 0.2 s, gets aim data from
 * BubbleShooter and starts the shot, then removes itself from the grid and pops.
 */
using System.Collections;
using UnityEngine;
using SimpleJSON;
using System;
using DG.Tweening;

public class BarrelGridObj : GridObject
{
    public SoundQue enterSQ;
    public SoundQue shootSQ;
    public ParticleSystem ps;

    /// <summary>
    /// Stays Vector2.zero until SetSettings runs; Puzzle_StartPlayingMethods treats zero as "never
    /// set".
    /// </summary>
    Vector2 aimDirection;


    public override void RequestedFromPool()
    {
        base.RequestedFromPool();

        aimDirection = Vector2.zero;
        SetBarrelSpriteRotation();

        // Paired with the unsubscribe in Pooled, so a barrel sitting in the pool no longer
        // receives start-of-play calls.
        BoardManager.bm.Puzzle.StartPlayingMethods += Puzzle_StartPlayingMethods;
    }


    public override void Pooled()
    {
        base.Pooled();
        BoardManager.bm.Puzzle.StartPlayingMethods -= Puzzle_StartPlayingMethods;
    }


    public override void SetSettings(JSONNode settings)
    {
        switch ((string)settings["direction"])
        {
            // Left and right lean 30 degrees off vertical: (±0.5, 0.86) normalized is about
            // (±0.503, 0.864).
            case "left":    aimDirection = new Vector2(-1 * 0.5f, 0.86f).normalized;     break;
            case "up":      aimDirection = new Vector2(0, 1).normalized;                 break;
            case "right":   aimDirection = new Vector2(1 * 0.5f, 0.86f).normalized;      break;
            default:
                string message = string.Format("Incorrect aimdirection defined for Barrel. Index: {0}, LevelID: {1}\nDefaults to right", gridIndex, BoardManager.bm.Puzzle.levelID);
                Debug.LogException(message.ToException());
                aimDirection = new Vector2(1 * 0.5f, 0.86f).normalized;
                break;
        }

        SetBarrelSpriteRotation();
    }


    void SetBarrelSpriteRotation()
    {
        // The -90 makes an aim of straight up give 0°. Example: right gives atan2(0.864, 0.503) ≈
        // 59.8°, so rotation ≈ -30.2°; a zero aim gives atan2(0, 0) = 0, so -90°.
        spriteTrans.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(aimDirection.y, aimDirection.x) * 180 / Mathf.PI - 90);
    }


    void Puzzle_StartPlayingMethods()
    {
        if (aimDirection == Vector2.zero)
        {
            string message = string.Format("No aimdirection defined for Barrel. Index: {0}, LevelID: {1}\nDefaults to right", gridIndex, BoardManager.bm.Puzzle.levelID);
            Debug.LogException(message.ToException());
            aimDirection = new Vector2(1 * 0.5f, 0.86f).normalized;
        }

        SetBarrelSpriteRotation();
    }


    public override IEnumerator BubbleLandedInside(BubbleGridObj bubbleThatLanded, Vector2 angle)
    {
        bubbleThatLanded.KillSpriteTweens();
        // Zero scale hides the caught bubble while it waits inside the barrel for Shoot to launch
        // it.
        bubbleThatLanded.spriteTrans.localScale = Vector2.zero;

        SoundEffectManager.sem.PlaySound(enterSQ);
        PunchSprite(angle, Strength.strong);
        yield return new WaitForSeconds(0.2f);
            AimData aimData = BubbleShooter.GetAimData(this, bubbleThatLanded, aimDirection);
            Shoot(bubbleThatLanded, aimData);
        
        PuzzleGrid.pg.RemoveFromGrid(this);
        StartPopAnimation(0.2f, PopReason.Damaged);
    }


    void Shoot(BubbleGridObj bubbleThatLanded, AimData aimData)
    {
        SoundEffectManager.sem.PlaySound(shootSQ);
        // Punched opposite to the aim, so the barrel kicks back as it fires.
        PunchSprite(-aimDirection, Strength.strong);
        ps.Play();
        StartCoroutine(BubbleShooter.bs.Shoot(bubbleThatLanded, aimData));
    }
}
