using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Powerup shaped like a snowflake: once it is damaged (it damages itself on landing, or when a
/// bubble lands next to it in the grid) it damages the six straight lines of slots that run out of
/// its slot, one along each neighbour direction, armLength slots each.
/// </summary>
public class SnowBubble : Powerup {
  [Header("References")]
  public SoundQue popSQ;

  [Space(10)]
  public int armLength = 3;

  public override void OnLanded(Vector2 angle, Collider2D hitCollider) {
    base.OnLanded(angle, hitCollider);

    Activate(this);
  }

  public override void Hit(BubbleGridObj hitBy, Vector2 angle) {
    Activate(hitBy);
  }

  /// <summary>
  /// Queues this powerup for damage, once; the flake itself comes in OnAfterDamage.
  /// </summary>
  void Activate(GridObject activatedBy) {
    if (powerupHasBeenActivated) return;
    powerupHasBeenActivated = true;

    CycleManager.cm.AddGridObjectsToDamage(new InteractionData(this, 0, activatedBy));
  }

  /// <summary>
  /// Any damage sets it off, so another powerup's area starts a chain reaction.
  /// </summary>
  protected override bool DamagedCalc(GridObject damagedBy, float visualWaitDelay) {
    base.DamagedCalc(damagedBy, visualWaitDelay);

    powerupHasBeenActivated = true;
    CycleManager.AfterDamageMethods -= OnAfterDamage;
    CycleManager.AfterDamageMethods += OnAfterDamage;

    return true;
  }

  protected override void OnDamaged(GridObject damagedBy) {
    SetMood(Mood.Angry);
    SoundEffectManager.sem.PlaySound(angrySQ);
  }

  public override void OnAfterDamage() {
    // gridIndex -1 means this powerup has already left the grid, so it only unsubscribes.
    if (gridIndex != -1 && !powerupHasAddedTargetsToDamage) {
      powerupHasAddedTargetsToDamage = true;

      List<int> aoe = GetAOE(GridSlotManager.GetGridSlot(gridIndex), Vector2.zero);
      // The arms grow outward at 0.08 s per step.
      CycleManager.cm.AddGridObjectsToDamage(GetBubblesToDamage(aoe, 0, 0.08f));

      PowerUpShake();
      SoundEffectManager.sem.PlaySound(popSQ);

      PuzzleGrid.pg.RemoveFromGrid(this);
      StartPopAnimation(0.5f, PopReason.Damaged);
    }

    CycleManager.AfterDamageMethods -= OnAfterDamage;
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

  public override void Pooled() {
    base.Pooled();
    // A pooled instance must not hold the after-damage step open.
    CycleManager.AfterDamageMethods -= OnAfterDamage;
  }
}
