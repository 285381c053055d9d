using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for powerups that burst once they are damaged (they damage themselves on landing, or when a
/// bubble lands next to them in the grid): every grid object in GetAOE of their slot is damaged, in
/// a wave that runs outward from it, and the powerup pops.
/// </summary>
public abstract class AreaPowerup : Powerup {
  [Header("References")]
  public SoundQue popSQ;

  /// <summary>
  /// Seconds the wave takes per step outward.
  /// </summary>
  protected abstract float GetWaveStepDelay();

  /// <summary>
  /// The angle GetAOE is given at the burst.
  /// </summary>
  protected virtual Vector2 GetBurstAngle() {
    return Vector2.zero;
  }

  /// <summary>
  /// Seconds the pop waits after the burst.
  /// </summary>
  protected virtual float GetPopDelay() {
    return 0.5f;
  }

  /// <summary>
  /// Called at the burst, once the area is queued for damage and before the shake.
  /// </summary>
  protected virtual void OnBurst() {}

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

      List<int> aoe = GetAOE(GridSlotManager.GetGridSlot(gridIndex), GetBurstAngle());
      // The new damage starts another loop of the cycle.
      CycleManager.cm.AddGridObjectsToDamage(GetBubblesToDamage(aoe, 0, GetWaveStepDelay()));

      OnBurst();
      PowerUpShake();
      SoundEffectManager.sem.PlaySound(popSQ);

      PuzzleGrid.pg.RemoveFromGrid(this);
      StartPopAnimation(GetPopDelay(), PopReason.Damaged);
    }

    CycleManager.AfterDamageMethods -= OnAfterDamage;
  }

  public override void Pooled() {
    base.Pooled();
    // A pooled instance must not hold the after-damage step open.
    CycleManager.AfterDamageMethods -= OnAfterDamage;
  }
}
