/*
 * Pulses uniform x/y scale between scale.min and scale.max with a chosen ease, back and forth
 * forever; the original scale is restored on disable.
 */
using UnityEngine;
using DG.Tweening;

public class SimpleScaleLoop : SimpleAnimLoop
{
    public Ease ease = Ease.InOutSine;
    public Range scale;
    public float duration = 2;

    private Vector3 min;
    private Vector3 max;
    private Vector3 startScale;

    protected override void InitializeSequence()
    {
        // Only x and y pulse; z is held at 1.
        min = new Vector3(scale.min, scale.min, 1);
        max = new Vector3(scale.max, scale.max, 1);
        // Captured before being overwritten with min, so ResetLoop can restore it.
        startScale = transform.localScale;

        transform.localScale = min;

        loopSequence = DOTween.Sequence();
        // One pass grows to max then shrinks to min, and yoyo plays passes alternately forward and
        // backward.
        loopSequence.Append(transform.DOScale(max, duration).SetEase(ease)).Append(transform.DOScale(min, duration).SetEase(ease))
            .SetLoops(-1, LoopType.Yoyo);
    }

    protected override void ResetLoop()
    {
        base.ResetLoop();
        transform.localScale = startScale;
    }
}
