/*
 * Implements a power-up that turns nearby bubbles into the type of whatever bubble touched it.
 * Touching a colour bubble or another kind of power-up queues the tornado for damage and, for
 * colour bubbles, may swap the slingshot's next shot to that type. DamagedCalc records the
 * damaging type and subscribes OnAfterDamage, which converts bubbles within two grid steps, then
 * removes and pops the tornado. An idle coroutine wobbles the sprite and now and then spins it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TornadoBubble : Powerup {
  [Header("References")]
  public ParticleSystem convertParticle;
  public SoundQue popSQ;

  SpriteRenderer baseSprite;

  /// <summary>
  /// Set from the damaging object in DamagedCalc and cleared on pooling; converted bubbles become
  /// this exact runtime type.
  /// </summary>
  System.Type convertToType;

  float cycles;

  [Space(10)]
  public float speed = 2;
  public float maxRotation = 10;

  int direction = 1;

  /// <summary>
  /// Null is rejected first, and the strict subclass checks also reject ColorBubble, Powerup and
  /// TornadoBubble themselves.
  /// </summary>
  bool IsValidGridObjectToCopy(GridObject gridObj) {
    if (gridObj == null) return false;

    System.Type turnGridObjectIntoType = gridObj.GetType();

    // inheriting classes are either color bubbles or other type of powerups, but not other TornadoBubble
    if (turnGridObjectIntoType.IsSubclassOf(typeof(ColorBubble)) ||
       (turnGridObjectIntoType.IsSubclassOf(typeof(Powerup)) && turnGridObjectIntoType != typeof(TornadoBubble)))
        return true;

    return false;
  }

  public override void OnLanded(Vector2 angle, Collider2D hitCollider) {
    base.OnLanded(angle, hitCollider);

    // get BubbleGridObj because we only want to copy from bubbles, not other powerups

    BubbleGridObj bubbleToCopyFrom = hitCollider.GetComponent<BubbleGridObj>();
    ReplaceShooterAndTellGameToReplace(bubbleToCopyFrom);
  }

  public override void Hit(BubbleGridObj hitBy, Vector2 angle) {
    ReplaceShooterAndTellGameToReplace(hitBy);
  }

  void ReplaceShooterAndTellGameToReplace(BubbleGridObj bubble) {
    if (!IsValidGridObjectToCopy(bubble)) return;

    // tell that this powerup wants to be removed
    CycleManager.cm.AddGridObjectsToDamage(new InteractionData(this, 0, bubble));

    // Power-ups still trigger the damage above but never replace ammunition.
    if (bubble.IsSameOrSubclassOf<Powerup>())
      return;

    // Index 1 is read as the next shot, so at least two entries are needed and a power-up queued
    // there is left alone.
    if (Slingshot.ss.ammoMagazine.Count < 2) return;

    if (Slingshot.ss.ammoMagazine[1].GetType().IsSubclassOf<Powerup>())
      return;

    bool hasReplaced = Slingshot.ss.ReplaceNextBubble(bubble.GetType());

    if (!hasReplaced) return;
    ParticleSystem particle = Instantiate(convertParticle);
    particle.transform.position = Slingshot.ss.ammoMagazine[1].transform.position;
    particle.Play();
    Destroy(particle.gameObject, 5);
  }

  protected override bool DamagedCalc(GridObject damagedBy, float visualWaitDelay) {
    // Invalid damagers leave the tornado untouched: base damage is skipped and false is returned.
    if (!IsValidGridObjectToCopy(damagedBy))
      return false;

    base.DamagedCalc(damagedBy, visualWaitDelay);

    convertToType = damagedBy.GetType();

    CycleManager.AfterDamageMethods += OnAfterDamage;

    return true;
  }

  protected override void OnDamaged(GridObject damagedBy) {
    SetMood(Mood.Angry);
    SoundEffectManager.sem.PlaySound(angrySQ);
  }

  public override void OnAfterDamage() {
    // gridIndex -1 means the tornado has already left the grid, so only the unsubscription runs.
    if (gridIndex != -1) {
      List<int> aoe = GetAOE(GridSlotManager.GetGridSlot(gridIndex), Vector2.zero);

      ConvertBubbles(aoe);
      PowerUpShake();
      convertParticle.Play();
      SoundEffectManager.sem.PlaySound(popSQ);

      // to make it drop down
      PuzzleGrid.pg.RemoveFromGrid(this);

      StartPopAnimation(0.5f);
    }

    CycleManager.AfterDamageMethods -= OnAfterDamage;
  }

  public override List<int> GetAOE(GridSlot startingSlot, Vector2 angle) {
    // hexagon aoe
    List<int> neighbours = GridSlotManager.GetNeighbourSlotsIndexes(startingSlot.index);
    // Neighbours plus their neighbours, minus the centre, form the two-step hexagon: up to 6 + 12
    // = 18 slots, fewer at grid edges.
    HashSet<int> combinedNeighboursSet = new HashSet<int>(neighbours);

    // get all their neighbour slots indexes and add it to combinedNeighboursSet
    for (int i = 0; i < neighbours.Count; i++)
      combinedNeighboursSet.UnionWith(GridSlotManager.GetNeighbourSlotsIndexes(neighbours[i]));
    
    combinedNeighboursSet.Remove(startingSlot.index);

    return new List<int>(combinedNeighboursSet);
  }

  void ConvertBubbles(List<int> aoe) {
    PuzzleGrid pg = PuzzleGrid.pg;
    for (int i = 0; i < aoe.Count; i++) {
      int gridIndex = aoe[i];
      if (!pg.ContainsType<BubbleGridObj>(gridIndex)) continue; // aoe contains empty slots for example
      if (pg.ContainsType<TornadoBubble>(gridIndex)) continue;
      if (pg[gridIndex].GetType() == convertToType) continue;
      BubbleGridObj bubbleToConvert = pg[gridIndex] as BubbleGridObj;
      ConvertBubble(bubbleToConvert);
    }
  }

  void ConvertBubble(BubbleGridObj bubbleToConvert) {
    // Addons are copied before the old bubble is pooled, then handed to the replacement spawned at
    // the same world position.
    Vector2 worldPos = bubbleToConvert.transform.position;
    
    // get addons
    HashSet<BubbleAddon> bubbleAddons = new HashSet<BubbleAddon>(bubbleToConvert.bubbleAddons);

    // pool bubbleToConvert
    PoolManager.pm.PoolObject(bubbleToConvert);

    // get new bubble type and add them to grid

    BubbleGridObj newBubble = PoolManager.pm.RequestFromPool(convertToType, worldPos) as BubbleGridObj;
    newBubble.bubbleAddons = bubbleAddons;
    PuzzleGrid.pg.AddToGrid(newBubble);
  }

  public override void SetMood(Mood newMood) {
    if (baseSprite == null) 
      baseSprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();

    switch (newMood) {
      case Mood.Asleep:
        baseSprite.color = Color.white;
      break;
      case Mood.Happy:
        baseSprite.color = Color.white;
      break;
      case Mood.Angry:
        // Pink marks the angry state set by OnDamaged; other moods restore white before the base
        // call changes the face sprites.
        baseSprite.color = Colors.Pink;
      break;
    }
    base.SetMood(newMood);
  }

  public override void Pooled() {
    base.Pooled();
    convertToType = null;
    // Drops a subscription left by damage that never resolved before pooling.
    CycleManager.AfterDamageMethods -= OnAfterDamage;
  }

  public override void RequestedFromPool() {
    base.RequestedFromPool();
    StartCoroutine(RandomAnimation());
  }

  IEnumerator RandomAnimation() {
    while (gameObject.activeInHierarchy) {
      cycles += 0.5f;
      direction = -direction;

      // cycles grows by 0.5 each pass and resets after a spin: passes at 0.5 and 1.0 practically
      // always wobble, while at 2.0 about half spin.
      float randomValue = Random.Range(0, cycles);

      if (randomValue < 1) {
        yield return spriteTrans.DOLocalRotate(new Vector3(0, 0, maxRotation * direction), 2).SetEase(Ease.InOutSine).WaitForCompletion();
        continue;
      }
      cycles = 0;
      ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
      emitParams.velocity = Vector3.one * 0.5f;
      emitParams.startSize = 0.1f;
      convertParticle.Emit(emitParams, 10);

      // Turns a full circle plus twice maxRotation past the current angle, 380 degrees with
      // maxRotation 10, in the current direction.
      yield return spriteTrans.DOLocalRotate(new Vector3(0, 0, (spriteTrans.eulerAngles.z + direction * (360 + maxRotation * 2)) * 1), 1, RotateMode.FastBeyond360).SetEase(Ease.OutCubic).WaitForCompletion();
    }
  }
}
