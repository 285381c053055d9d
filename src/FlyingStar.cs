using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The star that pops up in the middle of GameUI and flies into its slot on the star meter. GameUI
/// requests it from the pool, parents it to itself and runs ShowGetStar; the star goes back to the
/// pool when it lands.
/// </summary>
public class FlyingStar : PoolableObject
{
    const float popDuration = 0.4f;
    const float holdDuration = 0.3f;
    const float flyDuration = 0.5f;

    public IEnumerator ShowGetStar(Vector3 endPos, SoundEffect sfx)
    {
        transform.DOKill();
        // GameUI's pivot, the middle of the screen.
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.zero;

        SoundEffectManager.sem.PlaySound(sfx);
        yield return transform.DOScale(Vector3.one * 1.5f, popDuration).SetEase(Ease.OutBack).WaitForCompletion();

        yield return new WaitForSeconds(holdDuration);

        transform.DOScale(Vector3.one, flyDuration).SetEase(Ease.InCubic);
        yield return transform.DOMove(endPos, flyDuration).SetEase(Ease.InBack).WaitForCompletion();

        PoolManager.pm.PoolObject(this);
    }
}
