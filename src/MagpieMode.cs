/*
 * Game mode in which the level is won by taking the magpie out of the grid. InizializeMode reads
 * the magpie's cell coordinates from the settings, spawns it at the first coordinate, shows its
 * backpack when the puzzle has a reward and runs the camera start animation. The objective shown
 * is the magpie's hits left. On a win, the backpack created by DropBackack shrinks away and the
 * win flow waits until ClickedNewPowerup reports that the reward was claimed.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using SimpleJSON;
public class MagpieMode : GameMode {
    MagpieGridObj magpie;
    GameObject droppedBackpackInstance;
    public GameObject droppedBackpackPrefab;
    bool playerHasClaimedReward;
    /// <summary>
    /// Set to the number of magpie coordinates and used as the total in GetStarProgress; it stays
    /// -1 until InizializeMode runs.
    /// </summary>
    int magpieStartHitpoints = -1;

    public MagpieMode() { }

    public override void Pooled() {
        this.magpie = null;
        this.playerHasClaimedReward = false;
        this.magpieStartHitpoints = -1;

        if (this.droppedBackpackInstance != null) {
            Destroy(this.droppedBackpackInstance);
        }
        GridObject.OnGridObjectPoppedOrDroppedMethods -= this.OnGridObjectPoppedOrDropped;

        base.Pooled();
    }

    void OnGridObjectPoppedOrDropped(GridObject poppedOrDroppedGridObject) {
        StarMeter.sm.UpdateMeter();

    }


    public override IEnumerator InizializeMode(JSONNode settings) {
        GridObject.OnGridObjectPoppedOrDroppedMethods += this.OnGridObjectPoppedOrDropped;
        this.ForceFieldSettings();

        // settings["coordinates"] is an array of [x, y] pairs, and the first pair decides where
        // the magpie is placed.
        Vector2Int[] coordinates = new Vector2Int[settings["coordinates"].Count];

        for (var i = 0; i < coordinates.Length; i++) {
            coordinates[i].x = settings["coordinates"][i][0].AsInt;
            coordinates[i].y = settings["coordinates"][i][1].AsInt;
        }
        magpieStartHitpoints = coordinates.Length;

        Vector3 localPos = GridSlotManager.GetGridSlot(coordinates[0]).localPosition;
        magpie = PoolManager.pm.RequestFromPool<MagpieGridObj>(localPos, false);
        magpie.SetCoordinates(coordinates);
        magpie.SetBackpackActive(BoardManager.bm.Puzzle.HasReward());

        PuzzleGrid.pg.UpdateLastCamFocusGridObj();

        this.UpdateObjectiveText();

        yield return StartCoroutine(GameScreenCamera.cs.GameCameraStartAnim());
    }

    /// <summary>
    /// Returns the lower of two heights: the focus object's height (or the current height when
    /// nothing is focused) and the magpie's height.
    /// </summary>
    public override float GetNewCameraPosY(float currentPosY) {
        if (PuzzleGrid.pg.Count == 0) {
            Debug.LogError("Could not get new camera position. List itemsInGrid is empty.");
            return currentPosY;
        }
        float posY;
        if (PuzzleGrid.pg.LastCamFocusGridObj != null) {
            posY = PuzzleGrid.pg.LastCamFocusGridObj.transform.localPosition.y;
        } else {
            posY = currentPosY;
        }

        float magpiePosY = magpie.transform.localPosition.y;

        float returnPosY;
        if (posY < magpiePosY) {
            returnPosY = posY;
        } else {
            returnPosY = magpiePosY;
        }
        return returnPosY;
    }

    public override bool IsLevelCompleted() {
        return magpie.gridIndex == -1;
    }

    protected override void ForceFieldSettings() {
        ForceField.ff.SetForceFieldSettings(ForceField.Settings.DropAllNonBubbles);
    }

    protected override bool IsCloseToWinning() {
        return magpie.GetHitsLeft() == 1;
    }


    protected override int GetObjectiveNumber() {
        if (magpie == null)
            return 0;
        return magpie.GetHitsLeft();
    }

    /// <summary>
    /// Averages base progress with the share of magpie hits already dealt. Example: 4 starting
    /// hitpoints, 1 left and a base of 0.4 give Lerp(0.4, 0.75, 0.5) = 0.575.
    /// </summary>
    public override float GetStarProgress() {
        float superProgress = base.GetStarProgress();
        int magpieHitsDone = this.magpieStartHitpoints - this.GetObjectiveNumber();
        float magpieProgress = (float)magpieHitsDone / (float)this.magpieStartHitpoints;

        return Mathf.Lerp(superProgress, magpieProgress, 0.5f);
    }

    /// <summary>
    /// Spawns the backpack at worldPos at zero size. Over one second it slides to 5 units right of
    /// the pool manager, bounces 2 units down and grows to full size. Pooled destroys it.
    /// </summary>
    public void DropBackack(Vector3 worldPos) {
        this.droppedBackpackInstance = Instantiate(this.droppedBackpackPrefab, worldPos, Quaternion.identity);
        Transform backpackTransform = this.droppedBackpackInstance.transform;
        backpackTransform.localScale = Vector3.zero;
        Vector2 targetPos = new Vector2(PoolManager.pm.transform.position.x + 5, backpackTransform.position.y + -2);

        backpackTransform.DOMoveX(targetPos.x, 1).SetEase(Ease.Linear);
        backpackTransform.DOMoveY(targetPos.y, 1).SetEase(Ease.OutBounce);
        backpackTransform.DOScale(Vector3.one, 1).SetEase(Ease.OutBack);
    }

    protected override IEnumerator ShowRewardBackpack() {
        this.droppedBackpackInstance.transform.DOScale(Vector3.zero, 1);

        ClaimRewardUI.crui.Show();

        // Holds the win sequence here until ClickedNewPowerup sets the flag.
        while (!this.playerHasClaimedReward) {
            yield return null;
        }
    }

    public void ClickedNewPowerup() {
        this.playerHasClaimedReward = true;
    }
}
