/*
 * Base for bubbles that sit in the puzzle grid and carry a set of addons. Damage and both kinds of
 * drop run the GridObject behaviour first and then notify each addon, so addons react after the
 * bubble's own state has changed. Landing punches the sprite and calls Hit on each occupied
 * neighbouring slot.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BubbleGridObj : GridObject
{
    public HashSet<BubbleAddon> bubbleAddons = new HashSet<BubbleAddon>();


    public void SetCollision(bool newEnabled)
    {
        GetComponent<Collider2D>().enabled = newEnabled;
    }


    protected override bool DamagedCalc(GridObject damagedBy, float visualWaitDelay)
    {
        base.DamagedCalc(damagedBy, visualWaitDelay);

        TellAddonsThatBubbleWasDamaged(visualWaitDelay);

        return true;
    }


    public void TellAddonsThatBubbleWasDamaged(float visualWaitDelay)
    {
        foreach (BubbleAddon a in bubbleAddons)
        {
            a.BubbleDamaged(visualWaitDelay);
        }
    }


    public void TellAddonsThatBubbleWasDropped()
    {
        foreach (BubbleAddon a in bubbleAddons)
        {
            a.BubbleDropped();
        }
    }


    public override void OnAddedToGrid(int newGridIndex)
    {
        SetCollision(true);
        base.OnAddedToGrid(newGridIndex);
    }


    public override void Drop()
    {
        base.Drop();

        TellAddonsThatBubbleWasDropped();
    }


    public override void DropByForceField()
    {
        base.DropByForceField();

        TellAddonsThatBubbleWasDropped();
    }


    public override void Pooled()
    {
        // Addons are cleared before the base pooling, so a reused bubble starts with none.
        bubbleAddons.Clear();
        base.Pooled();
    }


    public override void RequestedFromPool()
    {
        base.RequestedFromPool();

        // Wiggles only when the puzzle is already playing, so bubbles taken from the pool during
        // play get a visible shake.
        if (BoardManager.bm.Puzzle.isPlaying)
        {
            WiggleSprite(true);
        }
    }


    public virtual void OnLanded(Vector2 angle, Collider2D hitCollider)
    {
        PunchSprite(angle, Strength.strong);
        HitNeighbours(angle);
    }


    public void AttatchAddon(System.Type addOnClass, SimpleJSON.JSONNode settings)
    {
        // The addon is taken from the pool at this bubble's position, added to the set, then given
        // this bubble and its settings.
        BubbleAddon newAddon = (BubbleAddon)PoolManager.pm.RequestFromPool(addOnClass, transform.position, true);
        bubbleAddons.Add(newAddon);
        newAddon.SetSettings(this, settings);
    }


    protected void HitNeighbours(Vector2 angle)
    {
        List<int> neighbourSlotIndexes = GridSlotManager.GetNeighbourSlotsIndexes(gridIndex, false);

        for (int i = 0; i < neighbourSlotIndexes.Count; i++)
        {
            // Neighbour slots with no object are skipped.
            if (PuzzleGrid.pg.Contains(neighbourSlotIndexes[i]))
            {
                PuzzleGrid.pg[neighbourSlotIndexes[i]].Hit(this, angle);
            }
        }
    }


    public void ShootAwayGridObjectAtEndOfLevel(float maxPopTime)
    {
        // x in [-0.2, 0.2] and y in [0.5, 1] keep the direction mostly upward; after normalizing,
        // the impulse magnitude is 10 to 16.
        Vector2 randomForce = new Vector2(Random.Range(-0.2f, 0.2f), Random.Range(0.5f, 1f));
        randomForce.Normalize();

        randomForce *= Random.Range(10f, 16f);
        AddRigidbodyAndForce(randomForce);

        StartPopAnimation(Random.Range(0.5f, maxPopTime), PopReason.EndOfLevel);
    }
}
