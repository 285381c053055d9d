using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Chooses the session's powerup when play starts: the level's own powerup if it sets one,
/// otherwise a random unlocked one. The plant is switched on at once, so mana from the first pops
/// counts, and it grows from its seed when the short roll settles.
/// </summary>
public class SlotMachine : MonoBehaviour {
    public static SlotMachine sm;

    const float rollDuration = 1.2f;
    const float symbolDuration = 0.08f;
    const float settleDuration = 0.6f;

    [Header("Hierarchy")]
    public SpriteRenderer reelIcon; // On a child, shown only while rolling

    [Header("Sprites")]
    public Sprite sunSprite;
    public Sprite snowSprite;
    public Sprite thunderSprite;
    public Sprite tornadoSprite;

    [Header("Audio")]
    public SoundQue rollSQ;
    public SoundQue settleSQ;

    bool isRolling;
    /// <summary>
    /// True until the plant has its seed; nothing may water the plant before that.
    /// </summary>
    public bool IsRolling { get { return isRolling; } }

    void Awake() {
        sm = this;
        reelIcon.gameObject.SetActive(false);
    }

    void Start() {
        BoardManager.bm.Puzzle.RemoveLevelMethods += OnRemoveLevel;
    }

    /// <summary>
    /// activePowerup is the level's powerup and may be null; then one of the unlocked powerups is
    /// rolled, so at least one must be unlocked.
    /// </summary>
    public void Play(Type activePowerup) {
        // A copy, since the chosen powerup may be added to it for the roll.
        List<Type> candidates = new List<Type>(ProgressionManager.pm.GetUnlockedPowerups());
        Type chosen = activePowerup != null ? activePowerup : candidates.GetRandomItem();
        if (!candidates.Contains(chosen)) {candidates.Add(chosen);}

        PowerupPlant.pp.SetActiveThisSession(chosen);

        StopAllCoroutines();
        StartCoroutine(Roll(candidates, chosen));
    }

    IEnumerator Roll(List<Type> candidates, Type chosen) {
        isRolling = true;
        reelIcon.gameObject.SetActive(true);
        SoundEffectManager.sem.PlaySound(rollSQ);

        int index = UnityEngine.Random.Range(0, candidates.Count);
        float endTime = Time.time + rollDuration;
        while (Time.time < endTime) {
            reelIcon.sprite = GetSprite(candidates[index % candidates.Count]);
            index++;
            yield return new WaitForSeconds(symbolDuration);
        }

        reelIcon.sprite = GetSprite(chosen);
        reelIcon.transform.DOKill(true);
        reelIcon.transform.DOPunchScale(Vector3.one * 0.3f, settleDuration, 8);
        SoundEffectManager.sem.PlaySound(settleSQ);
        yield return new WaitForSeconds(settleDuration);

        reelIcon.gameObject.SetActive(false);
        isRolling = false;
        PowerupPlant.pp.GrowFromSeed();
    }

    Sprite GetSprite(Type powerup) {
        if (powerup.IsSameOrSubclassOf<SunBubble>()) {return sunSprite;}
        if (powerup.IsSameOrSubclassOf<SnowBubble>()) {return snowSprite;}
        if (powerup.IsSameOrSubclassOf<ThunderBubble>()) {return thunderSprite;}
        return tornadoSprite;
    }

    void OnRemoveLevel() {
        StopAllCoroutines();
        reelIcon.transform.DOKill(true);
        reelIcon.gameObject.SetActive(false);
        isRolling = false;
    }
}
