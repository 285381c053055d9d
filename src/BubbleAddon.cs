using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using DG.Tweening;

/// <summary>
/// This is the base class for all bubble addons which add things like reinforcements or blocks to bubbles.
/// </summary>
public class BubbleAddon : PoolableObject {
    
    protected BubbleGridObj bubbleAttachedTo;

    /// <summary>
    /// Subclasses that override this must call the base method, or bubbleAttachedTo is left unset.
    /// </summary>
    public virtual void SetSettings(BubbleGridObj bubbleAttachedTo, JSONNode settings) {

        this.bubbleAttachedTo = bubbleAttachedTo;
    }

    public virtual void Hit() {

    }

    public virtual void BubbleDamaged(float delay) {

    }

    public virtual void BubbleDropped() {

    }

    /// <summary>
    /// By default this yields one frame and does nothing else.
    /// </summary>
    public virtual IEnumerator ActivateBetweenCycles() {
        yield return null;
    }

    public void AddBubbleToPopNextCycle(BubbleGridObj bubble) {
        
    }
}
