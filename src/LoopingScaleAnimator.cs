/*
 * Loops this transform's scale between minScale and maxScale with sine easing, back and forth
 * forever; ResetValues puts it back at maxScale.
 */
using DG.Tweening;
using UnityEngine;

public class LoopingScaleAnimator : LoopingAnimatorBase
{
	public Vector3 minScale;
	public Vector3 maxScale;

	public override void InitializeSequence()
	{
		loopSequence = DOTween.Sequence();
		loopSequence.Append(transform.DOScale(minScale, duration).SetEase(Ease.InOutSine))
			.Append(transform.DOScale(maxScale, duration).SetEase(Ease.InOutSine)).SetLoops(-1, LoopType.Yoyo).SetId(transform);
	}

	public override void ResetValues()
	{
		transform.localScale = maxScale;
	}
}
