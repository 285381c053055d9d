/*
 * Acts as a horizontal line that drops grid objects reaching it from above, with sound and visual
 * feedback. PrepareForceFieldCheck takes a snapshot of the sorted grid indexes. CheckIfUnder then
 * works through that snapshot, drops what lies within 0.8 above the field, and removes handled
 * entries. Settings decide whether every object drops or bubbles and a few key types are spared.
 * The same setting turns a randomized alpha pulse on or off, and Update restarts that pulse when
 * nextTick is reached. Hits play a punch and a flash that pauses the pulse meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ForceField : MonoBehaviour {
    public static ForceField ff;

    public SoundQue forceFieldHitSQ;

    [HideInInspector]
    public Settings settings;

    SpriteRenderer spriteRend;

    /// <summary>
    /// Must be filled by PrepareForceFieldCheck before CheckIfUnder runs. CheckIfUnder removes
    /// entries as it handles them.
    /// </summary>
    List<int> gridObjIndexes;

    bool flashAnim;
    /// <summary>
    /// When Update starts the next alpha pulse; infinity keeps the pulse stopped.
    /// </summary>
    float nextTick = float.PositiveInfinity;

    void Awake() {
        ff = this;
    }

    void Start() {
        spriteRend = GetComponentInChildren<SpriteRenderer>();
    }

    public void PrepareForceFieldCheck() {
        gridObjIndexes = PuzzleGrid.pg.GetSortedListOfObjects();
    }

    public void CheckIfUnder() {
        // The scan is skipped when the grid is empty or its last object is still more than 0.8
        // above the field.
        if ((PuzzleGrid.pg.Count == 0) || (PuzzleGrid.pg.GetLastGridObject().transform.position.y > (gameObject.transform.position.y + 0.8f))) {
            return;
        }

        // Walks from the end of the list and stops at the first object above the 0.8 line. Indexes
        // no longer in the grid are pruned, and each handled object is removed so it is not
        // dropped twice.
        for (int i = gridObjIndexes.Count - 1; i >= 0; i--) {
            int j = gridObjIndexes[i];
            if (!PuzzleGrid.pg.Contains(j)) {
                gridObjIndexes.Remove(j);
                continue;
            }

            GridObject gridObject = PuzzleGrid.pg[j];

            if (gridObject.transform.position.y > gameObject.transform.position.y + 0.8f) {
                break;
            }

            TryDropByForceField(gridObject);
            gridObjIndexes.Remove(j);
        }
    }

    void TryDropByForceField(GridObject gridObj) {
        switch (settings) {
            case Settings.DropAllGridObjects:
                gridObj.DropByForceField();
                HitFX();
                break;
            case Settings.DropAllNonBubbles:
                // Bubbles, magpies, locks and keys stay, including their subclasses.
                if (!gridObj.IsSameOrSubclassOf<BubbleGridObj>() && !gridObj.IsSameOrSubclassOf<MagpieGridObj>() && !gridObj.IsSameOrSubclassOf<LockGridObj>() && !gridObj.IsSameOrSubclassOf<KeyGridObj>()) {
                    gridObj.DropByForceField();
                    HitFX();
                }
                break;
        }
    }

    public void SetForceFieldSettings(Settings settings) {
        this.settings = settings;
        if (settings == Settings.DropAllGridObjects) {
            spriteRend.color = spriteRend.color.SetAlpha(1);
            AlphaLoopingAnim();
        }
        else {
            // Disables the alpha loop
            nextTick = float.PositiveInfinity;
            spriteRend.DOKill();
            spriteRend.color = spriteRend.color.SetAlpha(0);
        }
    }

    void HitFX() {
        // Sound and punch start only when the transform is not already tweening, so rapid hits do
        // not stack punches.
        if (!DOTween.IsTweening(spriteRend.transform)) {
            SoundEffectManager.sem.PlaySound(forceFieldHitSQ);
            spriteRend.transform.DOPunchScale(transform.localScale * 0.25f, 1, 10, 1).SetEase(Ease.OutCirc);
        }

        // flashAnim keeps to one flash at a time.
        if (!flashAnim) {
            flashAnim = true;
            StartCoroutine(FlashAnim());
        }
    }

    IEnumerator FlashAnim() {
        bool wasPlaying = DOTween.IsTweening(spriteRend);
        if (wasPlaying) {
            spriteRend.DOPause(); // This is so it toggles the alpha manually without the alpha loop messing it up
        }

        // Delays the next loop start by the flash's 0.6 s (0.5 + 0.1 below).
        nextTick += 0.6f;

        // The flash fades back to this alpha.
        float pauseAlpha = spriteRend.color.a;

        spriteRend.DOFade(1, 0.15f);
        yield return new WaitForSeconds(0.5f);

        spriteRend.DOFade(pauseAlpha, 0.5f);

        yield return new WaitForSeconds(0.1f);

        if (wasPlaying) {
            spriteRend.DOPlay(); // This is so it toggles the alpha manually without the alpha loop messing it up
        }

        flashAnim = false;
    }

    void Update() {
        if (Time.time >= nextTick) {
            AlphaLoopingAnim();
        }
    }

    void AlphaLoopingAnim() {
        float firstDur = Random.Range(2f, 6f);
        float secondDur = Random.Range(2f, 6f);
        
        // Durations of 3 and 4 set nextTick 7 s ahead, when Update builds a fresh sequence.
        nextTick = Time.time + firstDur + secondDur;

        Sequence s = DOTween.Sequence();
        // The id lets FlashAnim pause and resume this sequence through spriteRend.
        s.SetId(spriteRend)
        .Append(spriteRend.DOFade(0.3f, firstDur).SetEase(Ease.InOutSine))
        .Append(spriteRend.DOFade(0.7f, secondDur).SetEase(Ease.InOutSine));
        s.Play();
    }

    public enum Settings {
         DropAllGridObjects, DropAllNonBubbles
    }
}
