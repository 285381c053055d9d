/*
 * Key effect that spins, grows and flies to a target, then shrinks and returns to the pool; its
 * particle system plays from when it leaves the pool until it is pooled again.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class FlyingUnlockKey : PoolableObject
{
    public ParticleSystem ps;
    public SoundQue swooshSQ;


    public override void RequestedFromPool()
    {
        ps.Play();
        base.RequestedFromPool();
    }


    public override void Pooled()
    {
        ps.Stop();
        base.Pooled();
    }


    public void StartAnimation(float duration, Vector3 target)
    {
        StartCoroutine(Animation(duration, target));
    }


    public IEnumerator Animation(float duration, Vector3 target)
    {
        SoundEffectManager.sem.PlaySound(swooshSQ);

        transform.localScale = Vector3.zero;

        transform.DOLocalRotate(new Vector3(0, 0, Random.Range(180f, 720f)), duration, RotateMode.LocalAxisAdd);
        transform.DOScale(Vector3.one * 0.75f, 0.2f).SetEase(Ease.InOutSine);
        transform.DOMove(target, duration).SetEase(Ease.InOutCubic);

        // Shrinking starts at 90% of the flight. With duration 1 it runs from 0.9 s to 1.1 s,
        // overlapping the end of the move.
        yield return new WaitForSeconds(duration * 0.9f);

        yield return transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InOutSine).WaitForCompletion();
        transform.DOKill();
        transform.localScale = Vector3.one * 2;
        PoolManager.pm.PoolObject(this);
    }
}
