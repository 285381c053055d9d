using UnityEngine;

/// <summary>
/// This is the aim indicator for shooting or throwing ammo - just the circle around the indicator. It uses two
/// sub-animators which are attached to the same object - one for animating the scale up and down, the other for
/// animating the alpha up and down.
/// </summary>
[RequireComponent(typeof(LoopingAlphaAnimator), typeof(LoopingScaleAnimator))]
public class AimIndicatorCircle : PoolableObject {

	public LoopingAnimatorBase[] loopAnimators;

	public override void RequestedFromPool() {
		base.RequestedFromPool();
		// The sequences are rebuilt on every reuse, and ResetValues restores the defaults on
		// pooling.
		for(int i = 0; i < loopAnimators.Length; i++) {
			loopAnimators[i].InitializeSequence();
			loopAnimators[i].Play();
		}
	}

	public override void Pooled() {
		base.Pooled();
		for(int i = 0; i < loopAnimators.Length; i++) {
			loopAnimators[i].ResetValues();
		}
	}

	public void SetAnimPos() {
		for(int i = 0; i < loopAnimators.Length; i++) {
			loopAnimators[i].SetAnimPosition();
			loopAnimators[i].Play();
		}
	}
}
