/*
 * Maintains a lazily grown hexagonal grid of slots in static state, storing each slot in a list by
 * creation index and in dictionaries keyed by coordinate and by local position. Slots are
 * generated in reading order from the top row downward, even rows holding x 0 to 10 and odd rows x
 * 0 to 9 shifted half a unit right. The GetGridSlot lookups expand the grid until the requested
 * slot exists. Neighbour lists are computed on first request and cached on the slot.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One grid cell; index, coordinate and localPosition are fixed at creation, while neighbours stays
/// null until GetNeighbourSlotsIndexes fills it.
/// </summary>
public class GridSlot {
  public int index;
  public Vector2Int coordinate;
  public Vector2 localPosition;
  public List<int> neighbours; // contains the neighbours index

  public GridSlot(int index, Vector2Int coordinate, Vector2 localPosition) {
    this.index = index;
    this.coordinate = coordinate;
    this.localPosition = localPosition;
    neighbours = null;
  }

  public override string ToString() {
    return string.Format("[GridSlot] index: {0}, coordinate: {1}, localPosition: {2}, neighbours: {3}", index, coordinate, localPosition, neighbours.ContentToString());
  }
}

public static class GridSlotManager {
  #region GridSlot

  /// <summary>
  /// A slot's position in this list equals its index, because CreateGridSlot reads Count before
  /// appending.
  /// </summary>
  public static List<GridSlot> slotsIndex = new List<GridSlot>();
  // Grid Slot life starts here. Grid Slot alone is a static object
  static Dictionary<Vector2Int, GridSlot> slotsCoordinate = new Dictionary<Vector2Int, GridSlot>();
  /// <summary>
  /// Keyed by exact float positions, so position lookups go through GetSnappedGridPosition to
  /// reproduce the same values.
  /// </summary>
  static Dictionary<Vector2, GridSlot> slotsLocalPos = new Dictionary<Vector2, GridSlot>();

  static void CreateGridSlot(Vector2Int coordinate, Vector2 localPosition) {
    int index = slotsIndex.Count;
    // Create new GridSlot
    GridSlot newGridSlot = new GridSlot(index, coordinate, localPosition);

    // Add GridSlot to dictionaries
    slotsIndex.Add(newGridSlot);
    slotsCoordinate.Add(coordinate, newGridSlot);
    slotsLocalPos.Add(localPosition, newGridSlot);
  }

  public static GridSlot GetGridSlot(int gridIndex) {
    if (gridIndex == -1) {
      Debug.LogException("Failed to get GridSlot. Tried to get -1".ToException());
      return null;
    }

    // Expanding to gridIndex + 1 slots makes the index exist; index 40 on an empty grid creates
    // slots 0 through 40.
    ExpandGridSlots(gridIndex + 1);
    return slotsIndex[gridIndex];
  }

  public static GridSlot GetGridSlot(Vector2Int gridCoordinate) {
    if (!IsCoordinateValid(gridCoordinate)) {
      Debug.Log(string.Format("Failed to get GridSlot. GridCoordinate {0} is invalid!", gridCoordinate));
      return null;
    }

    // Terminates because every valid coordinate lies at or below row 0 and rows are generated
    // downward; (3, -2) is index 11 + 10 + 3 = 24, reached by the first expansion of an empty
    // grid.
    while (!slotsCoordinate.ContainsKey(gridCoordinate))
      ExpandGridSlotsByThirty();

    return slotsCoordinate[gridCoordinate];
  }

  public static GridSlot GetGridSlot(Vector2 gridLocalPos) {
    gridLocalPos = GetSnappedGridPosition(gridLocalPos);
    // Off-grid positions never become keys, so expansion is capped: after 51 rounds of thirty new
    // slots the lookup logs and returns null.
    int currentIterations = 0;
    while (!slotsLocalPos.ContainsKey(gridLocalPos)) {
      ExpandGridSlotsByThirty();
      currentIterations++;
      if (currentIterations > 50) {
        Debug.LogException(("Failed to get grid slot with local pos: " + gridLocalPos).ToException());
        return null;
      }
    }

    return slotsLocalPos[gridLocalPos];
  }

  public static void ExpandGridSlots(int untilIndex) {
    // Returns at once when enough slots exist, which also keeps the IsEvenLineNumber call below
    // from expanding again.
    if (slotsIndex.Count >= untilIndex) return;

    int createXAmountOfGridSlots = untilIndex - slotsIndex.Count;
    Vector2Int offsetedCoordinate = Vector2Int.zero;
    bool evenLine = true;

    // Get Base GridSlot
    if (slotsIndex.Count > 0) {
      // Resume one column right of the last slot, in that slot's row parity; an empty grid starts
      // at (0, 0) on an even row.
      int index = slotsIndex.Count - 1;
      offsetedCoordinate = slotsIndex[index].coordinate;
      evenLine = IsEvenLineNumber(index);
      offsetedCoordinate.x++;
    }

    for (int i = 0; i < createXAmountOfGridSlots; i++) {
      // Wraps to x 0 of the next row down once x passes the row's width and flips parity; after
      // (10, 0) comes (0, -1).
      offsetedCoordinate = OffsetIfNewLine(evenLine, offsetedCoordinate, out evenLine); 

      Vector2 localPosition = GetLocalPositionFromCoordinate(offsetedCoordinate);

      // Create new GridSlot
      CreateGridSlot(offsetedCoordinate, localPosition);

      offsetedCoordinate.x++;
    }
  }

  public static void ExpandGridSlotsByThirty() {
    int expandTo = slotsIndex.Count + 30;
    ExpandGridSlots(expandTo);
  }

  static Vector2 GetLocalPositionFromCoordinate(Vector2Int coordinate) {
    Vector2 localPosition = new Vector2();

    // Lower rows have negative y; odd rows shift half a unit right, so (2, -1) maps to (2.5,
    // -RowHeight).
    localPosition.y = coordinate.y * PuzzleGrid.RowHeight;

    if (!coordinate.y.IsEven())
      localPosition.x = 0.5f;

    localPosition.x += coordinate.x;

    return localPosition;
  }

  // IMPORTANT: 
  // 0 0 is the top left corner
  // Same Y value is in the same row, meaning y = 0 = first row, y = -1 = second..
  // Decreasing the Y value moves you down the grid 1 step at a time
  // Increasing the X value moves you to the right 1 step at a time
  public enum NeighbourPosition {
    TopLeft,
    TopRight,
    Left,
    Right,
    BottomLeft,
    BottomRight
  }

  /// <summary>
  /// With expandIfNeeded false, an index beyond the created slots logs and returns null, yet the
  /// neighbour lookups by coordinate can still grow the grid; the returned list is the slot's
  /// cached instance.
  /// </summary>
  public static List<int> GetNeighbourSlotsIndexes(int gridIndex, bool expandIfNeeded = false) {
    GridSlot gridSlot;

    if (expandIfNeeded) gridSlot = GetGridSlot(gridIndex);
    else {
      if (gridIndex > slotsIndex.Count - 1) {
        Debug.LogError("Failed to get neighbour slot indexes. GridSlot is too small and expandIfNeeded is set to false.");
        return null;
      }
      gridSlot = slotsIndex[gridIndex];
    }

    if (gridSlot.neighbours != null)
        return gridSlot.neighbours;

    bool evenLineNumber = IsEvenLineNumber(gridIndex);
    Array enumArray = Enum.GetValues(typeof(NeighbourPosition));
    gridSlot.neighbours = new List<int>();
    foreach (NeighbourPosition position in enumArray) {
      int index = GetNeighbour(position, gridSlot.coordinate, evenLineNumber);
      if (index != -1) gridSlot.neighbours.Add(index);
    }
    return gridSlot.neighbours;
  }

  /// <summary>
  /// Even rows touch columns x - 1 and x in the rows above and below, odd rows x and x + 1; odd (3,
  /// -1) has TopLeft (3, 0) and TopRight (4, 0). Returns -1 above row 0 or past a row's end.
  /// </summary>
  static int GetNeighbour(NeighbourPosition position, Vector2Int coordinate, bool evenLineNumber) {
    Vector2Int neighbourCoordinate = new Vector2Int(-1, 1);
    switch (position) {
      case NeighbourPosition.TopLeft:
        if (evenLineNumber)
          neighbourCoordinate = new Vector2Int(coordinate.x - 1, coordinate.y + 1);
        else
          neighbourCoordinate = new Vector2Int(coordinate.x, coordinate.y + 1);
        break;
      case NeighbourPosition.TopRight:
        if (evenLineNumber)
          neighbourCoordinate = new Vector2Int(coordinate.x, coordinate.y + 1);
        else // Uneven row
          neighbourCoordinate = new Vector2Int(coordinate.x + 1, coordinate.y + 1);
        break;
      case NeighbourPosition.Left:
        neighbourCoordinate = new Vector2Int(coordinate.x - 1, coordinate.y);
        break;
      case NeighbourPosition.Right:
        neighbourCoordinate = new Vector2Int(coordinate.x + 1, coordinate.y);
        break;
      case NeighbourPosition.BottomLeft:
        if (evenLineNumber)
          neighbourCoordinate = new Vector2Int(coordinate.x - 1, coordinate.y - 1);
        else
          neighbourCoordinate = new Vector2Int(coordinate.x, coordinate.y - 1);
        break;
      case NeighbourPosition.BottomRight:
        if (evenLineNumber)
          neighbourCoordinate = new Vector2Int(coordinate.x, coordinate.y - 1);
        else
          neighbourCoordinate = new Vector2Int(coordinate.x + 1, coordinate.y - 1);
        break;
    }

    if (IsCoordinateValid(neighbourCoordinate))
      return GetGridSlot(neighbourCoordinate).index;

    // no grid index there
    return -1;
  }

  public static Vector2 GetSnappedGridPosition(Vector2 localPos) {
    Vector2Int coordinate = Vector2Int.zero;
    // Here the row number is positive going down, the opposite sign of GridSlot coordinates, and
    // the returned y flips it back. Example: (3.4, -0.9 * RowHeight) gives row 1, odd, x =
    // round(2.9) = 3, snapped to (3.5, -RowHeight).
    coordinate.y = -Mathf.RoundToInt(localPos.y / PuzzleGrid.RowHeight);

    if (coordinate.y.IsEven())
      coordinate.x = Mathf.RoundToInt(localPos.x / 1);
    else
      coordinate.x = Mathf.RoundToInt(localPos.x - 0.5f);
    return new Vector2(coordinate.x + (0.5f * coordinate.y) % 1, coordinate.y * -PuzzleGrid.RowHeight);
  }

  static Vector2Int OffsetIfNewLine(bool evenRow, Vector2Int coordinate, out bool isNowEven) {
    Vector2Int offsetCoordinate = coordinate;

    if (evenRow) {
      // Even rows hold 11 slots, odd rows 10; one wrap check suffices because the caller advances
      // x by one each step.
      if (offsetCoordinate.x > 10) {
        offsetCoordinate.y -= 1;
        offsetCoordinate.x = 0;
        evenRow = false;
      }
    } else if (offsetCoordinate.x > 9) {
      offsetCoordinate.y -= 1;
      offsetCoordinate.x = 0;
      evenRow = true;
    }

    isNowEven = evenRow;
    return offsetCoordinate;
  }

  public static bool IsEvenLineNumber(int gridIndex) {
    ExpandGridSlots(gridIndex + 1);
    return slotsIndex[gridIndex].coordinate.y % 2 == 0;
  }

  // Check if coordinate is within the game grid
  public static bool IsCoordinateValid(Vector2Int gridCoordinate) {
    // negative or top row
    if (gridCoordinate.x < 0 || gridCoordinate.y > 0) return false;

    // Check row and the upper bound
    if (gridCoordinate.y % 2 == 0) {
      if (gridCoordinate.x > 10) return false;
    }
    else if (gridCoordinate.x > 9) return false;

    return true;
  }

  public static bool IndexIsValid(int gridIndex) {
    // Counts only slots already created and never expands.
    return gridIndex > -1 && slotsIndex.Count > gridIndex;
  }

  public static int GetDistance(int indexA, int indexB) {
    // Equal indices give 0 without touching the grid; index -1 makes GetGridSlot return null,
    // which also yields 0.
    if (indexA == indexB) return 0;

    GridSlot slotA = GetGridSlot(indexA);

    // sometimes slot can be null because nothing is ever added
    if (slotA == null) return 0;

    GridSlot slotB = GetGridSlot(indexB);
    if (slotB == null) return 0;

    return GetDistance(slotA, slotB);
  }

  public static int GetDistance(GridSlot gsA, GridSlot gsB) {
    // Rounded straight-line distance of local positions; (0, 0) to (3, 0) gives 3.
    return Mathf.RoundToInt(Vector2.Distance(gsA.localPosition, gsB.localPosition));
  }
  #endregion
}
