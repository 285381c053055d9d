using DG.Tweening;
using UnityEngine;

/// <summary>
/// The ladybug's looks, on a child of LadybugAddon: the body breathes while it sits on its bubble,
/// the wings flap once it takes off, and it turns toward where it flies. Everything rests at scale
/// one and no rotation.
/// </summary>
public class LadybugAnimation : MonoBehaviour {
    const float turnDuration = 0.2f; // LadybugAddon waits this long after SetRotation

    public Transform body;
    public Transform[] wings;

    Sequence loopSequence;
    Sequence flySequence;
    Tween rotationTween;
    float zRotation;

    /// <summary>
    /// Stops every animation and puts the ladybug back at rest, for the pool.
    /// </summary>
    public void ResetAndPause() {
        KillTweens();

        transform.localScale = Vector3.one;
        SetZRotation(0);
        body.localScale = Vector3.one;
        for (int i = 0; i < wings.Length; i++) {
            wings[i].localScale = Vector3.one;
        }
    }

    public void StartLoopingAnimations() {
        ResetAndPause();

        loopSequence = DOTween.Sequence();
        loopSequence.Append(body.DOScale(new Vector3(1.05f, 0.95f, 1), 0.6f).SetEase(Ease.InOutSine))
            .Append(body.DOScale(Vector3.one, 0.6f).SetEase(Ease.InOutSine)).SetLoops(-1, LoopType.Yoyo);
        loopSequence.fullPosition = Random.Range(0, loopSequence.Duration(false));
    }

    public void StartFlyAnim() {
        if (loopSequence != null) {
            loopSequence.Kill();
            loopSequence = null;
        }
        body.localScale = Vector3.one;

        // An empty sequence with endless loops would never advance, so no wings means no flapping.
        if (flySequence != null || wings.Length == 0) {return;}

        flySequence = DOTween.Sequence();
        for (int i = 0; i < wings.Length; i++) {
            flySequence.Join(wings[i].DOScale(new Vector3(1, 0.4f, 1), 0.05f).SetEase(Ease.Linear));
        }
        flySequence.SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Turns to zDeg the short way round.
    /// </summary>
    public void SetRotation(float zDeg) {
        if (rotationTween != null) {rotationTween.Kill();}

        float target = zRotation + Mathf.DeltaAngle(zRotation, zDeg);
        rotationTween = DOTween.To(() => zRotation, SetZRotation, target, turnDuration).SetEase(Ease.OutCubic);
    }

    void SetZRotation(float z) {
        zRotation = z;
        transform.localRotation = Quaternion.Euler(0, 0, z);
    }

    void KillTweens() {
        if (loopSequence != null) {loopSequence.Kill();}
        if (flySequence != null) {flySequence.Kill();}
        if (rotationTween != null) {rotationTween.Kill();}
        loopSequence = null;
        flySequence = null;
        rotationTween = null;
        transform.DOKill();
    }
}
