/*
 * Animates a portal. While the component is enabled, Update spins the outline and the spiral in
 * opposite directions, and a looping DOTween sequence pulses the outline's scale. StartAnimations
 * must run before StopLoopingAnimations, because it creates the sequence that stopping kills.
 */
using DG.Tweening;
using UnityEngine;

public class PortalAnimation : MonoBehaviour
{
	private Quaternion outlineRot = Quaternion.identity;
	private Quaternion spiralRot = Quaternion.identity;
	public Transform outline;
	public Transform spiral;
	Sequence scaleSeq;

	public void StartAnimations()
	{
		enabled = true;
		StartLoopingScaleAnim();
		SetOutlineAndSpiralRandomRot();
	}

	public void StopLoopingAnimations()
	{
		scaleSeq.Kill();
		enabled = false;
	}

	void Update()
	{
		RotateOutlineAndSprital();
	}

	void RotateOutlineAndSprital()
	{
		Vector3 outlineRotation = new Vector3(0, 0, 10);
		// The outline turns +10 degrees per second about z and the spiral −80; the stored
		// quaternions carry each angle across frames.
		outlineRot.eulerAngles += outlineRotation * Time.deltaTime;
		outline.localRotation = outlineRot;

		Vector3 spiralRotation = new Vector3(0, 0, 80);
		spiralRot.eulerAngles -= spiralRotation * Time.deltaTime;
		spiral.localRotation = spiralRot;
	}

	void StartLoopingScaleAnim()
	{
		Vector3 smaller = new Vector3(0.9f, 0.9f, 1);
		Vector3 original = new Vector3(1, 1, 1);
		float duration = 2;

		scaleSeq = DOTween.Sequence();
		scaleSeq.Append(outline.DOScale(smaller, duration).SetEase(Ease.InOutSine));
		scaleSeq.Append(outline.DOScale(original, duration).SetEase(Ease.InOutSine));
		scaleSeq.SetLoops(-1, LoopType.Yoyo);

		// One pass lasts 4 seconds (2 shrinking, 2 growing), so this starts the loop at a random
		// point in that cycle.
		scaleSeq.fullPosition = Random.Range(0, scaleSeq.Duration(false));
		scaleSeq.Play();
	}

	void SetOutlineAndSpiralRandomRot()
	{
		outlineRot.eulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
		outline.localRotation = outlineRot;

		spiralRot.eulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
		spiral.localRotation = spiralRot;
	}
}
