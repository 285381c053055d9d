/*
 * Game mode in which the level is won by clearing every BubbleGridObj: both the objective number
 * and the completion check count those objects. Each pop, drop or cycle end refreshes the star
 * meter and the objective text. InizializeMode subscribes the two handlers that Pooled removes,
 * sets the force field to drop non-bubble objects and then runs the camera start animation.
 */
using System.Collections;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
public class DestroyAllBubblesMode : GameMode {
    public override void Pooled() {
        GridObject.OnGridObjectPoppedOrDroppedMethods -= this.OnGridObjectPoppedOrDropped;
        CycleManager.CycleEndedMethods -= this.OnCycleEnded;
        base.Pooled();
    }

    void OnCycleEnded(bool newCycleIsComingUp, int p_numberOfBubblesDamaged, int p_numberOfBubblesDropped) {
        StarMeter.sm.UpdateMeter();
        this.UpdateObjectiveText();
    }

    void OnGridObjectPoppedOrDropped(GridObject poppedOrDroppedGridObject) {
        StarMeter.sm.UpdateMeter();
        this.UpdateObjectiveText();
    }

    protected override int GetObjectiveNumber() {
        return PuzzleGrid.pg.GetGridObjectsOfType<BubbleGridObj>().Count;
    }

    public override IEnumerator InizializeMode(JSONNode settings) {
        GridObject.OnGridObjectPoppedOrDroppedMethods += this.OnGridObjectPoppedOrDropped;
        CycleManager.CycleEndedMethods += this.OnCycleEnded;
        this.ForceFieldSettings();
        PuzzleGrid.pg.UpdateLastCamFocusGridObj();
        this.UpdateObjectiveText();

        yield return StartCoroutine(GameScreenCamera.cs.GameCameraStartAnim());
    }

    public override bool IsLevelCompleted() {
        return PuzzleGrid.pg.GetGridObjectsOfType<BubbleGridObj>().Count == 0;
    }

    /// <summary>
    /// Follows the height of the last camera-focus object, and keeps the current height when the
    /// grid is empty or nothing is focused.
    /// </summary>
    public override float GetNewCameraPosY(float currentPosY) {
        if (PuzzleGrid.pg.Count == 0) {
            Debug.LogWarning("Could not get new camera position. List itemsInGrid is empty.");
            return currentPosY;
        }

        if (PuzzleGrid.pg.LastCamFocusGridObj == null) {
            return currentPosY;
        }
        return PuzzleGrid.pg.LastCamFocusGridObj.transform.localPosition.y;
    }

    protected override void ForceFieldSettings() {
        ForceField.ff.SetForceFieldSettings(ForceField.Settings.DropAllNonBubbles);
    }

    /// <summary>
    /// PuzzleGrid.pg.Count includes objects of every kind, not only bubbles, so 14 or fewer objects
    /// of any type count as close to winning.
    /// </summary>
    protected override bool IsCloseToWinning() {
        return PuzzleGrid.pg.Count <= 14;
    }
}
