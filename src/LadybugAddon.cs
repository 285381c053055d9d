/*
 * A ladybug addon that, once its bubble is damaged or dropped, flies to a grid object and queues
 * damage on it. Damage and drop start the fly animation and register the addon with CycleManager.
 * ActivateBetweenCycles then picks a target: the configured index, or a random non-tornado bubble
 * on screen. It starts the flight and queues damage with the flight's total time as delay. After
 * the hit, or when no target exists, the ladybug flies off and returns itself to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using DG.Tweening;
using Lordarex;

public class LadybugAddon : BubbleAddon {
    public ParticleSystem popParticle;
    public ParticleSystem trailParticle;
    /// <summary>
    /// -1 means no fixed target; SetSettings overrides it from the "target" setting and Pooled
    /// resets it.
    /// </summary>
    public int targetIndex = -1;

    LadybugAnimation anim;


    void Awake() {
        anim = GetComponentInChildren<LadybugAnimation>();
    }



    public override void Pooled() {
        targetIndex = -1;
        anim.ResetAndPause();
        trailParticle.Stop();
        base.Pooled();
    }

    public override void SetSettings(BubbleGridObj bubbleAttachedTo, JSONNode settings) {
        base.SetSettings(bubbleAttachedTo, settings);
        anim.StartLoopingAnimations();
        if (settings["target"] != null) {
            targetIndex = settings["target"].AsInt;
        }
    }

    public override void BubbleDamaged(float delay) {
        // The fly animation waits for the damage delay. Registering makes CycleManager call
        // ActivateBetweenCycles after the current pass.
        StartCoroutine(Utils.ExecuteAfterDelay(delay, anim.StartFlyAnim));
        CycleManager.cm.AddAddonToActivateBetweenCycles(this);
    }

    public override void BubbleDropped() {
        anim.StartFlyAnim();
        CycleManager.cm.AddAddonToActivateBetweenCycles(this);
    }


    public override IEnumerator ActivateBetweenCycles() {
        GridObject gridObjToDamage = GetTarget();

        // With nothing to hit, it flies off in a random direction and pools itself without queuing
        // damage.
        if (gridObjToDamage == null) {
            trailParticle.Play();
            yield return StartCoroutine(FlyAway(Utils.GetRandomUnitVector2(), false));
            PoolManager.pm.PoolObject(this);
            yield break;
        }
        
        // The flight time becomes the damage delay, so the hit lands as the ladybug arrives.
        // Queuing it makes Cycle run another pass.
        float duration = StartMoveAnim(gridObjToDamage.transform.localPosition);

        CycleManager.cm.AddGridObjectsToDamage(new InteractionData(gridObjToDamage, duration, bubbleAttachedTo));
    }

    GridObject GetTarget() {
        if (targetIndex == -1) {
            return GetRandomNonTornadoBubbleOnScreen();
        }
        else {
            // A fixed target falls back to a random bubble when its index is not in the grid or it
            // is already queued for damage.
            if (!PuzzleGrid.pg.TryGetGridObject(targetIndex, out GridObject targetGridObj)) {
                return GetRandomNonTornadoBubbleOnScreen();
            }

            if (CycleManager.cm.WillPop(targetGridObj)) {
                return GetRandomNonTornadoBubbleOnScreen();
            }

            return targetGridObj;
        }
    }

    BubbleGridObj GetRandomNonTornadoBubbleOnScreen() {
        List<BubbleGridObj> bubblesOnScreen = PuzzleGrid.pg.GetBubblesOnScreen();

        if (bubblesOnScreen == null || bubblesOnScreen.Count <= 0) {
            return null;
        }

        // Iterating over a copy keeps removals from skipping entries. The exact type test keeps
        // subclasses of TornadoBubble.
        List<BubbleGridObj> bubblesOnScreenCopy = new List<BubbleGridObj>(bubblesOnScreen);

        for (int i = 0; i < bubblesOnScreenCopy.Count; i++) {
            if (bubblesOnScreenCopy[i].GetType() == typeof(TornadoBubble)) {
                bubblesOnScreen.Remove(bubblesOnScreenCopy[i]);
            }
        }

        if (bubblesOnScreen.Count <= 0) {
            return null;
        }

        // The integer Random.Range excludes its upper bound, so any index from 0 to Count-1 can be
        // picked.
        return bubblesOnScreen[Random.Range(0, bubblesOnScreen.Count)];
    }

    float StartMoveAnim(Vector2 target) {
        float flyUpDur = Random.Range(0.3f, 0.5f);
        float rotateDur = 0.2f;
        float moveDur = Random.Range(0.3f, 0.4f);

        StartCoroutine(MoveToTargetAndFlyAway(flyUpDur, rotateDur, moveDur, target));

        // For example, 0.4 + 0.2 + 0.35 gives 0.95 s.
        return flyUpDur + rotateDur + moveDur;
    }

    IEnumerator MoveToTargetAndFlyAway(float flyUpDur, float rotateDur, float moveDur, Vector2 target) {
        Vector2 relativeTarget = target - transform.localPosition.ToVector2();

        // The lift grows with distance: 5 units gives 1.5 on negative z. In DOTween, InOutFlash
        // with 2 flashes ends at the start value, so z and scale rise and return over the whole
        // flight.
        float jumpHeight = relativeTarget.magnitude * 0.3f;
        transform.DOLocalMoveZ(-jumpHeight, moveDur + rotateDur + flyUpDur).SetEase(Ease.InOutFlash, 2, 0);
        anim.transform.DOScale(2, moveDur + rotateDur + flyUpDur).SetEase(Ease.InOutFlash, 2, 0);
        yield return new WaitForSeconds(flyUpDur);

        float zAngle = Utils.GetAngleBetweenTwoPoints(transform.localPosition, target);
        RotateTowardsAngle(zAngle);
        yield return new WaitForSeconds(rotateDur);

        trailParticle.Play();
        transform.DOLocalMoveX(target.x, moveDur).SetEase(Ease.InCubic);
        transform.DOLocalMoveY(target.y, moveDur).SetEase(Ease.InCubic);
        yield return new WaitForSeconds(moveDur);

        popParticle.Play();
        EZCameraShake.CameraShaker.Instance.ShakeOnce(1, 4, 0, 1);
        PuzzleGrid.pg.WiggleGridObjs();

        yield return new WaitForSeconds(0.02f); // Allow the gridobjects to start moving
        yield return StartCoroutine(FlyAway(relativeTarget.normalized, true));
        PoolManager.pm.PoolObject(this);
    }

    void RotateTowardsAngle(float zAngle) {
        if (zAngle < 0) {
            // Negative angles wrap into range, so -90 becomes 270.
            zAngle += 360;
        }
        zAngle = Mathf.Clamp(zAngle, 0, 360);
        anim.SetRotation(zAngle);
    }

    IEnumerator FlyAway(Vector3 flyAwayDirection, bool poppedABubble) {
        Ease ease = poppedABubble ? Ease.Linear : Ease.InCubic;

        RotateTowardsAngle(Utils.GetAngleBetweenTwoPoints(Vector2.zero, flyAwayDirection));
        // The target lies 20 units along the direction and 20 back on z, reached in 2 s. After a
        // hit the motion is linear; otherwise it speeds up.
        Vector3 flyAwayTarget = (flyAwayDirection * 20) + transform.localPosition + (Vector3.back * 20);
        yield return transform.DOLocalMove(flyAwayTarget, 2f).SetEase(ease).WaitForCompletion();
    }
}
