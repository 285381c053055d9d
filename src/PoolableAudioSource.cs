using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// An AudioSource from the pool. It goes back to the pool by itself once its sound has finished,
/// or when faded out with FadeOutAndPool.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class PoolableAudioSource : PoolableObject {
    public AudioSource pSource;

    /// <summary>
    /// True from being requested until pooled again. A source that already went back to the pool
    /// is not pooled a second time.
    /// </summary>
    private bool inUse;

    private void Awake() {
        if (pSource == null) {
            pSource = GetComponent<AudioSource>();
        }
    }

    public override void RequestedFromPool() {
        base.RequestedFromPool();
        inUse = true;
    }

    public override void Pooled() {
        base.Pooled();
        inUse = false;
        pSource.DOKill();
        pSource.Stop();
    }

    /// <summary>
    /// Plays the effect from the source's current time, which a caller may set first to start
    /// further into the clip.
    /// </summary>
    public void Play(SoundEffect soundEffect) {
        soundEffect.PlayOn(pSource, false);

        StopAllCoroutines();
        StartCoroutine(PoolWhenFinished());
    }

    public void FadeOutAndPool(float seconds) {
        if (!inUse) return;

        StopAllCoroutines();
        StartCoroutine(FadeOutAndPoolRoutine(seconds));
    }

    private IEnumerator PoolWhenFinished() {
        do {
            yield return null;
        } while (pSource.isPlaying);

        PoolManager.pm.PoolObject(this);
    }

    private IEnumerator FadeOutAndPoolRoutine(float seconds) {
        yield return pSource.DOFade(0, seconds).WaitForCompletion();
        PoolManager.pm.PoolObject(this);
    }
}
