/*
 * Game mode in which the Colibri must climb to row 0 of the grid. After each cycle's damage phase,
 * the bird finds the highest empty slot it can reach and follows a breadth-first path to it; the
 * camera then follows, and this repeats until the bird can climb no further. The objective is the
 * bird's row distance from row 0, the force field drops every grid object, and star progress
 * blends base progress with the rows climbed since the start.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
public class SaveTheBirdMode : GameMode {
    /// <summary>
    /// Objective value recorded just after the bird's first move; it is the total used in
    /// GetStarProgress.
    /// </summary>
    int objectiveNumberAtStart = -1;
    Colibri colibri;
    /// <summary>
    /// The slot the bird rests in or is heading to. Move sets it before the animation starts, so
    /// later checks already see the destination.
    /// </summary>
    GridSlot colibriGridSlot;

    List<int> indexesInChunk;

    public SaveTheBirdMode() { }

    public override void Pooled() {
        this.colibri = null;
        this.colibriGridSlot = null;
        CycleManager.CycleStartedMethods -= this.OnCycleStarted;
        CycleManager.AfterDamageMethods -= this.OnAfterDamage;
        GridObject.OnGridObjectPoppedOrDroppedMethods -= this.OnGridObjectPoppedOrDropped;
        base.Pooled();
    }

    void OnGridObjectPoppedOrDropped(GridObject poppedOrDroppedGridObject) {
        StarMeter.sm.UpdateMeter();
    }


    protected override void ForceFieldSettings() {
        ForceField.ff.SetForceFieldSettings(ForceField.Settings.DropAllGridObjects);
    }

    /// <summary>
    /// WinGame contains no yield, so SetHappy runs as soon as WinGame is called, and the base
    /// coroutine it returns then runs the shared win flow.
    /// </summary>
    public override IEnumerator WinGame() {
        this.colibri.SetHappy();
        return base.WinGame();
    }

    protected override bool IsCloseToWinning() {
        // Row 0 is the goal and the objective is the negated row, so this holds within 6 rows of
        // the goal.
        return colibriGridSlot.coordinate.y >= -6;
    }

    protected override int GetObjectiveNumber() {
        // Reads the slot under the bird's current position rather than colibriGridSlot, so during
        // a flight it tracks the animation; a row of -9 shows 9.
        return -GridSlotManager.GetGridSlot((Vector2)colibri.transform.localPosition).coordinate.y;
    }

    public override bool IsLevelCompleted() {
        return colibriGridSlot.coordinate.y == 0;
    }

    public override float GetNewCameraPosY(float currentPosY) {
        if (PuzzleGrid.pg.Count == 0) {
            Debug.LogException("Could not get new camera position. List itemsInGrid is empty.".ToException());
            return currentPosY;
        }
        // The result is the higher of lastGridPos and the bird's height minus 5.16. Example:
        // lastGridPos -20 and the bird at -12 give -14.84 < -12, so -17.16 is returned.
        float lastGridPos = PuzzleGrid.pg.LastCamFocusGridObj.transform.localPosition.y - PuzzleGrid.RowHeight;
        float birdPos = colibri.transform.localPosition.y;

        if (lastGridPos + 5.16f >= birdPos) {
            return lastGridPos;
        }
        return birdPos - 5.16f;
    }

    public override IEnumerator InizializeMode(JSONNode settings) {
        GridObject.OnGridObjectPoppedOrDroppedMethods += this.OnGridObjectPoppedOrDropped;
        CycleManager.CycleStartedMethods += this.OnCycleStarted;
        this.ForceFieldSettings();
        PuzzleGrid gridM = PuzzleGrid.pg;
        gridM.UpdateLastCamFocusGridObj();

        Vector2 startPos = new Vector2(5, gridM.GetLastGridObject().transform.position.y - 3);
        this.colibri = PoolManager.pm.RequestFromPool<Colibri>(startPos);

        this.colibriGridSlot = GridSlotManager.GetGridSlot(startPos);

        yield return StartCoroutine(GameScreenCamera.cs.GameCameraStartAnim());

        // The first climb runs before the starting objective is recorded, so rows gained in it do
        // not count as progress.
        yield return StartCoroutine(UpdateColibriAndCameraPos());
        this.objectiveNumberAtStart = this.GetObjectiveNumber();
        yield return new WaitForSeconds(0.5f);

    }

    public override float GetStarProgress() {
        float superProgress = base.GetStarProgress();
        // Example: 9 rows at the start and 3 left give 6 / 9 ≈ 0.67 bird progress, which the 0.5
        // lerp then averages with the base value.
        int birdsDone = this.objectiveNumberAtStart - this.GetObjectiveNumber();
        float birdProgress = (float)birdsDone / (float)this.objectiveNumberAtStart;

        return Mathf.Lerp(superProgress, birdProgress, 0.5f);
    }

    /// <summary>
    /// OnAfterDamage is added at each cycle start and removed when UpdateColibriAndCameraPos
    /// finishes, so the bird reacts only to damage phases that follow a cycle start.
    /// </summary>
    void OnCycleStarted() {
        CycleManager.AfterDamageMethods += this.OnAfterDamage;
    }

    void OnAfterDamage() {
        StartCoroutine(this.UpdateColibriAndCameraPos());
    }

    IEnumerator UpdateColibriAndCameraPos() {

        List<int> emptyChunk;
        int endIndex;
        // Each pass moves the bird to the highest slot of its current empty area and updates the
        // camera, then checks again from the new slot.
        while (this.ColibriShouldMove(out emptyChunk, out endIndex)) {
            Dictionary<int, int> relationDict = this.CalculateRelationDict(endIndex, emptyChunk);

            yield return StartCoroutine(this.Move(relationDict, endIndex));
            yield return StartCoroutine(GameScreenCamera.cs.UpdateCameraPos());
        }

        CycleManager.AfterDamageMethods -= this.OnAfterDamage;
    }

    bool ColibriShouldMove(out List<int> emptyChunk, out int endIndex) {
        // Is filled with grid objects
        if (PuzzleGrid.pg.Contains(colibriGridSlot)) {
            emptyChunk = PuzzleGrid.pg.GetEmptyNeighbours(colibriGridSlot.index);
            endIndex = this.GetGridIndexWithHighestY(emptyChunk);
            // With no empty neighbour there is nowhere to move to.
            return endIndex != -1;
        }

        // From a free slot, the bird moves only if its empty area has a higher slot. The start
        // slot is first in the chunk and ties keep the earlier index, so an area that is no higher
        // ends the loop.
        emptyChunk = this.GetEmptyChunk(colibriGridSlot.index);
        endIndex = this.GetGridIndexWithHighestY(emptyChunk);
        if (endIndex != colibriGridSlot.index) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns -1 for an empty list; on equal heights the earliest index wins because the
    /// comparison is strict.
    /// </summary>
    int GetGridIndexWithHighestY(List<int> emptyChunk) {
        int endIndex = -1;
        int highestY = int.MinValue;
        for (int i = 0; i < emptyChunk.Count; i++) {
            int currentY = GridSlotManager.GetGridSlot(emptyChunk[i]).coordinate.y;
            if (highestY < currentY) {
                highestY = currentY;
                endIndex = emptyChunk[i];
            }
        }
        return endIndex;
    }

    /// <summary> Gets all the indexes of a chunk of empty grid slots</summary>
    List<int> GetEmptyChunk(int startIndex) {
        indexesInChunk = new List<int>() { startIndex };

        int lastIndex = PuzzleGrid.pg.GetLastGridObject().gridIndex;
        //Minus 1, otherwise colibri will count as empty chunk and woun't be able to get to lowest level.
        int amountOfRowsBelowGrid = GridSlotManager.GetGridSlot(lastIndex).coordinate.y - 1;
        int amountOfRowsBelowStart = GridSlotManager.GetGridSlot(startIndex).coordinate.y - 1;

        // Slots below the lower of these two rows are left out, which bounds the search downward.
        int lowestY = Mathf.Min(amountOfRowsBelowGrid, amountOfRowsBelowStart);

        // Breadth-first fill: indexesInChunk grows while it is iterated, and each slot is added
        // once, skipping invalid (-1), occupied and too-low neighbours.
        for (int i = 0; i < indexesInChunk.Count; i++) {
            var neighbours = GridSlotManager.GetNeighbourSlotsIndexes(indexesInChunk[i]);
            for (int l = 0; l < neighbours.Count; l++) {
                int index = neighbours[l];
                if (index == -1)
                    continue;
                if (indexesInChunk.Contains(index))
                    continue;
                if (PuzzleGrid.pg.Contains(index))
                    continue;
                if (GridSlotManager.GetGridSlot(index).coordinate.y < lowestY)
                    continue;

                indexesInChunk.Add(neighbours[l]);
            }
        }
        return indexesInChunk;
    }

    /// <summary>
    /// Searches backward from endIndex through empty slots of the chunk and maps each slot it
    /// reaches to the neighbour it came from, with endIndex mapped to -1. The bird's own slot is
    /// matched before any other check, even if occupied, so following the map from it leads step by
    /// step to endIndex.
    /// </summary>
    Dictionary<int, int> CalculateRelationDict(int endIndex, List<int> emptyChunk) {
        List<int> visited = new List<int>() { endIndex };
        var relationDict = new Dictionary<int, int>() { { endIndex, -1 } };

        for (int i = 0; i < visited.Count; i++) {
            List<int> curretNeighbours = GridSlotManager.GetNeighbourSlotsIndexes(visited[i]);

            foreach (int index in curretNeighbours) {
                if (index == colibriGridSlot.index) {
                    relationDict.Add(index, visited[i]);
                    return relationDict;
                }

                if (!GridSlotManager.IndexIsValid(index))
                    continue;
                if (PuzzleGrid.pg.Contains(index))
                    continue;
                if (relationDict.ContainsKey(index))
                    continue;
                if (!emptyChunk.Contains(index))
                    continue;

                visited.Add(index);
                relationDict.Add(index, visited[i]);
            }

            // The search is capped here; if the bird's slot is never reached, the partial map is
            // returned after the exception is logged.
            if (i > 5000) break;
        }
        Debug.LogException("Didn't find bird".ToException());
        return relationDict;
    }

    IEnumerator Move(Dictionary<int, int> relationDict, int endIndex) {
        List<Vector3> waypointsList = new List<Vector3>();
        int times = 0;

        GridSlot endGSlot = colibriGridSlot;
        // Collects one waypoint per step, starting with the slot after the bird's and ending at
        // endIndex. A missing map entry stalls the walk until the 10000-step cap.
        while (endGSlot.index != endIndex) {
            if (relationDict.TryGetValue(endGSlot.index, out int nextIndex)) {
                endGSlot = GridSlotManager.GetGridSlot(nextIndex);
                waypointsList.Add(endGSlot.localPosition);
            }
            times++;
            if (times > 10000) break;
        }

        if (waypointsList.Count == 0) {
            Debug.LogException("Waypoints.Count = 0".ToException());
            yield break;
        }
        this.colibriGridSlot = endGSlot;

        this.colibri.OnStartedMoving();
        float distance = GetDistance(waypointsList);

        // Short paths are speed-based at 2.5 units per second, so 10 units take 4 s; paths of 12.5
        // units or more take a fixed 5 s.
        if (distance < 12.5f) {
            yield return StartCoroutine(this.MoveColibri(waypointsList.ToArray(), 2.5f, true));
        } else {
            yield return StartCoroutine(this.MoveColibri(waypointsList.ToArray(), 5, false));
        }
        this.colibri.OnStoppedMoving();
    }

    float GetDistance(List<Vector3> waypointsList) {
        float distance = 0;
        // Sums only the legs between waypoints, not the hop from the bird's position to the first
        // one.
        for (int i = 1; i < waypointsList.Count; i++) {
            distance += Vector3.Distance(waypointsList[i - 1], waypointsList[i]);
        }
        return distance;
    }

    IEnumerator MoveColibri(Vector3[] waypoints, float duration, bool speedBased) {
        yield return this.colibri.transform
            .DOLocalPath(waypoints, duration, PathType.CatmullRom, PathMode.TopDown2D)
            .SetEase(Ease.InOutSine)
            .SetSpeedBased(speedBased)
            .OnUpdate(this.colibri.OnMove)
            .WaitForCompletion();
    }

}
