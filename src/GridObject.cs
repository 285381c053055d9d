/*
 * Pooled base for every object placed in the puzzle grid. It tracks the slot index, resets
 * sorting, physics and scale when reused, and drives damage, drops and the pop animation. Damage
 * runs DamagedCalc at once, which subclasses can refuse. After the visual delay it raises the
 * sorting order and lets OnDamaged remove the object and pop it. Drops remove the object from the
 * grid, give it a dynamic rigidbody with an impulse and pop it after a random delay. PopAnimation
 * is the common end: it may hold the turn open, runs OnPop and a shrink, notifies listeners and
 * returns the object to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;

public abstract class GridObject : PoolableObject
{
    public delegate void OnGridObjectPoppedOrDropped(GridObject poppedOrDroppedGridObject);
    /// <summary>
    /// Raised once per pop from PopAnimation, after the shrink tween and before the object is
    /// pooled.
    /// </summary>
    public static event OnGridObjectPoppedOrDropped OnGridObjectPoppedOrDroppedMethods;

    public Color mainColor;
    public bool isAnchor;
    public bool hasCameraFocus;

    [HideInInspector]
    public bool canCurrentlyBeDamaged;
    [HideInInspector]
    public int addedToChunkOnFrame;

    /// <summary>
    /// -1 until OnAddedToGrid assigns a slot.
    /// </summary>
    public int gridIndex = -1;
    public bool canBeDamagedDefault = true;

    protected SortingGroup sortingGroupComp;
    int defaultSortingOrder;
    int defaultSortingLayerID;

    Transform _spriteTrans;
    public Transform spriteTrans
    {
        get
        {
            if (_spriteTrans == null)
            {
                // Looked up lazily by child name and cached; it stays null, and is looked up again
                // on each access, if there is no child named Sprite.
                _spriteTrans = transform.Find("Sprite");
            }

            return _spriteTrans;
        }
    }


    protected virtual void Awake()
    {
        canCurrentlyBeDamaged = canBeDamagedDefault;
        sortingGroupComp = GetComponent<SortingGroup>();
        // Falls back to a SortingGroup on a child; the defaults read next are what
        // RequestedFromPool restores.
        if (sortingGroupComp == null)
        {
            sortingGroupComp = GetComponentInChildren<SortingGroup>();
        }
        defaultSortingOrder = sortingGroupComp.sortingOrder;
        defaultSortingLayerID = sortingGroupComp.sortingLayerID;
    }


    public override void RequestedFromPool()
    {
        base.RequestedFromPool();

        sortingGroupComp.sortingOrder = defaultSortingOrder;
        sortingGroupComp.sortingLayerID = defaultSortingLayerID;
    }


    protected virtual List<InteractionData> GetBubblesToDamage(List<int> aoe, float baseDelay, float distanceDelay)
    {
        List<InteractionData> bubblesToDamage = new List<InteractionData>();

        for (int i = 0; i < aoe.Count; i++)
        {
            if (!PuzzleGrid.pg.Contains(aoe[i]))
            {
                continue;
            }

            int distance = GridSlotManager.GetDistance(gridIndex, aoe[i]);
            // Indexes with no object are skipped. Example: baseDelay 0.1, distanceDelay 0.05 and
            // distance 3 give a 0.25 s delay.
            bubblesToDamage.Add(new InteractionData(PuzzleGrid.pg[aoe[i]], baseDelay + (distance * distanceDelay), this));
        }

        return bubblesToDamage;
    }


    public virtual void Hit(BubbleGridObj hitBy, Vector2 angle)
    {
        
    }


    public virtual IEnumerator BubbleLandedInside(BubbleGridObj bubbleThatLanded, Vector2 angle)
    {
        yield return null;
    }


    public IEnumerator Damage(float visualWaitDelay, GridObject damagedBy)
    {
        // DamagedCalc runs immediately, so the collider and damage flag are switched off before
        // the visual delay. A refused hit ends here with no wait.
        bool damageSucceeded = DamagedCalc(damagedBy, visualWaitDelay);

        if (!damageSucceeded)
        {
            yield break;
        }

        yield return new WaitForSeconds(visualWaitDelay);

        // Sorting order 100 draws the popping object above lower orders in its layer.
        MoveToTop();

        OnDamaged(damagedBy);
    }


    /// <summary>
    /// returns true when damage was successful
    /// returns false when block was protected
    /// </summary>
    protected virtual bool DamagedCalc(GridObject damagedBy, float visualWaitDelay)
    {
        GetComponent<CircleCollider2D>().enabled = false;
        canCurrentlyBeDamaged = false;

        return true;
    }


    protected virtual void MoveToTop()
    {
        sortingGroupComp.sortingOrder = 100;
    }


    protected virtual void OnDamaged(GridObject damagedBy)
    {
        PuzzleGrid.pg.RemoveFromGrid(this);
        StartPopAnimation(0, PopReason.Damaged);
    }
    

    public virtual void OnAfterDamage()
    {

    }


    public virtual void Interact()
    {

    }


    public virtual void OnAddedToGrid(int newGridIndex)
    {
        gridIndex = newGridIndex;
    }


    public virtual void Drop()
    {
        PuzzleGrid.pg.RemoveFromGrid(this);

        // Random direction with magnitude 2. The force-field drop below uses y in [0.5, 1] and
        // magnitude 6, so it throws objects upward and harder.
        Vector2 randomForce = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
        randomForce.Normalize();
        randomForce *= 2;

        AddRigidbodyAndForce(randomForce);

        MoveToTop();

        StartPopAnimation(Random.Range(0.3f, 0.8f), PopReason.Dropped);
    }


    public virtual void DropByForceField()
    {
        PuzzleGrid.pg.RemoveFromGrid(this);

        Vector2 randomForce = new Vector2(Random.Range(-1f, 1f), Random.Range(0.5f, 1));
        randomForce.Normalize();
        randomForce *= 6;
        
        AddRigidbodyAndForce(randomForce);

        MoveToTop();

        StartPopAnimation(Random.Range(0.5f, 1f), PopReason.Dropped);
    }


    protected void AddRigidbodyAndForce(Vector2 randomForce)
    {
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        rb.bodyType = RigidbodyType2D.Dynamic;
        rb.AddForce(randomForce, ForceMode2D.Impulse);

        // With the collider off, the falling object stops colliding; Pooled turns the collider
        // back on.
        GetComponent<CircleCollider2D>().enabled = false;
    }


    public virtual void Hover(bool start)
    {

    }


    public override void Pooled()
    {
        base.Pooled();

        // Pooling also removes the object from the grid and makes the rigidbody static again,
        // undoing AddRigidbodyAndForce.
        PuzzleGrid.pg.RemoveFromGrid(this);

        GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
        canCurrentlyBeDamaged = canBeDamagedDefault;

        if (spriteTrans != null)
        {
            spriteTrans.localScale = Vector3.one;
        }
        else
        {
            Debug.LogWarning("spriteTrans of " + name + "is null and couldn't be reset.");
        }

        transform.localScale = Vector3.one;
        GetComponent<CircleCollider2D>().enabled = true;
    }


    public virtual void SetSettings(SimpleJSON.JSONNode settings)
    {

    }


    public void StartPopAnimation(float delay = 0, PopReason reason = PopReason.None)
    {
        StartCoroutine(PopAnimation(delay, reason));
    }

    public enum PopReason { None, Damaged, Dropped, EndOfLevel}
    IEnumerator PopAnimation(float timeBeforePopping, PopReason reason)
    {
        // Needs to be registered since in another frame theoretically it could actually get popped
        string uniquePopId = string.Empty;
        // Only ColorBubble types with a reason other than None register. The id lets CycleManager
        // hold the turn until the shrink below finishes.
        if (reason != PopReason.None && ExtensionMethods.IsSameOrSubclassOf<ColorBubble>(GetType()))
        {
            uniquePopId = CreateUniquePopId();
            CycleManager.cm.AddWaitForMeToEndTurn(uniquePopId);
        }

        if (timeBeforePopping > 0)
        {
            yield return new WaitForSeconds(timeBeforePopping);
        }

        OnPop(reason);

        // 0.2 s shrink with InBack easing, waited on before listeners and the pool see the object.
        yield return transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack).WaitForCompletion();

        if (!string.IsNullOrEmpty(uniquePopId))
        {
            CycleManager.cm.RemoveWaitForMeToEndTurn(uniquePopId);
        }

        if (OnGridObjectPoppedOrDroppedMethods != null)
        {
            OnGridObjectPoppedOrDroppedMethods(this);
        }

        if (reason != PopReason.None && ExtensionMethods.IsSameOrSubclassOf<ColorBubble>(GetType()))
        {
            // Reports position and colour after the bubble has shrunk.
            PowerupPlant.pp.BubblePoppedOrDropped(transform.position, mainColor);
        }

        PoolManager.pm.PoolObject(this);
    }


    protected virtual void OnPop(PopReason reason)
    {

    }


    public void KillSpriteTweens()
    {
        // DOKill(true) completes the running sprite tweens before the position and scale reset, so
        // a new punch or wiggle starts from rest.
        spriteTrans.DOKill(true);
        spriteTrans.localPosition = Vector2.zero;
        spriteTrans.localScale = Vector2.one;
    }


    public void WiggleSprite(bool force)
    {
        WiggleSprite(force, 1);
    }


    public void WiggleSprite(bool force, float endSize)
    {
        // Without force, a sprite that is already tweening is left alone.
        if (!force && DOTween.IsTweening(spriteTrans))
        {
            return;
        }

        KillSpriteTweens();

        // endSize is the scale the shake starts from. Each shake gets its own random multiplier in
        // [0.5, 1.5] for duration and strength.
        spriteTrans.localScale = Vector2.one * endSize;
        float mult1 = Random.Range(0.5f, 1.5f);
        spriteTrans.DOShakeScale(0.5f * mult1, 0.1f * mult1, 8, 90, true);
        float mult2 = Random.Range(0.5f, 1.5f);
        spriteTrans.DOShakePosition(0.5f * mult2, 0.02f * mult2, 8, 90, false, true);
    }


    public void PunchSprite(GridSlot otherGridObjectSlot, Strength strength)
    {
        // The direction points away from the other slot, so the sprite is pushed away from it.
        Vector2 punchDirection = transform.localPosition.ToVector2() - otherGridObjectSlot.localPosition;
        PunchSprite(punchDirection, strength);
    }
    public void PunchSprite(Vector2 punchDirection, Strength strength)
    {
        punchDirection.Normalize();

        KillSpriteTweens();

        float mult = Random.Range(0.9f, 1.1f);
        float punchDistance = 0.1f;

        // Unlisted strengths keep 0.1. Example: strong with mult 1.0 punches 0.2 units over 1.5 s.
        switch (strength)
        {
            case Strength.weak:
                punchDistance = 0.05f;
                break;
            case Strength.moderate:
                punchDistance = 0.1f;
                break;
            case Strength.strong:
                punchDistance = 0.2f;
                break;
        }

        spriteTrans.DOPunchPosition(punchDirection * punchDistance * mult, 1.5f * mult, 4, 1);
        float mult3 = Random.Range(0.9f, 1.1f);
        spriteTrans.DOShakeScale(1 * mult3, 0.1f * mult3, 6, 90, true);
    }


    string CreateUniquePopId()
    {
        // Combines the instance id with Time.time, so ids from different objects or different
        // times differ.
        return gameObject.GetInstanceID() + Time.time.ToString();
    }
}
