using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Powerup that bursts once it is damaged (it damages itself on landing, or when a bubble lands
/// next to it in the grid): every grid object within two rings of its slot is damaged, in a wave
/// that spreads outward from it.
/// </summary>
public class SunBubble : Powerup {
  [Header("References")]
  public SoundQue popSQ;

  public override void OnLanded(Vector2 angle, Collider2D hitCollider) {
    base.OnLanded(angle, hitCollider);

    Activate(this);
  }

  public override void Hit(BubbleGridObj hitBy, Vector2 angle) {
    Activate(hitBy);
  }

  /// <summary>
  /// Queues this powerup for damage, once; the burst itself comes in OnAfterDamage.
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
      // The new damage starts another loop of the cycle; the wave takes 0.1 s per step outward.
      CycleManager.cm.AddGridObjectsToDamage(GetBubblesToDamage(aoe, 0, 0.1f));

      PowerUpShake();
      SoundEffectManager.sem.PlaySound(popSQ);

      PuzzleGrid.pg.RemoveFromGrid(this);
      StartPopAnimation(0.5f, PopReason.Damaged);
    }

    CycleManager.AfterDamageMethods -= OnAfterDamage;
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

  public override void Pooled() {
    base.Pooled();
    // A pooled instance must not hold the after-damage step open.
    CycleManager.AfterDamageMethods -= OnAfterDamage;
  }
}
