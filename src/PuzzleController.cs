/*
 * Turns a one-finger pan on the puzzle board into either aiming the slingshot or tapping something
 * interactive. Each pan update finds the 2D colliders under the finger, wiggles any that were not
 * hit on the last update, and hides the top UI while the finger is near the screen's upper edge.
 * On the first active update it picks Aim or Interact. Aim sends the touch position to the
 * slingshot and shoots on release. Interact notes what was touched at Began and acts on release
 * only if the same thing is still under the finger. ResetValues ends the running action by
 * replaying it with Ended.
 */
using System.Collections;
using System.Collections.Generic;
using DigitalRubyShared;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.Linq;

public class PuzzleController : PlayerController
{
    PanGestureRecognizer panGesture;
    /// <summary>
    /// Colliders under the finger on this update and on the previous one; ShakeHovered compares
    /// them so only newly entered objects react.
    /// </summary>
    Collider2D[] currentlyTouching, hitCollidersLastFrame;
    Vector2 screenCoordsTouch;

    /// <summary>
    /// Nothing means no action is chosen yet; SelectAction fills it on the first update that gets
    /// past the early returns, and it then holds until ResetValues.
    /// </summary>
    enum PuzzleBoardAction { Nothing, Aim = 1, Interact = 2 };
    PuzzleBoardAction currentAction;
    /// <summary>
    /// Colliders under the finger when an Interact gesture reached Began; while null,
    /// HitsContainsCollider checks only the current hits.
    /// </summary>
    Collider2D[] hitCollidersInBeginning;

    /// <summary>
    /// Time.time when the action was chosen, handed to TryShoot on release.
    /// </summary>
    float timeActionSelected;

    /// <summary>
    /// The recognizer is built once and reused, so its StateUpdated handler is attached only once
    /// however often the pawn is registered.
    /// </summary>
    public override void RegisterGestures()
    {
        isActivePawn = true;
        if (panGesture == null)
        {
            panGesture = GetPanGestureSettings();
        }
        FingersScript.Instance.AddGesture(panGesture);
        currentAction = PuzzleBoardAction.Nothing;
    }

    private PanGestureRecognizer GetPanGestureSettings()
    {
        PanGestureRecognizer panGesture = new PanGestureRecognizer();
        panGesture.MinimumNumberOfTouchesToTrack = 1;
        // A zero threshold lets the pan report states before the finger moves, so a plain tap
        // still counts as a gesture.
        panGesture.ThresholdUnits = 0;
        panGesture.StateUpdated += OnPanGesture;
        return panGesture;
    }

    public override void UnregisterGestures()
    {
        isActivePawn = false;
        FingersScript.Instance.RemoveGesture(panGesture);
    }

