/*
 * Repeatedly shakes the transform's scale, then pauses for interval, looping forever; the original
 * scale is restored on disable.
 */
using UnityEngine;
using DG.Tweening;

public class SimpleShakeScaleLoop : SimpleAnimLoop
{
    public float duration = 0.6f;
    public float strength = 0.4f;
    public float interval = 1.2f;

    private Vector3 startScale;

    protected override void InitializeSequence()
    {
        startScale = transform.localScale;

        loopSequence = DOTween.Sequence();
        // Vibrato 10, randomness 90 and fade-out on; with defaults one cycle lasts 0.6 + 1.2 = 1.8
        // seconds.
        loopSequence.Append(transform.DOShakeScale(duration, strength, 10, 90, true)).AppendInterval(interval).SetLoops(-1);
    }

    protected override void ResetLoop()
    {
        base.ResetLoop();
        transform.localScale = startScale;
    }
}
