using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Key for the LockGridObjs of its group. A bubble landing next to it, or any damage, collects it:
/// it pops, a FlyingUnlockKey flies to each lock of the group, and the lock is damaged by this key
/// as the flying key arrives.
/// </summary>
public class KeyGridObj : GridObject
{
    public SpriteRenderer rend;
    public KeyAndLockSprites keyAndLockSprites;

    /// <summary>
    /// Seconds the flying key takes to reach a lock.
    /// </summary>
    const float FlyDuration = 0.8f;

    string group;

    List<LockGridObj> locksToOpen = new List<LockGridObj>();


    public override void SetSettings(JSONNode settings)
    {
        group = settings["group"].Value;

        SetColor();
    }


    public override void Hit(BubbleGridObj hitBy, Vector2 angle)
    {
        if (!canCurrentlyBeDamaged || CycleManager.cm.WillPop(this))
        {
            return;
        }

        CycleManager.cm.AddGridObjectsToDamage(new InteractionData(this, 0, hitBy));
    }


    protected override bool DamagedCalc(GridObject damagedBy, float visualWaitDelay)
    {
        base.DamagedCalc(damagedBy, visualWaitDelay);

        // The locks are queued now, while the cycle is damaging, so they open in this same damage
        // step; each waits for this key to pop and for the flying key to arrive.
        locksToOpen.Clear();
        foreach (LockGridObj lockGridObj in PuzzleGrid.pg.GetGridObjectsOfType<LockGridObj>())
        {
            if (lockGridObj.Group != group || !lockGridObj.canCurrentlyBeDamaged || CycleManager.cm.WillPop(lockGridObj))
            {
                continue;
            }

            locksToOpen.Add(lockGridObj);
            CycleManager.cm.AddGridObjectsToDamage(new InteractionData(lockGridObj, visualWaitDelay + FlyDuration, this));
        }

        return true;
    }


    protected override void OnDamaged(GridObject damagedBy)
    {
        for (int i = 0; i < locksToOpen.Count; i++)
        {
            FlyingUnlockKey flyingKey = PoolManager.pm.RequestFromPool<FlyingUnlockKey>(transform.position);
            flyingKey.StartAnimation(FlyDuration, locksToOpen[i].transform.position);
        }
        locksToOpen.Clear();

        base.OnDamaged(damagedBy);
    }


    public override void Pooled()
    {
        base.Pooled();
        locksToOpen.Clear();
    }


    void SetColor()
    {
        // The same letter-to-sprite rule as LockGridObj, so a key matches its lock: "A" gives 0.
        int ind = char.ToUpper(group[0]) - 65;
        ind = ExtensionMethods.Mod(ind, keyAndLockSprites.keyAndLockSprites.Length);
        rend.sprite = keyAndLockSprites.keyAndLockSprites[ind];
    }
}
