/*
 * Builds a puzzle level from LevelJsonData. It grows the grid slots, pulls each listed grid object
 * from PoolManager into its PuzzleGrid index and applies that index's settings. It then sets the
 * active types, attaches add-ons to bubbles already placed, and finally requests the game mode
 * object. The static lg field points at the instance whose Awake ran most recently. PrintLevelData
 * only logs the metadata of the puzzle BoardManager currently holds.
 */
using UnityEngine;

public class LevelGenerator : MonoBehaviour {

    public static LevelGenerator lg;

    private void Awake() {
        lg = this;
    }

    public void PrintLevelData() {
        if (BoardManager.bm.Puzzle.jsonData != null) {
            Debug.Log($"Filename: {BoardManager.bm.Puzzle.jsonData.fileName} \nTitle: {BoardManager.bm.Puzzle.jsonData.title} \nAuthor: {BoardManager.bm.Puzzle.jsonData.author} \nComment: {BoardManager.bm.Puzzle.jsonData.comment}");
        } else {
            Debug.Log("No level data found");
        }
    }

    public void GenerateLevel(LevelJsonData levelData) {
        // Asks for 30 slots beyond the listed entries, e.g. 50 entries asks for 80.
        GridSlotManager.ExpandGridSlots(levelData.gridObjects.Length + 30);
        for (int i = 0; i < levelData.gridObjects.Length; i++) {
            // A null entry is an empty cell; i stays the grid index, so skipping keeps every later
            // object on its own slot.
            if (levelData.gridObjects[i] == null) {continue;}

            GridSlot gridSlot = GridSlotManager.GetGridSlot(i);
            // The slot's local position is passed with worldSpacePos false, so it is applied as a
            // local position.
            GridObject gridObject = (GridObject)PoolManager.pm.RequestFromPool(levelData.gridObjects[i], gridSlot.localPosition, false);
            // A dequeued object with a gridIndex other than -1 is handed back by PoolManager
            // without being set up; returning here ends the whole build, so active types, add-ons
            // and the game mode are not set.
            if (gridObject.gridIndex != -1) {
                Debug.LogWarning($"Gridobject has index {gridObject.gridIndex}, when added to gridindex {i}.");
                return;
            }

            PuzzleGrid.pg.AddToGrid(gridObject, i);
            if (levelData.gridObjectSettings.ContainsKey(i)) {
                gridObject.SetSettings(levelData.gridObjectSettings[i]);
            }
        }

        PuzzleGrid.pg.SetActiveTypes(levelData.activeTypes);

        if (levelData.addOnDatas != null) {
            for (int i = 0; i < levelData.addOnDatas.Length; i++) {
                int addonBubbleIndex = levelData.addOnDatas[i].bubbleIndex;
                // The cast requires the object at bubbleIndex to be a BubbleGridObj, which is why
                // add-ons are attached only after the grid loop has placed everything.
                BubbleGridObj bubble = (BubbleGridObj)PuzzleGrid.pg[addonBubbleIndex];
                bubble.AttatchAddon(levelData.addOnDatas[i].addonType, levelData.addOnDatas[i].addonSettings);
            }
        }


        PoolableObject activeGameMode = PoolManager.pm.RequestFromPool(levelData.gameModeType, Vector3.zero, true);
        // Parenting under this generator keeps the game mode out of the pool's own children.
        activeGameMode.transform.parent = this.transform;
    }
}
