using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Owns the slot-index to grid-object map for the board and computes which connected groups have
/// come loose and must drop.
/// </summary>
public class PuzzleGrid : MonoBehaviour
{
    public GridObject LastCamFocusGridObj { get; private set; }

    private HashSet<Type> activeTypes = new HashSet<Type>();
    /// <summary>
    /// Vertical distance between rows in board-local units.
    /// </summary>
    public const float RowHeight = 0.86f;
    /// <summary>
    /// Rebuilt by RecalculateAllChunks; each set holds the slot indexes of one connected group.
    /// </summary>
    List<HashSet<int>> listOfGridObjChunks = new List<HashSet<int>>();

    public static PuzzleGrid pg;

    Dictionary<int, GridObject> gridObjects = new Dictionary<int, GridObject>();
    public GridObject this[int index]
    {
        // Throws for an empty slot; use TryGetGridObject or Contains when the slot may be empty.
        get { return gridObjects[index]; }
    }
    public int Count
    {
        get { return gridObjects.Count; }
    }

    private void Awake()
    {
        pg = this;
    }

    public void SetActiveTypes(List<Type> types)
    {
        activeTypes = new HashSet<Type>(types);
    }

    // ===== ADD/REMOVE OPERATIONS ===========================================================
    //

    public void AddToGrid(GridObject gridObjectToAdd)
    {
        // Find the closest gridslot
        GridSlot closestGridSlot = GridSlotManager.GetGridSlot((Vector2)gridObjectToAdd.transform.localPosition);
        // Quickly snap it to its center (in case not too close because iphonex notch)
        gridObjectToAdd.transform.localPosition = closestGridSlot.localPosition;
        // Add it
        AddToGrid(gridObjectToAdd, closestGridSlot.index);
    }
    /// <summary>
    /// One object per slot: a second add to an occupied slot is logged and ignored, leaving the
    /// existing object in place.
    /// </summary>
    public void AddToGrid(GridObject gridObjectToAdd, int gridIndex)
    {
        // Overwriting protection
        if (Contains(gridIndex))
        {

            Debug.LogException(("There's already a GridObject at index " + gridIndex).ToException());
            return;
        }

        // Add the object to the grid
        gridObjects.Add(gridIndex, gridObjectToAdd);
        // Setup grid for the added element
        gridObjectToAdd.OnAddedToGrid(gridIndex);

        // Neighbours only punch during play, so level setup does not trigger a cascade of punch
        // animations.
        if (BoardManager.bm.Puzzle.isPlaying) 
        {
            // Make the neighbouring GridObjects punch
            PunchNeighbouringGridObjects(gridIndex, Strength.strong);
        }
    }
    /// <summary>
    /// Safe to call twice: gridIndex -1 marks an object already off the grid.
    /// </summary>
    public void RemoveFromGrid(GridObject gridObjectToRemove)
    {
        int index = gridObjectToRemove.gridIndex;

        // If is already removed, return early
        if (index == -1) return;

        // Cleaning protection, before removing it from the grid.
        GridObject thisValue;
        // The slot is only cleared when it still holds this exact object; a replacement placed
        // there stays. gridIndex becomes -1 either way.
        if (gridObjects.TryGetValue(index, out thisValue))
            // Might not have been added because object might've been removed on the same frame.
            // Check for same value in case it was replaced with another bubble.
            if (gridObjectToRemove == thisValue)
            {
                gridObjects.Remove(index);
                if (BoardManager.bm.Puzzle.isPlaying) 
                {
                    // Make the neighbouring GridObjects punch
                    PunchNeighbouringGridObjects(index, Strength.strong);
                }
            }

        // Setting index.
        gridObjectToRemove.gridIndex = -1;
    }

    /// <summary>
    /// Uses sprite punch on all neighbouring gridObjects to a given position
    /// </summary>
    /// <param name="gridIndex"></param>
    public void PunchNeighbouringGridObjects(int gridIndex, Strength strength)
    {
        // Off-grid objects have index -1 and have no neighbours to punch.
        if (gridIndex == -1) return;
        var thisSlot = GridSlotManager.GetGridSlot(gridIndex);
        List<int> neighbours = 
            GridSlotManager.GetNeighbourSlotsIndexes(gridIndex, false);
        for (int i = 0; i < neighbours.Count; i++)
        {
            if (Contains(neighbours[i]))
            {
                gridObjects[neighbours[i]].PunchSprite(thisSlot, strength);
            }
        }
    }

    public void WiggleGridObjs()
    {
        foreach (KeyValuePair<int, GridObject> gridObj in gridObjects)
        {
            gridObj.Value.WiggleSprite(false);
        }
    }

