/*
 * Holds a queue of bubble types and turns its front entry into a pooled bubble. `TakeBubble` uses
 * the front type if the grid still reports it among the active default bubbles. Otherwise it picks
 * a random active default bubble, then the first non-powerup in the slingshot magazine, then a
 * random default type. The front entry is removed in every non-empty case.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Every time the player throws or shoots something this takes ammo off the top of the stash
/// and puts it in the player's ammo slots.
/// </summary>
public class AmmoStash {

    readonly List<Type> stash;

	public bool IsEmpty => stash.Count == 0;

    public int Count => stash.Count;

	public AmmoStash(Type[] stash) {
		this.stash = new List<Type>(stash);
	}

    public AmmoStash(List<Type> stash) {
        // Keeps the caller's list itself, so changes made through either reference are visible to
        // both. The array constructor copies instead.
        this.stash = stash;
    }

	public BubbleGridObj TakeBubble() {
		if(IsEmpty) {
			// When the stash is empty, the error is logged and null is returned without removing
			// anything.
			Debug.LogException("Requested ammo with empty stash".ToException());
			return null;
		}

		Type type = null;
        List<Type> activeDefaultBubbles = PuzzleGrid.pg.GetActiveDefaultBubbles();

        // A null entry, or a type no longer active in the grid, falls through to the other
        // choices.
        if(stash[0] != null && activeDefaultBubbles.Contains(stash[0])) {
            type = stash[0];
        } else if(activeDefaultBubbles.Count > 0) {
			type = activeDefaultBubbles.GetRandomItem();
		} else {
            for(int i = 0; i < Slingshot.ss.ammoMagazine.Count; i++) {
                if(!Slingshot.ss.ammoMagazine[i])
                    continue;

                if(Slingshot.ss.ammoMagazine[i].IsSameOrSubclassOf<Powerup>()) {
                    continue;
                }

                type = Slingshot.ss.ammoMagazine[i].GetType();
                break;
            }

            if(type == null) {
                type = Lordarex.Utils.defaultBubbleTypes.GetRandomItem();
            }
        }

        // The front entry is consumed even when the type came from elsewhere.
        RemoveFirst();
        BubbleGridObj bubble = (BubbleGridObj)PoolManager.pm.RequestFromPool(type, Slingshot.ss.ammoSlots[2].transform.position);
        // The bubble is spawned at the third ammo slot's position and returned inactive.
        bubble.gameObject.SetActive(false);
        return bubble;
    }

    public void RemoveFirst() {
		stash.RemoveAt(0);
	}
}
