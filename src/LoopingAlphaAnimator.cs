/*
 * Loops a sprite's alpha between minAlpha and maxAlpha with sine easing, back and forth forever;
 * the sequence id is the transform.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class LoopingAlphaAnimator : LoopingAnimatorBase
{
	
	public float minAlpha;
	public float maxAlpha;
	
	private SpriteRenderer spriteRend;
	
	private void Awake()
	{
		spriteRend = GetComponent<SpriteRenderer>();
	}
		
	public override void InitializeSequence()
	{
		loopSequence = DOTween.Sequence();
		loopSequence.Append(spriteRend.DOFade(minAlpha, duration).SetEase(Ease.InOutSine))
			.Append(spriteRend.DOFade(maxAlpha, duration).SetEase(Ease.InOutSine)).SetLoops(-1, LoopType.Yoyo).SetId(transform);
	}

	public override void ResetValues()
	{
		// Sets the colour to plain white at maxAlpha, replacing any tint on the renderer.
		Color newColor = Color.white;
		newColor.a = maxAlpha;
		spriteRend.color = newColor;
	}
}
