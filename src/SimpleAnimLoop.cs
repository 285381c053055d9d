/*
 * Base for looping tweens: subclasses build loopSequence in InitializeSequence during Awake,
 * OnEnable plays it from a random point, OnDisable pauses and resets, and OnDestroy kills it.
 */
using UnityEngine;
using DG.Tweening;

public abstract class SimpleAnimLoop : MonoBehaviour
{
    protected Sequence loopSequence;

    protected virtual void Awake()
    {
        InitializeSequence();
    }

    /// <summary>
    /// Subclasses must assign loopSequence here; the base leaves it null, which the lifecycle
    /// methods dereference.
    /// </summary>
    protected virtual void InitializeSequence()
    {

    }

    protected virtual void OnEnable()
    {
        // A random start point keeps several copies from animating in step.
        loopSequence.fullPosition = Random.Range(0f, loopSequence.Duration(false));
        loopSequence.Play();
    }

    void OnDisable()
    {
        loopSequence.Pause();
        ResetLoop();
    }

    void OnDestroy()
    {
        loopSequence.Kill();
    }

    protected virtual void ResetLoop()
    {
        transform.DOKill();
    }
}
