/*
 * Animates a shadow under an ammo slot between zero scale and the scale it had in Awake.
 * SetHasBubble compares the new bubble state with the previous one to grow the shadow, shrink it,
 * or punch it when a bubble stays.
 */
using UnityEngine;
using DG.Tweening;

public class AmmoSlot : MonoBehaviour {

	public Transform shadowTrans;

	Vector3 shadowDefaultScale;
	private bool hasBubble;
	public float bubbleSizeMultiplier = 1.0F;

	// PUBLIC METHODS

	private void Awake() {
		if (shadowTrans == null) return;

		shadowDefaultScale = shadowTrans.localScale;
		shadowTrans.localScale = Vector3.zero;
	}

	public void SetHasBubble(bool hasBubble) {
		if (shadowTrans == null) return;

		// Passing true completes any running tween, so the new animation starts from a finished
		// scale and not from a half-scaled shadow.
		shadowTrans.DOKill (true);
		
		if (hasBubble && this.hasBubble) {
			shadowTrans.localScale = shadowDefaultScale;
			shadowTrans.DOPunchScale(-shadowDefaultScale, 0.2f, 2, 1f);
		} else if (hasBubble && !this.hasBubble) {
			shadowTrans.localScale = Vector3.zero;
			shadowTrans.DOScale(shadowDefaultScale, 0.2f);
		} else if (!hasBubble && this.hasBubble) {
			shadowTrans.localScale = shadowDefaultScale;
			shadowTrans.DOScale(Vector3.zero, 0.2f);
		}
		
		this.hasBubble = hasBubble;
	}
}
