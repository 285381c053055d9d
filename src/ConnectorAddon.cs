/*
 * Spreads the damage or drop of one connector bubble to every bubble on screen that carries a
 * ConnectorAddon. It queues them with CycleManager in shuffled order and with staggered delays,
 * then pools itself after the given delay.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Lordarex;

public class ConnectorAddon : BubbleAddon {
    bool triggered = false;

    public override void BubbleDamaged(float delay) {
        StartCoroutine(DamageBubbles(delay));
    }

    public override void BubbleDropped() {
        StartCoroutine(DamageBubbles(0));
    }


    IEnumerator DamageBubbles(float delay) {
        if (!triggered) {
            triggered = true;

            List<BubbleGridObj> bubbles = PuzzleGrid.pg.GetBubblesOnScreen();
            bubbles.Shuffle();
            List<InteractionData> interactions = new List<InteractionData>();
            InteractionData interaction = new InteractionData(null, 0, bubbleAttachedTo);
            for (int i = 0; i < bubbles.Count; i++) {
                foreach (BubbleAddon addon in bubbles[i].bubbleAddons) {
                    // Every connector found is marked triggered at once, so when their own damage
                    // arrives they do not build the chain again.
                    if (addon is ConnectorAddon) {
                        (addon as ConnectorAddon).triggered = true;
                        interaction.receiver = bubbles[i];
                        // Delays grow by 0.5 per connector. With delay 1, the first gets 1.5 and
                        // the second 2.0. InteractionData is a struct, so each Add stores its own
                        // copy.
                        interaction.delay = delay + 0.5f + interactions.Count * 0.5f;
                        interactions.Add(interaction);
                    }
                }
            }

            CycleManager.cm.AddGridObjectsToDamage(interactions);
        }
        
        yield return new WaitForSeconds(delay);
        PoolManager.pm.PoolObject(this);
    }

    public override void Pooled() {
        triggered = false;
        base.Pooled();
    }
}
