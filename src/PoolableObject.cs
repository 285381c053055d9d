/*
 * Base for pooled components: RequestedFromPool subscribes to the puzzle's level removal so the
 * object returns itself to PoolManager, and Pooled stops coroutines, transform tweens and that
 * subscription.
 */
using UnityEngine;
using DG.Tweening;

public class PoolableObject : MonoBehaviour {
    public virtual void RequestedFromPool() {
        BoardManager.bm.Puzzle.RemoveLevelMethods += OnRemoveLevel;
    }

    private void OnRemoveLevel() {
        PoolManager.pm.PoolObject(this);
    }

    public virtual void Pooled() {
        StopAllCoroutines();
        this.transform.DOKill();
        BoardManager.bm.Puzzle.RemoveLevelMethods -= OnRemoveLevel;
    }
}
