/*
 * Runs the chain reaction after a shot lands, then ends the turn. StartCycle adds the bubble to
 * the grid and starts Cycle. Each pass of Cycle damages the queued InteractionData entries, drops
 * bubbles, lets AfterDamage listeners finish, moves the camera and activates registered addons.
 * The static events let other code react to each stage. Passes repeat while damage is queued. The
 * turn then waits until every registered id is removed, and EndTurn decides between win, no moves,
 * or reload and a new turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One queued hit: the receiver's Damage coroutine starts with this delay and sender.
/// </summary>
public struct InteractionData {
    public GridObject receiver;
    public GridObject sender;
    public float delay;

    public InteractionData(GridObject receiver, float delay, GridObject sender) {
        this.receiver = receiver; this.delay = delay; this.sender = sender;
    }
}

public class CycleManager : MonoBehaviour {
    public static CycleManager cm;

    public List<BubbleAddon> addOnsToActivateBetween;

    /// <summary>
    /// A Time.time moment that the next damage pass must wait for; 0 means no extra wait.
    /// </summary>
    private float waitUntil = 0;
    private int numberOfBubblesThatWereDamaged;
    [HideInInspector]
    public int numberOfBubblesThatWereDropped;

    public List<InteractionData> toDamage = new List<InteractionData>();

    /// <summary>
    /// Ids that hold back the end of the turn. As a set, an id added twice is removed by one call.
    /// </summary>
    HashSet<string> waitForMeToEndTurn = new HashSet<string>();

    public bool ShouldWaitForNextTurn => waitForMeToEndTurn.Count > 0;

    void Awake() {
        cm = this;
        BoardManager.bm.Puzzle.RemoveLevelMethods += OnRemoveLevel;
    }

    /// <summary>
    /// Clears queued work, waits and stats when the level is removed, so none of it carries into
    /// the next level.
    /// </summary>
    void OnRemoveLevel() {
        toDamage.Clear();
        addOnsToActivateBetween.Clear();
        waitUntil = 0;
        waitForMeToEndTurn.Clear();
        ResetStats();
    }

    public void StartCycle(BubbleGridObj bubbleToAdd, Vector2 angle, Collider2D hitCollider) {
        EZCameraShake.CameraShaker.Instance.ShakeOnce(0.5f, 1, 0, 1);

        PuzzleGrid.pg.WiggleGridObjs();
        PuzzleGrid.pg.AddToGrid(bubbleToAdd);

        bubbleToAdd.OnLanded(angle, hitCollider);
        StartCoroutine(Cycle());
    }

    IEnumerator Cycle() {
        do {
            if (CycleStartedMethods != null) {
                CycleStartedMethods();
            }

            if (toDamage.Count > 0) {
                yield return StartCoroutine(DamageGridObjects());
            }

            numberOfBubblesThatWereDropped = PuzzleGrid.pg.DropBubbles();

            yield return StartCoroutine(ActivateGridObjectsAfterDamage());

            // A second drop catches bubbles cut loose by the AfterDamage work. The counts add up:
            // 3 then 2 gives 5.
            numberOfBubblesThatWereDropped += PuzzleGrid.pg.DropBubbles();

            PuzzleGrid.pg.UpdateLastCamFocusGridObj();
            yield return StartCoroutine(GameScreenCamera.cs.UpdateCameraPos());

            ActivateAddons();

            // Read after ActivateAddons because addons may queue new damage, which decides whether
            // the do-while runs again.
            bool newCycleIsComingUp = toDamage.Count > 0;

            if (CycleEndedMethods != null) {
                CycleEndedMethods(newCycleIsComingUp, numberOfBubblesThatWereDamaged, numberOfBubblesThatWereDropped);
            }

            ResetStats();
        } while (toDamage.Count > 0);

        // Polls once per frame after the last pass until every id has been removed.
        while (ShouldWaitForNextTurn) {
            yield return null;
        }

        StartCoroutine(EndTurn());
    }

    public delegate void CycleStarted();
    public static event CycleStarted CycleStartedMethods;

    public delegate void BubblesWasDamaged(int numberOfBubbles);
    public static event BubblesWasDamaged BubblesWasDamagedMethods;

    public delegate void CycleEnded(bool newCycleIsComingUp, int numberOfBubblesDamaged, int numberOfBubblesDropped);
    public static event CycleEnded CycleEndedMethods;

    public delegate void AfterDamage();
    public static event AfterDamage AfterDamageMethods;

    public IEnumerator ReloadAnimations() {
        // With a powerup to load, this waits for the plant's mana visual and its leaves animations
        // around the load. Otherwise it waits only for the load-bubble animation.
        if (ShouldLoadPowerup()) {
            while (!PowerupPlant.pp.HasFullManaVisually()) {
                yield return null;
            }
            while (PowerupPlant.pp.isPlayingLeavesInAnim) {
                yield return null;
            }
            PowerupPlant.pp.StartLeavesOutAnim();
            SunnyAnimation.sunnyAnim.PlayLoadBubble();
            while (PowerupPlant.pp.isPlayingLeavesOutAnim) {
                yield return null;
            }
        }
        else {
            SunnyAnimation.sunnyAnim.PlayLoadBubble();
            while (SunnyAnimation.sunnyAnim.loadBubbleWait) {
                yield return null;
            }
        }
    }

    bool ShouldLoadPowerup() {
        return PowerupPlant.pp.HasFullMana() && !Slingshot.ss.MagContainsPowerup();
    }

    IEnumerator EndTurn() {
        waitUntil = 0;

        PuzzleGrid.pg.UpdateActiveTypes();

        // Win is checked before moves left, so clearing the level on the last move wins. The
        // reload and new turn happen only when neither ends the game.
        if (GameMode.gm.IsLevelCompleted()) {
            StartCoroutine(GameMode.gm.WinGame());
        }
        else if (!GameMode.gm.IsMovesLeft()) {
            StartCoroutine(GameMode.gm.NoMovesLeft());
        }
        else {
            yield return StartCoroutine(ReloadAnimations());
            GameMode.gm.NewTurn();
        }
    }

    public void AddWaitForMeToEndTurn(string id) {
        // Null or empty ids are ignored here and in RemoveWaitForMeToEndTurn.
        if (string.IsNullOrEmpty(id)) {
            return;
        }
        waitForMeToEndTurn.Add(id);
    }

    public void RemoveWaitForMeToEndTurn(string id) {
        if (string.IsNullOrEmpty(id)) {
            return;
        }
        waitForMeToEndTurn.Remove(id);
    }

    public void AddGridObjectsToDamage(List<InteractionData> interactionsToAdd) {
        for (int i = 0; i < interactionsToAdd.Count; i++) {
            AddGridObjectsToDamage(interactionsToAdd[i]);
        }
    }

    public void AddGridObjectsToDamage(InteractionData interactionToAdd) {
        toDamage.Add(interactionToAdd);
    }

    /// <summary>
    /// Adds an amount of time to wait until the next cascade if there are bubbles to damage.
    /// The delay of a bubble takes precedence if it's greater, otherwise this wait is made.
    /// Use this when the damaging of a bubble is delayed and the next damage should also be delayed.
    /// </summary>
    public void AddWaitToNextCycle(float wait) {
        // Keeps only the largest value. DamageGridObjects compares it with Time.time, as a moment
        // in time.
        if (waitUntil < wait) {
            waitUntil = wait;
        }
    }

    public void AddAddonToActivateBetweenCycles(BubbleAddon addOn) {
        addOnsToActivateBetween.Add(addOn);
    }

	IEnumerator DamageGridObjects() {
        float biggestDelay = 0;
		for (int i = 0; i < toDamage.Count; i++) {
			// Receivers that cannot be damaged right now are skipped, and their delay does not
			// lengthen the wait.
			if (toDamage[i].receiver.canCurrentlyBeDamaged) {
                StartCoroutine(toDamage[i].receiver.Damage(toDamage[i].delay, toDamage[i].sender));
			    if (biggestDelay < toDamage[i].delay) {
			        biggestDelay = toDamage[i].delay;
			    }
			}
		}
		// Waits for the longer of the biggest delay and the time left until waitUntil. Delays 0.5
		// and 1.0 with waitUntil 3 s ahead give 3 s. A waitUntil already past counts as 0.
		float waitDelay = Mathf.Max(biggestDelay, Mathf.Max(waitUntil - Time.time, 0));
		if (waitDelay > 0) {
			yield return new WaitForSeconds(waitDelay);
		}
        // Taken from the whole list, so skipped entries are counted too.
        numberOfBubblesThatWereDamaged = toDamage.Count;
        if (BubblesWasDamagedMethods != null) {
            BubblesWasDamagedMethods(numberOfBubblesThatWereDamaged);
        }
        waitUntil = 0;
        toDamage.Clear();
	}

    IEnumerator ActivateGridObjectsAfterDamage() {
		if (AfterDamageMethods != null) {
            AfterDamageMethods();
            // The pass continues only once every AfterDamage listener has unsubscribed, so each
            // listener must remove itself or the cycle stalls here.
            while (AfterDamageMethods != null) {
                yield return null;
            }
		}
	}

    public void ActivateAddons() {
        for (int i = 0; i < addOnsToActivateBetween.Count; i++) {
            // Addon coroutines are started but not awaited. Clearing the list means each
            // registration activates once.
            StartCoroutine(addOnsToActivateBetween[i].ActivateBetweenCycles());
        }
        addOnsToActivateBetween.Clear();
    }

    void ResetStats() {
        numberOfBubblesThatWereDamaged = 0;
        numberOfBubblesThatWereDropped = 0;
    }

    public bool WillPop(GridObject gridObj) {
        for (int i = 0; i < toDamage.Count; i++) {
            if (toDamage[i].receiver == gridObj) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Struct equality compares receiver, sender and delay, so only an identical entry matches. The
    /// GridObject overload matches on the receiver alone.
    /// </summary>
    public bool WillPop(InteractionData bubbleToPop) {
        return toDamage.Contains(bubbleToPop);
    }
}