    // ===== DROPPING CALCULATIONS =========================================================
    void RecalculateAllChunks()
    {
        listOfGridObjChunks.Clear();
        // Frame count stamps visited objects, so no per-object reset is needed; a second call in
        // the same frame sees everything as already visited and produces no chunks.
        int currentFrame = Time.frameCount;

        // Parse through the grid, detecting chunks
        foreach (KeyValuePair<int,GridObject> gridObjPair in gridObjects)
        {
            int gridIndex = gridObjPair.Key;
            GridObject gridObj = gridObjPair.Value;

            // Adds to the active types without clearing them; UpdateActiveTypes is the one that
            // rebuilds the set.
            activeTypes.Add(gridObj.GetType());

            // If this gridObj hasn't been added in this frame already, create a chunk
            // from it to its neighbours.
            if (gridObj.addedToChunkOnFrame != currentFrame)
            {
                // Chunk of gridobjs we'll be going through
                var chunk = new List<int>();
                chunk.Add(gridIndex);

                // Starting objects are stamped before the loop, so a non-bubble seed still forms
                // its own chunk.
                gridObj.addedToChunkOnFrame = currentFrame;
                // Parse through our chunk, and add any neighbour we find to
                // our chunk.
                for (int i = 0; i < chunk.Count; i++)
                {
                    var neighbours = GridSlotManager.GetNeighbourSlotsIndexes(chunk[i], false);
                    for (int j = 0; j < neighbours.Count; j++)
                    {
                        var slotIndex = neighbours[j];
                        if(GridSlotManager.IndexIsValid(slotIndex))
                            if (Contains(slotIndex))
                            {
                                // Filter Off Objects that have been added and objects that are non-bubbles (anchors etc..)
                                if (gridObjects[slotIndex].addedToChunkOnFrame != currentFrame)
                                {
                                    Type thisObjectType = gridObjects[slotIndex].GetType();
                                    // Don't include an add an object's that have an unattached behaviour (include bubbles)
                                    //   check if object is a subclass of bubble
                                    if (thisObjectType.IsSubclassOf(typeof(BubbleGridObj)) || gridObjects[slotIndex].isAnchor)
                                    {
                                        gridObjects[slotIndex].addedToChunkOnFrame = currentFrame;
                                        chunk.Add(slotIndex);
                                    }
                                }
                            }
                    }
                }
                // Add this full chunk to our grid 
                listOfGridObjChunks.Add(new HashSet<int>(chunk));
            }
        }
    }

    // ===== QUERIES =========================================================
    //
    public bool Contains(GridSlot value)
    {
        return Contains(value.index);
    }
    public bool Contains(int value)
    {
        return gridObjects.ContainsKey(value);
    }
    public bool TryGetGridObject(int index, out GridObject obj)
    {
        return gridObjects.TryGetValue(index, out obj);
    }

