using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Powerup shaped like a snowflake: once it is damaged (it damages itself on landing, or when a
/// bubble lands next to it in the grid) it damages the six straight lines of slots that run out of
/// its slot, one along each neighbour direction, armLength slots each.
/// </summary>
public class SnowBubble : AreaPowerup {
  [Space(10)]
  public int armLength = 3;

  /// <summary>
  /// The arms grow outward at 0.08 s per step.
  /// </summary>
  protected override float GetWaveStepDelay() {
    return 0.08f;
  }

  /// <summary>
  /// The six arms, without the slot itself (up to 6 * armLength indexes). An arm that leaves the
  /// grid at the top or a side is cut short. The angle plays no part.
  /// </summary>
  public override List<int> GetAOE(GridSlot startingSlot, Vector2 angle) {
    List<int> neighbours = GridSlotManager.GetNeighbourSlotsIndexes(startingSlot.index, true);
    List<int> aoe = new List<int>();

    for (int i = 0; i < neighbours.Count; i++) {
      Vector2 direction = (GridSlotManager.GetGridSlot(neighbours[i]).localPosition - startingSlot.localPosition).normalized;
      aoe.AddRange(ThunderBubble.GetSlotsInLine(startingSlot, direction, armLength));
    }

    return aoe;
  }
}
