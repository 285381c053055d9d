using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The target of MagpieMode. It sits in one grid slot at a time: it starts on the first of its
/// coordinates and every hit (a bubble landing next to it, or any damage) sends it hopping to the
/// next one, so it takes as many hits as it has coordinates. On the last hit it drops its backpack,
/// if it carries one, and leaves the grid, which wins the level.
/// </summary>
public class MagpieGridObj : GridObject
{
    public GameObject backpack;

    Vector2Int[] coordinates;
    int hitsTaken;
    bool hasBackpack;
    string hopWaitId;


    /// <summary>
    /// Places the magpie on the slot of the first coordinate; the others are where it goes when hit.
    /// </summary>
    public void SetCoordinates(Vector2Int[] newCoordinates)
    {
        coordinates = newCoordinates;
        hitsTaken = 0;

        GridSlot startSlot = GridSlotManager.GetGridSlot(coordinates[0]);
        transform.localPosition = startSlot.localPosition;
        PuzzleGrid.pg.AddToGrid(this, startSlot.index);
    }


    public void SetBackpackActive(bool active)
    {
        hasBackpack = active;
        backpack.SetActive(active);
    }


    public int GetHitsLeft()
    {
        if (coordinates == null)
        {
            return 0;
        }

        return Mathf.Max(coordinates.Length - hitsTaken, 0);
    }


    public override void Hit(BubbleGridObj hitBy, Vector2 angle)
    {
        if (!canCurrentlyBeDamaged || gridIndex == -1 || CycleManager.cm.WillPop(this))
        {
            return;
        }

        CycleManager.cm.AddGridObjectsToDamage(new InteractionData(this, 0, hitBy));
    }


    protected override bool DamagedCalc(GridObject damagedBy, float visualWaitDelay)
    {
        // The collider stays off and no further damage is taken until the hop has landed.
        base.DamagedCalc(damagedBy, visualWaitDelay);

        hitsTaken++;

        // The turn is held open from the hit until the hop or the leave has run (a frame later, in
        // OnDamaged), so the turn's end sees the magpie where it goes.
        hopWaitId = "MagpieHop" + GetInstanceID();
        CycleManager.cm.AddWaitForMeToEndTurn(hopWaitId);

        return true;
    }


    protected override void OnDamaged(GridObject damagedBy)
    {
        if (BoardManager.bm.Puzzle.isPlaying)
        {
            GameMode.gm.UpdateObjectiveText();
            StarMeter.sm.UpdateMeter();
        }

        if (GetHitsLeft() > 0)
        {
            WiggleSprite(true);
            StartCoroutine(Hop(GetNextGridIndex()));
            return;
        }

        DropBackpack();

        // Leaving the grid sets gridIndex to -1, which is MagpieMode's win condition.
        base.OnDamaged(damagedBy);
        ReleaseTurn();
    }


    /// <summary>
    /// The slot of the next coordinate; when a bubble already fills it, its first empty neighbour,
    /// and when there is none, the slot the magpie is on.
    /// </summary>
    int GetNextGridIndex()
    {
        int targetIndex = GridSlotManager.GetGridSlot(coordinates[hitsTaken]).index;

        if (targetIndex == gridIndex || !PuzzleGrid.pg.Contains(targetIndex))
        {
            return targetIndex;
        }

        List<int> emptyNeighbours = PuzzleGrid.pg.GetEmptyNeighbours(targetIndex);
        if (emptyNeighbours.Count > 0)
        {
            return emptyNeighbours[0];
        }

        return gridIndex;
    }


    IEnumerator Hop(int newGridIndex)
    {
        // The grid is updated at once; only the sprite takes its time.
        PuzzleGrid.pg.RemoveFromGrid(this);
        PuzzleGrid.pg.AddToGrid(this, newGridIndex);

        Vector3 targetPos = GridSlotManager.GetGridSlot(newGridIndex).localPosition;
        yield return transform.DOLocalMove(targetPos, 0.6f).SetEase(Ease.InOutSine).WaitForCompletion();

        GetComponent<CircleCollider2D>().enabled = true;
        canCurrentlyBeDamaged = canBeDamagedDefault;

        // Held since the hit, so the camera and the next shot see the magpie in place.
        ReleaseTurn();
    }


    void ReleaseTurn()
    {
        CycleManager.cm.RemoveWaitForMeToEndTurn(hopWaitId);
        hopWaitId = null;
    }


    void DropBackpack()
    {
        if (!hasBackpack)
        {
            return;
        }
        hasBackpack = false;

        Vector3 dropPos = backpack.transform.position;
        backpack.SetActive(false);

        MagpieMode magpieMode = GameMode.gm as MagpieMode;
        if (magpieMode != null)
        {
            magpieMode.DropBackack(dropPos);
        }
    }


    public override void Pooled()
    {
        base.Pooled();

        // A hop cut short by pooling must not keep the turn open.
        if (hopWaitId != null && CycleManager.cm != null)
        {
            CycleManager.cm.RemoveWaitForMeToEndTurn(hopWaitId);
        }
        hopWaitId = null;

        coordinates = null;
        hitsTaken = 0;
        SetBackpackActive(false);
    }
}