    void OnPanGesture(GestureRecognizer gesture)
    {
        screenCoordsTouch = new Vector2(gesture.FocusX, gesture.FocusY);
        // The previous hits must be saved before currentlyTouching is overwritten, or
        // TouchedLastFrame would compare the new hits with themselves.
        hitCollidersLastFrame = currentlyTouching;
        currentlyTouching = RaycastFromTouchPos(screenCoordsTouch);

        // Hover feedback runs before the input check, so objects still wiggle while input is
        // disabled.
        ShakeHovered();

        if (!inputEnabled)
        {
            ResetValues();
            return;
        }

        // The top 6 percent of the screen hides the top UI: with a screen height of 2000, y 1900
        // gives 0.95, which is above 0.94, so this controller registers as a hider; leaving that
        // band removes it.
        bool isTouchingCloseToTheTop = IsTouchingCloseToTheTop();
        if (isTouchingCloseToTheTop)
        {
            if (!GameUI.gu.IsHidingTop(this))
            {
                GameUI.gu.AddTopHider(this);
            }
        }
        else
        {
            if (GameUI.gu.IsHidingTop(this))
            {
                GameUI.gu.RemoveTopHider(this);
            }
        }

        bool magHasBubbles = Slingshot.ss.MagHasBubbles();
        // Return Early if no bubbles
        if (!magHasBubbles)
        {
            ResetValues();
            return;
        }

        // Return else
        if (gesture.State == GestureRecognizerState.EndPending ||
            gesture.State == GestureRecognizerState.Failed ||
            gesture.State == GestureRecognizerState.Possible)
        {
            ResetValues();
            return;
        }

        // End
        if (gesture.State == GestureRecognizerState.Ended)
        {
            // Ended is handled by ResetValues, which replays Ended into the current action, so a
            // release shoots or interacts once. The same replay also fires when input is disabled,
            // the magazine is empty or the gesture fails.
            ResetValues();
            return;
        }

        if (currentAction == PuzzleBoardAction.Nothing)
            SelectAction();

        switch (currentAction)
        {
            case PuzzleBoardAction.Interact:
                InteractAction(gesture.State);
                break;
            case PuzzleBoardAction.Aim:
                AimAction(gesture.State);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Closes whatever action is running, then clears every per-gesture field, so the next gesture
    /// starts with no action, no start snapshot and no previous hits.
    /// </summary>
    private void ResetValues()
    {
        switch (currentAction)
        {
            case PuzzleBoardAction.Interact:
                InteractAction(DigitalRubyShared.GestureRecognizerState.Ended);
                break;
            case PuzzleBoardAction.Aim:
                AimAction(DigitalRubyShared.GestureRecognizerState.Ended);
                break;
            default:
                break;
        }
        currentAction = PuzzleBoardAction.Nothing;
        hitCollidersInBeginning = null;
        
        hitCollidersLastFrame = null;
        currentlyTouching = null;

        if (GameUI.gu.IsHidingTop(this))
        {
            GameUI.gu.RemoveTopHider(this);
        }
    }


    Collider2D[] RaycastFromTouchPos(Vector2 pos)
    {
        // A z of minus the camera's z makes the screen point land on the world plane at z 0 when
        // the camera looks along the z axis.
        Vector2 worldPos = Camera.main.ScreenToWorldPoint(
            new Vector3(pos.x, pos.y, -Camera.main.transform.position.z));

        return Physics2D.OverlapPointAll(worldPos);
    }

    /// <summary>
    /// Considers only colliders not hit on the last update. The first such grid object wiggles,
    /// punches its neighbours weakly and ends the scan. A powerup plant is shaken only if no new
    /// grid object was found.
    /// </summary>
    void ShakeHovered()
    {
        bool shakePowerupPlant = false;
        for (int i = 0; i < currentlyTouching.Length; i++)
        {
            if (TouchedLastFrame(currentlyTouching[i])) continue;
            GridObject gridObj = currentlyTouching[i].GetComponent<GridObject>();
            if (gridObj != null)
            {
                gridObj.WiggleSprite(true);
                PuzzleGrid.pg.PunchNeighbouringGridObjects(gridObj.gridIndex, Strength.weak);
                return;
            }
            if (currentlyTouching[i].GetComponent<PowerupPlant>())
            {
                shakePowerupPlant = true;
                continue;
            }
        }
        if (shakePowerupPlant)
        {
            PowerupPlant.pp.ShakePlant();
        }
    }

    bool TouchedLastFrame(Collider2D col)
    {
        // With no previous hits, as at the start of a gesture or after a reset, every current
        // collider counts as new.
        if (hitCollidersLastFrame == null) return false;
        return hitCollidersLastFrame.Contains(col);
    }

    bool IsTouchingCloseToTheTop()
    {
        return ((screenCoordsTouch.y) / (Screen.height)) > 0.94f ? true : false;
    }

    /// <summary>
    /// With nothing under the finger, the action is Aim. Otherwise it is Interact if any collider
    /// tagged Interactable has no GridObject, or has one with index -1 that is not on the grid. A
    /// tagged bubble sitting at grid index 5 still leads to Aim.
    /// </summary>
    void SelectAction()
    {
        timeActionSelected = Time.time;

        if (currentlyTouching.Length == 0)
        {
            currentAction = PuzzleBoardAction.Aim;
            return;
        }
        else
        {
            for (int i = 0; i < currentlyTouching.Length; i++)
            {
                if (currentlyTouching[i].tag != "Interactable") continue;
                GridObject gridObj = currentlyTouching[i].GetComponent<GridObject>();
                if (gridObj == null || gridObj.gridIndex == -1)
                {
                    currentAction = PuzzleBoardAction.Interact;
                    return;
                }
            }
        }
        currentAction = PuzzleBoardAction.Aim;
    }
    void InteractAction(GestureRecognizerState state)
    {
        switch (state)
        {
            case GestureRecognizerState.Possible:
                break;
            case GestureRecognizerState.Began:
            // Began is only seen here if SelectAction ran on the Began update; otherwise the
            // snapshot stays null and the release checks only the current hits.
            hitCollidersInBeginning = currentlyTouching;
                break;
            case GestureRecognizerState.Failed:
                break;
            case GestureRecognizerState.Executing:
                break;
            case GestureRecognizerState.Ended:
            Interact();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Began and Executing move the aim with the finger; Ended fires using the touch position and
    /// the time the action was chosen.
    /// </summary>
    void AimAction(GestureRecognizerState state)
    {
        switch (state)
        {
            case GestureRecognizerState.Possible:
                break;
            case GestureRecognizerState.Began:
                Slingshot.ss.TryAim(screenCoordsTouch);
                break;
            case GestureRecognizerState.Failed:
                break;
            case GestureRecognizerState.Executing:
                Slingshot.ss.TryAim(screenCoordsTouch);
                break;
            case GestureRecognizerState.Ended:
                Slingshot.ss.TryShoot(screenCoordsTouch, timeActionSelected);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Checks targets in a fixed order and acts on the first match only: magazine slot 1, magazine
    /// slot 2, the powerup plant, then the watering can. The count checks keep the slot lookups
    /// inside the magazine.
    /// </summary>
    void Interact()
    {
        if (currentlyTouching.Length == 0) return;

        if (Slingshot.ss.ammoMagazine.Count >= 2 && HitsContainsCollider(Slingshot.ss.ammoMagazine[1].GetComponent<Collider2D>()))
        {
            Slingshot.ss.RotateMagazine(false);
            return;
        }
        if (Slingshot.ss.ammoMagazine.Count >= 3 && HitsContainsCollider(Slingshot.ss.ammoMagazine[2].GetComponent<Collider2D>()))
        {
            Slingshot.ss.RotateMagazine(true);
            return;
        }

        if (IsPartOfPowerupPlant(currentlyTouching))
        {
            // The plant reacts only if it, or its powerup, is under the finger now and was at
            // Began, or if there was no Began snapshot.
            if (hitCollidersInBeginning == null || IsPartOfPowerupPlant(hitCollidersInBeginning))
            {
                StartCoroutine(PressPowerupPlant());
                return;
            }
        }

        if (HitsContainsCollider(WateringCan.wc.Coll2D))
        {
            PressWateringCan();
            return;
        }
    }

    /// <summary>
    /// Dragging from one object onto another triggers neither, because the collider must be under
    /// the finger now and, when a snapshot exists, at Began too.
    /// </summary>
    bool HitsContainsCollider(Collider2D col)
    {
        if (currentlyTouching.Contains(col))
        {
            if (hitCollidersInBeginning == null) return true;
            if (hitCollidersInBeginning.Contains(col)) return true;
        }
        return false;
    }

    bool IsPartOfPowerupPlant(Collider2D[] colliders)
    {
        for (int i = 0; i < colliders.Length; i++)
        {
            // Matches by transform, so a collider on a child of the plant does not count.
            if (PowerupPlant.pp.transform == colliders[i].transform) return true;
            if (PowerupPlant.pp.HasPowerup && PowerupPlant.pp.powerup.transform == colliders[i].transform) return true;
        }
        return false;
    }

    /// <summary>
    /// Bails out if the magazine is empty. If a powerup is loaded, or the plant's mana is full, it
    /// only shakes. Otherwise it waits for a bubble to be deposited, then either starts the
    /// no-moves routine or waits for the reload animations before reloading.
    /// </summary>
    IEnumerator PressPowerupPlant()
    {
        // Return early if:
        // If the user don't have bubbles to deposit and there's no Powerup loaded
        if (!Slingshot.ss.MagHasBubbles())
        {
            yield break;
        }

        if (Slingshot.ss.PowerupIsLoaded())
        {
            Slingshot.ss.ShakeLoadedPowerup();
            yield break;
        }

        PowerupPlant.pp.ShakePlant();
        if (PowerupPlant.pp.HasFullMana())
        {
            Slingshot.ss.ShakeLoadedPowerup();
            yield break;
        }
        yield return StartCoroutine(PowerupPlant.pp.DepositBubbleFromMag());

        if (!GameMode.gm.IsMovesLeft())
        {
            StartCoroutine(GameMode.gm.NoMovesLeft());
            yield break;
        }
        yield return StartCoroutine(CycleManager.cm.ReloadAnimations());
        Slingshot.ss.Reload();
    }

    /// <summary>
    /// Ignores presses while the can animates. With no charges and no unlimited mode it shows the
    /// no-cans UI. A powerup in the magazine blocks use and shakes both.
    /// </summary>
    void PressWateringCan()
    {
        if (WateringCan.wc.IsPlayingAnimation())
        {
            return;
        }

        int charges = PlayerDataManager.pdm.playerData.wateringCanCharges;
        if (charges <= 0 && !WateringCan.wc.UnlimitedCharges)
        {
            NoCansUI.ncui.Show();
            return;
        }
        bool magHasPowerup = Slingshot.ss.MagContainsPowerup();
        if (magHasPowerup)
        {
            WateringCan.wc.Shake();
            Slingshot.ss.ShakeLoadedPowerup();
            return;
        }
        WateringCan.wc.Use();
    }
}
