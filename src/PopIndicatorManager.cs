/*
 * Shows aim preview markers on the grid. Each aim update yields a list of grid indices: the aimed
 * slot, plus a powerup's area when the loaded bubble is one. A spinner is placed over each
 * occupied index and a circle over each empty one. Markers come from PoolManager and live in two
 * lists that are reused by list position between updates, and any surplus is returned to the pool.
 * ResetIndicators returns everything and clears aimData, so the next Update always redraws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopIndicatorManager {
    private List<PoolableObject> activeIndicators = new List<PoolableObject>();
    private List<PoolableObject> activeHighlighters = new List<PoolableObject>();
    private AimData aimData;
    /// <summary>
    /// Set once markers have been drawn; while false, ResetIndicators does nothing.
    /// </summary>
    private bool canBeReset;

    public void Update(AimData newAimData, BubbleGridObj loadedBubble) {
        // When the aim path has more than two hits, markers are cleared instead of drawn.
        if (newAimData.aimHits.Count > 2) {
            ResetIndicators();
            return;
        }

        // An unchanged slot and snapped angle skips the redraw and the punch, so the punch fires
        // only when the aim moves.
        if (IsAimingAtTheSameSlotAndAngle(newAimData)) {
            return;
        }

        aimData = newAimData;
        canBeReset = true;

        List<int> aoe;
        // Aiming at a trigger marks only that slot and punches the object there; otherwise the
        // area is built and the neighbours of the slot are punched.
        if (aimData.IsAimingAtTrigger) {
            aoe = new List<int>() { aimData.SlotAimingAt.index };
            aimData.GridObjectAimingAt.PunchSprite(aimData.LandingAngle, Strength.weak);
        } else {
            aoe = BuildAOE(loadedBubble);
            PuzzleGrid.pg.PunchNeighbouringGridObjects(aimData.SlotAimingAt.index, Strength.weak);
        }

        Display(aoe);
    }


    private bool IsAimingAtTheSameSlotAndAngle(AimData newAimData) {
        // Without a previous aim there is nothing to compare, so the caller redraws.
        if (aimData == null) {return false;}

        if (newAimData.SlotAimingAt != aimData.SlotAimingAt) {return false;}
        if (newAimData.GetLandingSnappedAngle() != aimData.GetLandingSnappedAngle()) {return false;}

        return true;
    }

    /// <summary>
    /// A plain bubble covers only the aimed slot; a powerup appends its own GetAOE indices after
    /// it, without removing duplicates.
    /// </summary>
    private List<int> BuildAOE(BubbleGridObj loadedBubble) {
        List<int> aoe = new List<int>() { aimData.SlotAimingAt.index };

        if (loadedBubble.IsSameOrSubclassOf<Powerup>()) {
            Powerup powerup = (Powerup)loadedBubble;
            aoe.AddRange(powerup.GetAOE(aimData.SlotAimingAt, aimData.LandingAngle));
        }

        return aoe;
    }

    private void Display(List<int> aoe) {
        // Separate counters fill each list from position 0, e.g. an area of 3 indices with 2
        // occupied ends with highlightIndex 2 and indicatorIndex 1.
        int indicatorIndex = 0;
        int highlightIndex = 0;
        for (int i = 0; i < aoe.Count; i++) {
            if (PuzzleGrid.pg.Contains(aoe[i])) {
                DisplayHighlight(GridSlotManager.GetGridSlot(aoe[i]), highlightIndex);
                highlightIndex++;
            } else {
                DisplayIndicator(GridSlotManager.GetGridSlot(aoe[i]), indicatorIndex);
                indicatorIndex++;
            }
        }

        // Markers left over from a larger previous area are pooled here, so only the ones used by
        // this area stay.
        ResetHighlightersFrom(highlightIndex);
        ResetIndicatorsFrom(indicatorIndex);
    }

    private void DisplayHighlight(GridSlot gridSlot, int number) {
        // An existing marker at this list position is moved rather than requested again.
        if (activeHighlighters.Count > number) {
            activeHighlighters[number].transform.localPosition = gridSlot.localPosition;
            activeHighlighters[number].GetComponent<AimIndicatorSpinner>().SetAnimPos();
        } else {
            PoolableObject obj = PoolManager.pm.RequestFromPool(typeof(AimIndicatorSpinner), gridSlot.localPosition, false);
            activeHighlighters.Add(obj);
            obj.GetComponent<AimIndicatorSpinner>().SetAnimPos();
        }
    }

    private void DisplayIndicator(GridSlot gridSlot, int number) {
        if (activeIndicators.Count > number) { // If currently active indicators has slots free, move those slots to the new position
            activeIndicators[number].transform.localPosition = gridSlot.localPosition;
            activeIndicators[number].GetComponent<AimIndicatorCircle>().SetAnimPos();
        } else { // There are no more available indicators, create a new one
            PoolableObject obj = PoolManager.pm.RequestFromPool(typeof(AimIndicatorCircle), gridSlot.localPosition, false);
            activeIndicators.Add(obj);
            obj.GetComponent<AimIndicatorCircle>().SetAnimPos();
        }
    }

    public void ResetIndicators() {
        if (!canBeReset) {return;}

        for (int i = 0; i < activeIndicators.Count; i++) {
            PoolManager.pm.PoolObject(activeIndicators[i]);
        }

        for (int i = 0; i < activeHighlighters.Count; i++) {
            PoolManager.pm.PoolObject(activeHighlighters[i]);
        }

        // After pooling, the lists are replaced with empty ones, so later draws request fresh
        // markers.
        activeIndicators = new List<PoolableObject>();
        activeHighlighters = new List<PoolableObject>();
        canBeReset = false;
        aimData = null;
    }

    private void ResetHighlightersFrom(int fromIndex) {
        // When the list is no longer than fromIndex nothing is pooled, e.g. 2 markers with
        // fromIndex 2 gives numToRemove 0.
        if (activeHighlighters.Count < fromIndex) {return;}

        int numToRemove = activeHighlighters.Count - fromIndex; // The length of the array if we remove all the items after (and inckuding) fromIndex
        // With 5 markers and fromIndex 2, markers 2, 3 and 4 are pooled and then three are
        // removed.
        for (int i = fromIndex; i < activeHighlighters.Count; i++) {
            PoolManager.pm.PoolObject(activeHighlighters[i]);
        }

        activeHighlighters.RemoveRange(fromIndex, numToRemove);
    }
    private void ResetIndicatorsFrom(int fromIndex) {
        // Same rule as for highlighters: for instance 4 circles with fromIndex 1 pools circles 1
        // to 3 and removes three.
        if (activeIndicators.Count < fromIndex) {return;}

        int numToRemove = activeIndicators.Count - fromIndex; // The length of the array if we remove all the items after (and inckuding) fromIndex
        for (int i = fromIndex; i < activeIndicators.Count; i++) {
            PoolManager.pm.PoolObject(activeIndicators[i]);
        }

        activeIndicators.RemoveRange(fromIndex, numToRemove);
    }
}
