using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Powerup that bursts once it is damaged (it damages itself on landing, or when a bubble lands
/// next to it in the grid): every grid object within two rings of its slot is damaged, in a wave
/// that spreads outward from it.
/// </summary>
public class SunBubble : AreaPowerup {
  /// <summary>
  /// The wave takes 0.1 s per step outward.
  /// </summary>
  protected override float GetWaveStepDelay() {
    return 0.1f;
  }

  /// <summary>
  /// Returns the two rings around the slot, without the slot itself (up to 6 + 12 = 18 indexes).
  /// The angle plays no part.
  /// </summary>
  public override List<int> GetAOE(GridSlot startingSlot, Vector2 angle) {
    List<int> neighbours = GridSlotManager.GetNeighbourSlotsIndexes(startingSlot.index, true);
    HashSet<int> area = new HashSet<int>(neighbours);

    for (int i = 0; i < neighbours.Count; i++)
      area.UnionWith(GridSlotManager.GetNeighbourSlotsIndexes(neighbours[i], true));

    area.Remove(startingSlot.index);

    return new List<int>(area);
  }
}