    /// <summary>
    /// Checks chunk of gridobjs from the index <code>chunkIndex</code>
    /// of <see cref="listOfGridObjChunks"/>. The method then checks whether 
    /// any of the gridobjects contains an anchor or are located near the
    /// top of the play area.
    /// </summary>
    /// <param name="chunkIndex">The index of the chunk to check.</param>
    public bool IsChunkAttachedToTopOrAnchor(int chunkIndex)
    {
        // Quick check if we span to the top
        for (int j = 0; j < 11; j++)
        {
            if (listOfGridObjChunks[chunkIndex].Contains(j))
            {
                return true;
            }
        }

        // Quick check for Anchors blocking the way
        foreach (var item in listOfGridObjChunks[chunkIndex])
        {
            // Any anchor in the chunk keeps the whole chunk up.
            if (gridObjects[item].isAnchor)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the number of slots in detached chunks, including non-bubble objects that are
    /// counted but not dropped.
    /// </summary>
    public int DropBubbles()
    {
        RecalculateAllChunks();
        List<int> indexes = new List<int>();
        for (int groupIndex = 0; groupIndex < listOfGridObjChunks.Count; groupIndex++)
        {
            if (!IsChunkAttachedToTopOrAnchor(groupIndex))
            {
                indexes.AddRange(listOfGridObjChunks[groupIndex]);
            }
        }
        // Only bubbles drop; other objects in a detached chunk stay on the grid.
        for (int i = 0; i < indexes.Count; i++)
        {
            if (ContainsType<BubbleGridObj>(indexes[i]))
            {
                var bubble = gridObjects[indexes[i]] as BubbleGridObj;
                bubble.Drop();
            }
        }
        return indexes.Count;
    }

    public void UpdateActiveTypes()
    {
        activeTypes.Clear();
        foreach (KeyValuePair<int, GridObject> gridObj in gridObjects)
        {
            activeTypes.Add(gridObj.Value.GetType());
        }
    }

    public List<Type> GetActiveDefaultBubbles()
    {
        List<Type> default_bubbleTypes = new List<Type>();
        foreach(Type type in activeTypes)
        {
            if (type.IsSameOrSubclassOf<ColorBubble>())
            {
                default_bubbleTypes.Add(type);
            }
        }
        return default_bubbleTypes;
    }

    public bool ContainsType<T>(int index) where T : GridObject
    {
        if (!Contains(index)) return false;
        if (!gridObjects[index].IsSameOrSubclassOf<T>()) return false;
        return true;
    }

    public List<BubbleGridObj> GetBubblesOnScreen()
    {
        List<BubbleGridObj> validBubbles = new List<BubbleGridObj>();
        foreach (KeyValuePair<int, GridObject> gridObj in gridObjects)
        {
            int index = gridObj.Key;
            if (!ContainsType<BubbleGridObj>(index)) continue;
            if(!IsGridSlotOnScreen(GridSlotManager.GetGridSlot(index))) continue;
            BubbleGridObj valid = gridObjects[index] as BubbleGridObj;
            if (CycleManager.cm.WillPop(valid)) continue;
            validBubbles.Add(valid);
        }
        return validBubbles;
    }

    public bool IsGridSlotOnScreen(GridSlot gridSlot)
    {
        int cameraVCoordinate = GridSlotManager.GetGridSlot(WorldToLocal(GameScreenCamera.cs.transform.position)).coordinate.y;
        // Treats the camera's row and the next nine rows as visible; rows above the camera
        // (smaller y) also count as on screen.
        int last_vCoordinate = cameraVCoordinate + 9;
        return (gridSlot.coordinate.y <= last_vCoordinate);
    }

    public void UpdateLastCamFocusGridObj()
    {
        LastCamFocusGridObj = null;
        if (Count == 0) return;

        int maxIndex = -1;
        foreach (KeyValuePair<int, GridObject> gridObj in gridObjects)
        {
            if (gridObj.Value.hasCameraFocus == true && gridObj.Key > maxIndex)
                maxIndex = gridObj.Key;
        }
        if (maxIndex != -1)
            LastCamFocusGridObj = gridObjects[maxIndex];
    }

    /// <summary>
    /// Flood fill over neighbours of exactly the same type (subclasses not included). distances[k]
    /// is the step count from startIndex to the k-th returned slot. Returns null for an empty start
    /// slot, with distances still set to {0}.
    /// </summary>
    public List<int> GetChunkOfSameType(int startIndex, out List<int> distances)
    {
        distances = new List<int>(){0};
        Type typeToGet = null;
        if (!Contains(startIndex))
            return null;
        else
            typeToGet = gridObjects[startIndex].GetType();

        List<int> chunkOfAttached = new List<int>(){startIndex};
        for (int i = 0; i < chunkOfAttached.Count; i++)
        {
            List<int> neighbours = GridSlotManager.GetNeighbourSlotsIndexes(chunkOfAttached[i], false);

            for (int j = 0; j < neighbours.Count; j++)
            {
                int newIndex = neighbours[j];
                if (!Contains(newIndex)) continue;
                if (gridObjects[newIndex].GetType() != typeToGet) continue;
                // Skipping slots already in the chunk keeps each index once and the distances as
                // shortest step counts.
                if (chunkOfAttached.Contains(newIndex)) continue;
                chunkOfAttached.Add(newIndex);
                distances.Add(distances[i] + 1);
            }
        }
        return chunkOfAttached;
    }

    public List<int> GetEmptyNeighbours(int index)
    {
        List<int> validNeighbours = new List<int>();
        List<int> neighbours = GridSlotManager.GetNeighbourSlotsIndexes(index, false);
        for (int i = 0; i < neighbours.Count; i++)
        {
            if (!Contains(neighbours[i]))
            {
                validNeighbours.Add(neighbours[i]);
            }
        }
        return validNeighbours;
    }

    public void DropAllRemainingGridObjects()
    {
        // Iterates a copy because dropping can remove entries from gridObjects; ContainsValue
        // skips objects already removed by an earlier drop.
        Dictionary<int, GridObject> gridObjsCopy = new Dictionary<int, GridObject>(gridObjects);
        foreach (var gridObjPair in gridObjsCopy)
        {
            int index = gridObjPair.Key;
            GridObject gridObj = gridObjsCopy[index];
            if (gridObjects.ContainsValue(gridObj))
            {
                gridObj.DropByForceField();
            }
        }
    }

    public GridObject GetLastGridObject()
    {
        if (Count == 0)
            return null;
        return gridObjects[gridObjects.Keys.Max()];
    }
    public List<T> GetGridObjectsOfType<T>() where T : GridObject
    {
        var grids = new List<T>();
        foreach (KeyValuePair<int, GridObject> gridObj in gridObjects)
        {
            GridObject thisGridObj = gridObj.Value;
            if (thisGridObj.IsSameOrSubclassOf<T>())
            {
                grids.Add(thisGridObj as T);
            }
        }
        return grids;
    }

    /// <summary>
    /// Returns a sorted list of values ascending, based on gridObjects keys.
    /// </summary>
    /// <returns></returns>
    public List<int> GetSortedListOfObjects()
    {
        List<int> sortedList = new List<int>(gridObjects.Keys);
        sortedList.Sort();
        return sortedList;
    }

    public Vector2 WorldToLocal(Vector2 worldPos)
    {
        return transform.InverseTransformPoint(worldPos);
    }
    public Vector2 LocalToWorld(Vector2 localPos)
    {
        return transform.TransformPoint(localPos);
    }
}
