/*
 * Drives one pooled dot of the aim line. While enabled, `Update` rescales the sprite every frame
 * with a sine wave over time and world height. That scale is multiplied by a 0.1 second fade-in
 * measured from the moment the dot leaves the pool. `Shrink` detaches the dot and tweens it toward
 * a random offset at zero scale, then returns it to the pool. `Pooled` disables the dot and clears
 * the sprite offset.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// This is the sprites on the aim indicator that slowly grow and shrink! They're pooled.
/// </summary>
public class AimDot : PoolableObject {

	public Transform spriteTrans;

	float spawnTime;
	const float fadeInTime = 0.1f;
	public float sineAmplitude = 0.5f;
	public float timeFrequency = -5f;
	public float positionFrequency = 1.5f;
	public float minScale = 1.2f;

	public override void Pooled() {
		base.Pooled();
		enabled = false;
		spriteTrans.transform.localPosition = Vector3.zero;
	}

	public override void RequestedFromPool() {
		base.RequestedFromPool();
		enabled = true;
		spawnTime = Time.time;
		SetScale();
	}

	public void SetColor(Color color) {
		spriteTrans.GetComponent<SpriteRenderer>().color = color;
	}

	void Update() {
		SetScale();
	}

	void SetScale() {
		// Because the phase includes world y, dots at different heights pulse out of step. With
		// the negative time frequency, the wave travels toward higher y.
		float sineY = Mathf.Sin(timeFrequency * Time.time + positionFrequency * transform.position.y);
		// With the defaults, the scale swings between 0.7 and 1.7 before the fade factor is
		// applied.
		spriteTrans.localScale = Vector3.one * (minScale + (sineY * sineAmplitude)) * GetFadeInPercentage();
	}

	float GetFadeInPercentage() {
		float dif = Time.time - spawnTime;
		// For example, 0.05 s after spawn gives 0.05 / 0.1 = 0.5.
		return Mathf.Clamp01(dif / fadeInTime);
	}

	public void Shrink() {
		StartCoroutine(ShrinkAndPool());
	}

	IEnumerator ShrinkAndPool() {
		transform.parent = null;
		// Disabling stops `Update`, so `SetScale` no longer overwrites the scale tween.
		enabled = false;
		Vector2 direction = Lordarex.Utils.GetRandomUnitVector2();
		spriteTrans.DOLocalMove(direction * 0.5f, 0.5f);

		yield return spriteTrans.DOScale(0, 0.5f).WaitForCompletion();
		PoolManager.pm.PoolObject(this);
	}
}
