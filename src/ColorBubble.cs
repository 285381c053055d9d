/*
 * Coloured bubble that, on landing, collects the connected group of its own type and queues every
 * member for damage when the group has at least three. Each pop is staggered by its distance. Pops
 * play a sound chosen by the pop reason.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ColorBubble : BubbleGridObj
{
    public RandomSound bubblePopSQ;
    public RandomSound bubbleDropSQ;
    public RandomSound bubbleEndOfLevelSQ;
    

    public override void OnLanded(Vector2 angle, Collider2D hitCollider)
    {
        base.OnLanded(angle, hitCollider);

        List<int> chunkDistances = new List<int>();
        List<int> chunk = PuzzleGrid.pg.GetChunkOfSameType(gridIndex, out chunkDistances);

        // Groups of one or two are left in place.
        if (chunk.Count >= 3)
        {
            List<InteractionData> bubblesToPop = GetBubblesToPop(chunk, chunkDistances);
            CycleManager.cm.AddGridObjectsToDamage(bubblesToPop);
        }
    }


    List<InteractionData> GetBubblesToPop(List<int> indexes, List<int> distances)
    {
        List<InteractionData> bubblesToPop = new List<InteractionData>();

        for (int i = 0; i < indexes.Count; i++)
        {
            // Each index is paired with the distance at the same list position; a distance of 2
            // gives a 0.12 s delay.
            InteractionData pData = new InteractionData(PuzzleGrid.pg[indexes[i]], distances[i] * 0.06f, this);
            bubblesToPop.Add(pData);
        }

        return bubblesToPop;
    }


    protected override void OnPop(GridObject.PopReason reason)
    {
        base.OnPop(reason);

        switch (reason)
        {
            case PopReason.Damaged:
                SoundEffectManager.sem.PlaySound(bubblePopSQ);
                break;
            case PopReason.Dropped:
                SoundEffectManager.sem.PlaySound(bubbleDropSQ);
                break;
            case PopReason.EndOfLevel:
                SoundEffectManager.sem.PlaySound(bubbleEndOfLevelSQ);
                break;
            // PopReason.None reuses the damaged pop sound.
            case PopReason.None:
                SoundEffectManager.sem.PlaySound(bubblePopSQ);
                break;
            default:
                break;
        }
    }
}
