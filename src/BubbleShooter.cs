/*
 * Fires a loaded bubble along a precomputed aim path and hands the landed bubble to the next stage
 * of play. GetAimData builds the path with the shooter's and the bubble's colliders switched off.
 * Shoot is a coroutine that plays camera shake and a dust trail, then moves the bubble along the
 * snapped waypoints with a DOTween path and waits for it to finish. While the bubble moves, the
 * update callback keeps the dust trail on it and re-parents it once it leaves the dead zone. When
 * the move ends, OnShotComplete passes the bubble to either the target it was aimed at or
 * CycleManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Rendering;

public class BubbleShooter : MonoBehaviour {
    public static BubbleShooter bs;

    public SoundQue bubbleHitSQ;

    public ParticleSystem dustTrailParticle;

    /// <summary>
    /// The running shot tween; OnShootMove reads its target each frame, and the level-removal
    /// handler kills it.
    /// </summary>
    Tween shootMove;

    void Puzzle_RemoveLevelMethods() {
        shootMove.Kill();
    }

    void Awake() {
        bs = this;
    }

    void OnEnable() {
        BoardManager.bm.Puzzle.RemoveLevelMethods += Puzzle_RemoveLevelMethods;
    }

    void OnDisable() {
        BoardManager.bm.Puzzle.RemoveLevelMethods -= Puzzle_RemoveLevelMethods;
    }

    public static AimData GetAimData(GridObject shooter, BubbleGridObj bubbleToShoot, Vector2 angle) {
        // The colliders are off only while AimData is built and are switched back on before
        // returning, so physics queries made during construction do not hit the shooter or the
        // bubble.
        shooter.GetComponent<Collider2D>().enabled = false;
        bubbleToShoot.GetComponent<Collider2D>().enabled = false;
        AimData aimData = new AimData(bubbleToShoot.transform.position, angle);
        shooter.GetComponent<Collider2D>().enabled = true;
        bubbleToShoot.GetComponent<Collider2D>().enabled = true;
        return aimData;
    }

    public IEnumerator Shoot(BubbleGridObj bubbleToShoot, AimData aimData) {
        // Visuals
        EZCameraShake.CameraShaker.Instance.ShakeOnce(0.5f, 1, 0, 1);
        dustTrailParticle.transform.position = bubbleToShoot.transform.position;
        dustTrailParticle.Play();

        bubbleToShoot.spriteTrans.DOScale(Vector3.one, 0.1f);

        // SetSpeedBased makes 40 a speed in units per second rather than a duration, so a longer
        // aim path takes longer.
        shootMove = bubbleToShoot.transform.DOPath(aimData.GetWayPointsSnapped(), 40, PathType.Linear, PathMode.TopDown2D, 10, Color.white)
            .SetSpeedBased().SetEase(Ease.Linear).OnUpdate(OnShootMove).OnWaypointChange(OnShootWaypointChange);
        yield return shootMove.WaitForCompletion();

        dustTrailParticle.Stop();

        OnShotComplete(bubbleToShoot, aimData);
    }

    void OnShootMove() {
        Transform shotBubble = (Transform)shootMove.target;

        dustTrailParticle.transform.position = shotBubble.position;

        // Once the bubble has left the deadzone it becomes a regular gridobject
        if (shotBubble.parent != PoolManager.pm.transform) {
            // The parent check lets this run only once, on the first frame the bubble is more than
            // 0.1 above the dead zone's top.
            if (shotBubble.position.y > Slingshot.ss.deadZoneTop.position.y + 0.1f) {
                shotBubble.parent = PoolManager.pm.transform;

                SortingGroup sG = shotBubble.GetComponentInChildren<SortingGroup>();
                if (sG != null) {
                    sG.sortingLayerName = "Default";
                }
            }
        }
    }

    /// <summary>
    /// Runs each time the path reaches a new waypoint, so one hit sound plays per waypoint.
    /// </summary>
    void OnShootWaypointChange(int waypoint = 0) {
        SoundEffectManager.sem.PlaySound(bubbleHitSQ);
    }
    

    void OnShotComplete(BubbleGridObj shotBubble, AimData aimData) {
        if (shotBubble == null || !shotBubble.gameObject.activeInHierarchy) {
            // The bubble was destroyed during the shot
            return;
        }
        // A trigger target takes the bubble through its own BubbleLandedInside coroutine;
        // otherwise the bubble joins the grid through a new damage cycle.
        if (aimData.IsAimingAtTrigger) {
            StartCoroutine(aimData.GridObjectAimingAt.BubbleLandedInside(shotBubble, aimData.LandingAngle));
        }
        else {
            CycleManager.cm.StartCycle(shotBubble, aimData.LandingAngle, aimData.ColliderAimingAt);
        }
    }
}
