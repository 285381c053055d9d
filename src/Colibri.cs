/*
 * Animates a pooled character from its own motion. Callers report start, each movement frame and
 * stop, and the position change since the last frame drives its flip, tilt and animation blend.
 * Start and stop also set the eye frame and choose which wing sound PlayWingSQ plays.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class Colibri: PoolableObject {

    public Anima2D.SpriteMeshAnimation eyeAnimation;

    public SoundQue happySQ;
    public SoundQue wingActiveSQ;
    public SoundQue wingIdleSQ;

    private SoundQue currentWingSound;

    private Vector2 positionLastFrame;

    private Animator anim;

    void Awake() {
        anim = GetComponent<Animator>();
    }

    public void SetHappy() {
        anim.Play("Colibri_startMoving");
        eyeAnimation.frame = 1;
        float ranNum = UnityEngine.Random.value;
        // Random.value lies in [0,1], so the happy sound plays on roughly 40% of calls.
        if (ranNum >= 0.6f) {
            SoundEffectManager.sem.PlaySound(happySQ);
        }
    }

    public void OnStartedMoving() {
        SetHappy();

        // Seeds the previous position so the first OnMove measures from where movement began.
        positionLastFrame = transform.position;

        currentWingSound = wingActiveSQ;
    }

    public void OnMove() {
        //Update the Objective Text And Object UIs when Colibri Moves
        if(BoardManager.bm.Puzzle.isPlaying) {
            GameMode.gm.UpdateObjectiveText();
            StarMeter.sm.UpdateMeter();
        }

        bool isMovingRight = positionLastFrame.x <= transform.position.x;

        transform.SetLocalScaleX(isMovingRight ? 0.8f : -0.8f);

        var distance = Vector2.Distance(positionLastFrame, transform.position);

        var speed = distance / Time.deltaTime;

        anim.SetFloat("MoveBlend", speed * 0.1f);

        // Vertical speed times 5 gives the tilt in degrees; rising 2 units/s gives 10 degrees,
        // mirrored when facing left.
        float angle = ((transform.position.y - positionLastFrame.y) / Time.deltaTime) * 5;
        if (!isMovingRight) {
            angle *= -1;
        }

        var rotationGoal = Quaternion.AngleAxis(angle, Vector3.forward);

        // The lerp factor reaches 1 once a frame takes 0.1 s or more, snapping straight to the
        // goal.
        transform.rotation = Quaternion.Lerp(transform.rotation, rotationGoal, Mathf.Clamp01(Time.deltaTime * 10));

        positionLastFrame = transform.position;
    }

    public void OnStoppedMoving() {
        eyeAnimation.frame = 0;

        currentWingSound = wingIdleSQ;

        anim.SetFloat("MoveBlend", 0);

        transform.rotation = Quaternion.identity;
    }

    public void OnLostLevel() {
        eyeAnimation.frame = 2;
    }

    public void PlayWingSQ() {
        // Falls back to the idle sound when no movement has started yet.
        if (currentWingSound == null) {
            currentWingSound = wingIdleSQ;
        }

        SoundEffectManager.sem.PlaySound(currentWingSound);
    }
}
