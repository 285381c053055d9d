using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Powerup that strikes a straight line of slots: from its own slot onward, in the hex direction
/// closest to the angle it landed with, up to the edge of the grid. The rail shows the bolt.
/// </summary>
public class ThunderBubble : AreaPowerup {
  public ThunderBubbleRail rail;

  /// <summary>
  /// A line never runs longer than this, because the grid has no lower edge.
  /// </summary>
  const int maxLineLength = 20;

  /// <summary>
  /// The six directions from a slot to its neighbours (rows are 0.86 apart, odd rows shifted half a
  /// cell). Ties, such as straight up, go to the first one listed.
  /// </summary>
  static readonly Vector2[] hexDirections = new Vector2[] {
    new Vector2(-0.5f, 0.86f).normalized,
    new Vector2(0.5f, 0.86f).normalized,
    new Vector2(-1, 0),
    new Vector2(1, 0),
    new Vector2(-0.5f, -0.86f).normalized,
    new Vector2(0.5f, -0.86f).normalized
  };

  Vector2 strikeAngle;

  public override void OnLanded(Vector2 angle, Collider2D hitCollider) {
    strikeAngle = angle;
    base.OnLanded(angle, hitCollider);
  }

  public override void Hit(BubbleGridObj hitBy, Vector2 angle) {
    // A thunder resting in the grid strikes on in the direction of the bubble that hit it.
    if (!powerupHasBeenActivated) strikeAngle = angle;
    base.Hit(hitBy, angle);
  }

  protected override bool DamagedCalc(GridObject damagedBy, float visualWaitDelay) {
    base.DamagedCalc(damagedBy, visualWaitDelay);

    // Damaged by another powerup without having landed: the bolt carries on away from it.
    if (strikeAngle == Vector2.zero && damagedBy != null && damagedBy != this)
      strikeAngle = transform.position - damagedBy.transform.position;

    return true;
  }

  /// <summary>
  /// The bolt runs fast: 0.05 s per step along the line.
  /// </summary>
  protected override float GetWaveStepDelay() {
    return 0.05f;
  }

  protected override Vector2 GetBurstAngle() {
    return strikeAngle;
  }

  /// <summary>
  /// The pop waits for the rail animation, which lasts 0.4 s.
  /// </summary>
  protected override float GetPopDelay() {
    return 0.4f;
  }

  protected override void OnBurst() {
    if (rail != null) rail.RailAnim(GetHexDirection(strikeAngle));
  }

  /// <summary>
  /// The slots in line after startingSlot, without startingSlot itself, in the hex direction
  /// closest to angle. A zero angle strikes upward.
  /// </summary>
  public override List<int> GetAOE(GridSlot startingSlot, Vector2 angle) {
    return GetSlotsInLine(startingSlot, GetHexDirection(angle), maxLineLength);
  }

  static Vector2 GetHexDirection(Vector2 angle) {
    if (angle == Vector2.zero) angle = Vector2.up;

    Vector2 closest = hexDirections[0];
    float closestDot = float.NegativeInfinity;
    for (int i = 0; i < hexDirections.Length; i++) {
      float dot = Vector2.Dot(angle.normalized, hexDirections[i]);
      if (dot > closestDot) {
        closestDot = dot;
        closest = hexDirections[i];
      }
    }
    return closest;
  }

  /// <summary>
  /// Walks from neighbour to neighbour in hexDirection (one of the six neighbour directions) and
  /// returns at most maxLength slot indexes; the line ends early at the top row or a side.
  /// </summary>
  public static List<int> GetSlotsInLine(GridSlot startingSlot, Vector2 hexDirection, int maxLength) {
    List<int> line = new List<int>();
    GridSlot slot = startingSlot;

    for (int i = 0; i < maxLength; i++) {
      slot = GetNextSlotInLine(slot, hexDirection);
      if (slot == null) break;
      line.Add(slot.index);
    }

    return line;
  }

  static GridSlot GetNextSlotInLine(GridSlot slot, Vector2 hexDirection) {
    List<int> neighbours = GridSlotManager.GetNeighbourSlotsIndexes(slot.index, true);

    for (int i = 0; i < neighbours.Count; i++) {
      GridSlot neighbour = GridSlotManager.GetGridSlot(neighbours[i]);
      Vector2 step = (neighbour.localPosition - slot.localPosition).normalized;
      if (Vector2.Dot(step, hexDirection) > 0.99f) return neighbour;
    }

    // No neighbour that way: the edge of the grid.
    return null;
  }

  public override void Pooled() {
    base.Pooled();
    strikeAngle = Vector2.zero;
  }
}
