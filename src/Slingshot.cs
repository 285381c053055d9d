/*
 * Runs a bubble-shooter slingshot: it keeps a small magazine of bubbles filled from an ammo stash,
 * turns touch positions into aim directions, and hands the front bubble to BubbleShooter when a
 * touch is released. TryAim and TryShoot are the input entry points. The aim mode is fixed by
 * where the first touch outside the dead zone lands, and it stays until something resets it to
 * None. A shot disables input, and it stays disabled until LoadShooter, Reload or RotateMagazine
 * runs SetMagBubblesAndActivate. That coroutine tweens the bubbles into their slots, stores the
 * new magazine, re-enables every recorded input id and raises OnShooterReloadedMethods. Level
 * removal clears the stash and the magazine.
 */
using Lordarex;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;

public class Slingshot : MonoBehaviour
{
    /// <summary>
    /// Static instance assigned in Awake; with several Slingshots in a scene, whichever woke last
    /// is kept.
    /// </summary>
    public static Slingshot ss;

    #region fields
    #region Scene References
    [Header("Editable variables")]
    public LayerMask hitRightWall;
    public LayerMask hitLeftWall;

    [Header("References")]
    public Transform bandHolder;
    public AmmoSlot[] ammoSlots;
    public TextMeshPro ammoCountMesh;
    public Transform[] slingPoints;
    public LineRenderer[] slingLines;
    public Transform deadZoneTop, deadZoneBot;
    public Animator animator;
    public ParticleSystem dustParticle;
    public AimLine aimLine;

    [Header("Audio")]
    public SoundQue powerUpShootSQ;
    public SoundQue slingshotShootSQ, reloadSQ;
    public SoundLooper aimingSoundLooper;
    #endregion

    #region Shoot/visual aim
    /// <summary>
    /// Index 0 is the loaded bubble. After a shot, that entry is set to null rather than removed,
    /// so code that counts bubbles goes through AmmoMagBubbleCount.
    /// </summary>
    public List<BubbleGridObj> ammoMagazine = new List<BubbleGridObj>();
    /// <summary>
    /// Aim actually used when firing. It is refreshed from visualAimData only under the throttle in
    /// ShouldUpdateShootAimData.
    /// </summary>
    private AimData shootAimData;
    private float timeLastShootAimDataUpdate;
    /// <summary>
    /// Aim shown to the player, rebuilt on every Aim call. When it is null, DisableAimIndicator
    /// does nothing.
    /// </summary>
    private AimData visualAimData;
    #endregion

    private AmmoStash ammoStash;
    private AimMode currentAimMode;
    private enum AimMode { None, Normal, Slingshot }

    /// <summary>
    /// Slot positions in the parent's local space, captured in Start. Newly loaded bubbles are
    /// reparented to transform.parent, so DOLocalJump to these values lands them on the slots.
    /// </summary>
    private Vector3[] ammoSlotsNeutralPosisions;
    /// <summary>
    /// Set by DisableInputUntilReload and cleared only by EnableInputs. While it is set, LateUpdate
    /// stops pinning the front bubble to slot 0.
    /// </summary>
    private bool inputisDisabledUntilReload;

    public int AmmoMagBubbleCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i < ammoMagazine.Count; i++)
                if (ammoMagazine[i] != null) count++;
            return count;
        }
    }

    public int AmmoCount
    {
        get { return ammoStash.Count + AmmoMagBubbleCount; }
    }

    private PopIndicatorManager popIndicatorManager = new PopIndicatorManager();
    /// <summary>
    /// Every id passed to PlayerController.DisableInput since the last EnableInputs, so each one
    /// can be re-enabled.
    /// </summary>
    private List<string> disabledInputsUntilReload = new List<string>();

    public delegate void OnShooterReloaded(List<BubbleGridObj> ammoMagazine);
    public static event OnShooterReloaded OnShooterReloadedMethods;
    #endregion

    private void Awake()
    {
        ss = this;
    }

    void Start()
    {
        ammoSlotsNeutralPosisions = new Vector3[ammoSlots.Length];
        for (int i = 0; i < ammoSlotsNeutralPosisions.Length; i++)
        {
            // Converts each slot's world position into parent-local coordinates to match the local
            // tweens used in SetMagBubblesAndActivate.
            ammoSlotsNeutralPosisions[i] = transform.parent.InverseTransformPoint(ammoSlots[i].transform.position);
        }
        BoardManager.bm.Puzzle.RemoveLevelMethods += OnRemoveLevel;
    }

    void LateUpdate()
    {
        // Keeps the second point of each band line on its sling point every frame, expressed in
        // that line's local space.
        slingLines[0].SetPosition(1, slingLines[0].transform.InverseTransformPoint(slingPoints[0].transform.position));
        slingLines[1].SetPosition(1, slingLines[1].transform.InverseTransformPoint(slingPoints[1].transform.position));

        // Makes the front bubble follow slot 0 while the slingshot animation is moving, so the
        // bubble stays in the band.
        if (BubblePositionShouldUpdate())
        {
            ammoMagazine[0].transform.position = ammoSlots[0].transform.position;
        }
    }

    /// <summary>
    /// Returns true only when input is enabled, the magazine holds a bubble, the front bubble has
    /// no running tween, and the animator is either mid-transition or outside the Slingshot_Idle
    /// state.
    /// </summary>
    private bool BubblePositionShouldUpdate()
    {
        if (inputisDisabledUntilReload) return false;
        if (AmmoMagBubbleCount == 0) return false;
        if (DOTween.IsTweening(ammoMagazine[0])) return false;
        if (animator.IsInTransition(0)) return true;
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Slingshot_Idle")) return true;

        return false;
    }

    public void SetAmmoStash(System.Type[] ammoStashArray)
    {
        // A new stash replaces the old one, and the counter is refreshed because AmmoCount reads
        // the stash.
        ammoStash = new AmmoStash(ammoStashArray);
        UpdateAmmoCountText();
    }

    public void LoadShooter()
    {
        // The first bubble taken becomes the loaded bubble in slot 0, and the second goes to slot
        // 1 through GetTargetAmmoSlot.
        StartCoroutine(SetMagBubblesAndActivate(new List<BubbleGridObj>() { ammoStash.TakeBubble(), ammoStash.TakeBubble() }));
    }

    /// <summary>
    /// A touch inside the dead zone for the current mode hides the aim but keeps the mode. A new
    /// mode is chosen only when none is active.
    /// </summary>
    public void TryAim(Vector2 touchPos)
    {
        if (!MagHasBubbles()) return;

        if (TouchingInsideDeadzone(touchPos))
        {
            DisableAimIndicator();
            return;
        }

        if (currentAimMode == AimMode.None)
            SetAimMode(touchPos);

        Aim(touchPos);
    }

    private void SetAimMode(Vector2 touchPos)
    {
        // TryAim has already rejected touches between the dead-zone bounds while the mode is None,
        // so the else branch means a touch below the bottom bound.
        if (TouchingAbove(touchPos))
        {
            currentAimMode = AimMode.Normal;
        }
        else
        {
            currentAimMode = AimMode.Slingshot;
        }
    }

    /// <summary>
    /// The dead zone depends on the mode. None rejects touches strictly between bottom and top.
    /// Normal rejects anything below top. Slingshot rejects anything above top. Example with top at
    /// y=2 and bottom at y=-1: y=0 is dead under None, and y=3 is dead under Slingshot.
    /// </summary>
    private bool TouchingInsideDeadzone(Vector2 touchPos)
    {
        var touchPosY = ScreenToWorldSpace(touchPos).y;
        switch (currentAimMode)
        {
            case AimMode.None:
                {
                    return touchPosY < deadZoneTop.position.y && touchPosY > deadZoneBot.position.y;
                }
            case AimMode.Normal:
                {
                    return touchPosY < deadZoneTop.position.y;
                }
            case AimMode.Slingshot:
                {
                    return touchPosY > deadZoneTop.position.y;
                }
            default:
                {
                    return true;
                }
        }
    }

    public bool MagHasBubbles()
    {
        return AmmoMagBubbleCount > 0;
    }

    /// <summary>
    /// Clockwise moves entry i to i+1 mod n, so [A,B,C] becomes [C,A,B]. Counterclockwise shifts
    /// each entry one index down and applies Mod to the negative index produced at i = 0. Null
    /// entries rotate too.
    /// </summary>
    public void RotateMagazine(bool clockwise)
    {
        List<BubbleGridObj> tempAmmoMag = new List<BubbleGridObj>(ammoMagazine);
        if (clockwise)
        {
            for (int i = 0; i < ammoMagazine.Count; i++)
            {
                tempAmmoMag[(i + 1) % tempAmmoMag.Count] = ammoMagazine[i];
            }
        }
        else
        {
            for (int i = ammoMagazine.Count - 1; i >= 0; i--)
            {
                tempAmmoMag[(i - 1).Mod(tempAmmoMag.Count)] = ammoMagazine[i];
            }
        }
        StartCoroutine(SetMagBubblesAndActivate(tempAmmoMag));
    }

    #region Aiming
    private void Aim(Vector2 touchPos)
    {
        // Stops any running ResetBandRotation tween so it does not fight the rotation set below.
        bandHolder.DOKill();

        Vector2 aimStartPos = Vector2.zero;
        switch (currentAimMode)
        {
            case AimMode.Normal:
                {
                    aimStartPos = bandHolder.position;
                    break;
                }
            case AimMode.Slingshot:
                {
                    // Slingshot aiming measures from a point one unit above the dead-zone top.
                    // Example: start (0,3) and touch (1,1) give direction (1,-2); the flip below
                    // turns this into (-1,2)/√5, which is up and opposite the pull.
                    aimStartPos = new Vector2(bandHolder.position.x, deadZoneTop.position.y + 1);
                    break;
                }
            default:
                {
                    // With no mode, aimStartPos stays at zero and the aim continues from there
                    // after logging.
                    Debug.LogException(ExtensionMethods.ToException("No aim mode."));
                    break;
                }
        }

        var aimDirection = (ScreenToWorldSpace(touchPos).ToVector2() - aimStartPos).normalized;

        // Forces the direction upward, so pulling down in Slingshot mode fires up.
        if (aimDirection.y < 0) aimDirection *= -1;

        visualAimData = new AimData(bandHolder.position, aimDirection);

        // The shot aim is updated when none exists, when the target slot is unchanged, or when at
        // least 0.2 s has passed since the last update. A brief move onto a different slot just
        // before release therefore does not change the shot.
        if (ShouldUpdateShootAimData(0.2f))
        {
            timeLastShootAimDataUpdate = Time.time;
            shootAimData = visualAimData;
        }

        EnableAndSetVisualAim(aimDirection);

        aimingSoundLooper.StartLooping();
    }

    private bool ShouldUpdateShootAimData(float timeBetweenUpdates)
    {
        if (shootAimData == null)
            return true;

        if (shootAimData.SlotAimingAt == visualAimData.SlotAimingAt)
            return true;

        if (Time.time >= timeLastShootAimDataUpdate + timeBetweenUpdates)
            return true;

        return false;
    }

    private void EnableAndSetVisualAim(Vector2 aimDirection)
    {
        animator.SetBool("IsAiming", true);

        bandHolder.up = aimDirection;

        popIndicatorManager.Update(visualAimData, ammoMagazine[0]);
        aimLine.UpdateAim(visualAimData, ammoSlots[0].transform.position);

        // Hides the top of the UI while the targeted slot is off-screen. The IsHidingTop checks
        // keep this from registering or removing itself twice.
        if (!PuzzleGrid.pg.IsGridSlotOnScreen(visualAimData.SlotAimingAt))
        {
            if (!GameUI.gu.IsHidingTop(this))
                GameUI.gu.AddTopHider(this);
        }
        else if (GameUI.gu.IsHidingTop(this))
            GameUI.gu.RemoveTopHider(this);
    }

    Vector3 ScreenToWorldSpace(Vector2 touchPos)
    {
        // Uses the camera's negated z as the depth so the point lands on the z=0 plane. For
        // example, a camera at z=-10 gives a depth of 10.
        var worldPos = Camera.main.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, -Camera.main.transform.position.z));
        worldPos.z = 0f;
        return worldPos;
    }
    #endregion

    #region shooting
    public void TryShoot(Vector2 touchPos, float timePanGestureStarted)
    {
        if (!MagHasBubbles()) return;

        // A release with no aim mode means the touch never aimed, so nothing is fired.
        if (currentAimMode == AimMode.None) return;

        if (TouchingInsideDeadzone(touchPos))
        {
            currentAimMode = AimMode.None;
            return;
        }

        // A release that comes too soon after the pan gesture began is treated as a cancel: the
        // mode resets and the indicator is cleared.
        if (!SlingshotAimDelayHasPassed(timePanGestureStarted))
        {
            currentAimMode = AimMode.None;
            DisableAimIndicator();
            return;
        }

        StartCoroutine(ShootBubble());
    }

    private bool SlingshotAimDelayHasPassed(float timePanGestureStarted)
    {
        // Normal mode needs 0.1 s and Slingshot mode needs 0.2 s. Example in Normal mode with the
        // gesture starting at 5.0: a release at 5.08 cancels, and a release at 5.1 fires.
        var delayTime = .2f;
        if (currentAimMode == AimMode.Slingshot)
        {
            delayTime = .2f;
        }
        else if (currentAimMode == AimMode.Normal)
        {
            delayTime = .1f;
        }

        if (Time.time >= timePanGestureStarted + delayTime)
            return true;

        return false;
    }

    private IEnumerator ShootBubble()
    {
        // Captured before DisableAimIndicator below sets shootAimData to null.
        var aimData = shootAimData;

        BubbleGridObj bubbleToShoot = ammoMagazine[0];
        // The entry is set to null instead of removed so magazine indices stay aligned until
        // Reload removes the nulls.
        ammoMagazine[0] = null;

        BoardManager.bm.Puzzle.stats.MovesUsed += 1;

        aimingSoundLooper.StopLooping();
        SoundEffectManager.sem.PlaySound(slingshotShootSQ);
        dustParticle.Play();

        if (bubbleToShoot.IsSameOrSubclassOf<Powerup>())
            SoundEffectManager.sem.PlaySound(powerUpShootSQ);

        DisableAimIndicator();
        // Input stays off until the next SetMagBubblesAndActivate finishes.
        DisableInputUntilReload("slingshot_shoot");
        UpdateAmmoCountText();

        animator.SetBool("Shoot", true);
        ResetBandRotation(0.3f);
        popIndicatorManager.ResetIndicators();

        // Waits for the bubble's flight to finish before clearing the Shoot animator flag.
        yield return StartCoroutine(BubbleShooter.bs.Shoot(bubbleToShoot, aimData));

        animator.SetBool("Shoot", false);
    }

    private void ResetBandRotation(float delay)
    {
        bandHolder.DORotate(Vector3.zero, 0.5f).SetDelay(delay);
    }
    #endregion

    #region reload
    /// <summary>
    /// Rebuilds the magazine in this order: remove nulls, swap colours that are absent from the
    /// board, top up from the stash, then put a ready powerup in front. Example: [null,B] becomes
    /// [B], then [B,C], then [P,B,C] if mana is full.
    /// </summary>
    public void Reload()
    {
        List<BubbleGridObj> tempAmmoMag = new List<BubbleGridObj>(ammoMagazine);
        tempAmmoMag.RemoveAll(item => item == null);
        ReplaceNonActiveBubbles(ref tempAmmoMag);
        FillMagWithBubbles(ref tempAmmoMag);
        AddPowerUpIfAvailable(ref tempAmmoMag);

        StartCoroutine(SetMagBubblesAndActivate(tempAmmoMag));
    }

    private void ReplaceNonActiveBubbles(ref List<BubbleGridObj> tempAmmoMag)
    {
        var activeDefaultBubbles = PuzzleGrid.pg.GetActiveDefaultBubbles();
        // When the board has no active default bubbles, every colour is kept.
        if (activeDefaultBubbles.Count == 0) return;
        for (int i = 0; i < tempAmmoMag.Count; i++)
        {
            if (!tempAmmoMag[i].IsSameOrSubclassOf<ColorBubble>()) continue;

            if (activeDefaultBubbles.Contains(tempAmmoMag[i].GetType())) continue;
            Vector3 position = tempAmmoMag[i].transform.position;
            PoolManager.pm.PoolObject(tempAmmoMag[i]);
            // The old bubble goes back to the pool, and a random active colour takes its place at
            // the same position.
            tempAmmoMag[i] = PoolManager.pm.RequestFromPool(activeDefaultBubbles.GetRandomItem(), position, true) as BubbleGridObj;
        }
    }

    private void FillMagWithBubbles(ref List<BubbleGridObj> tempAmmoMag)
    {
        if (ammoStash.IsEmpty) return;

        // A single bubble gets one more. A pair that includes a powerup gets a third, so two
        // normal bubbles wait behind the powerup. Any other pair is left as it is.
        if (tempAmmoMag.Count == 1)
        {
            tempAmmoMag.Add(ammoStash.TakeBubble());
        }
        else if (tempAmmoMag.Count == 2 && tempAmmoMag.ContainsType(typeof(Powerup)))
        {
            tempAmmoMag.Add(ammoStash.TakeBubble());
        }
    }

    private void AddPowerUpIfAvailable(ref List<BubbleGridObj> tempAmmoMag)
    {
        if (!tempAmmoMag.ContainsType(typeof(Powerup)) && PowerupPlant.pp.HasFullMana())
        {
            // Inserted at index 0 so the powerup is the next bubble fired.
            tempAmmoMag.Insert(0, PowerupPlant.pp.TakePowerupFromPlant());
        }
    }

    /// <summary>
    /// Index 1 is the bubble after the loaded one. Returns false when the magazine is too short or
    /// the bubble already has the requested type. The new bubble appears at the old bubble's
    /// position without a reload animation.
    /// </summary>
    public bool ReplaceNextBubble(System.Type toType, int index = 1)
    {
        if (ammoMagazine.Count < index + 1) return false;
        if (ammoMagazine[index].GetType() == toType) return false;

        Vector2 placeInMagPos = ammoMagazine[index].transform.position;

        PoolManager.pm.PoolObject(ammoMagazine[index]);

        List<BubbleGridObj> tempAmmoMag = new List<BubbleGridObj>(ammoMagazine);

        tempAmmoMag[index] = PoolManager.pm.RequestFromPool(toType, placeInMagPos, true) as BubbleGridObj;
        tempAmmoMag[index].transform.parent = transform.parent;
        // Assigns a new list instead of changing the current one in place.
        ammoMagazine = tempAmmoMag;
        return true;
    }
    #endregion

    #region visual feedback
    public void DisableAimIndicator()
    {
        // Does nothing when no visual aim is active, so repeated calls have no effect.
        if (visualAimData == null) return;

        visualAimData = null;
        shootAimData = null;

        ResetBandRotation(0f);
        aimLine.DisableAim();
        animator.SetBool("IsAiming", false);
        animator.SetBool("Shoot", false);

        aimingSoundLooper.StopLooping();
        popIndicatorManager.ResetIndicators();

        if (GameUI.gu.IsHidingTop(this))
            GameUI.gu.RemoveTopHider(this);
    }

    private void OnDrawGizmos()
    {
        if (Debug.isDebugBuild && shootAimData != null)
            shootAimData.DrawDebugGizmos();
    }
    #endregion

    private bool TouchingAbove(Vector2 touchPos)
    {
        return ScreenToWorldSpace(touchPos).y > deadZoneTop.position.y;
    }

    private void OnRemoveLevel()
    {
        // Clearing the stash and magazine on level removal also releases any input held by earlier
        // DisableInputUntilReload calls.
        ammoStash = null;
        ammoMagazine = new List<BubbleGridObj>();
        EnableInputs();
    }

    /// <summary>
    /// Expects at least one bubble. Slots beyond the new count are marked empty first. Bubbles
    /// already in the magazine hop 0.3 s to their slot. New bubbles are moved into the Overlay
    /// layer and jump 0.5 s from next to slot 1; powerups start the jump from their current
    /// position instead. The wait afterwards matches the longest jump used.
    /// </summary>
    private IEnumerator SetMagBubblesAndActivate(List<BubbleGridObj> bubblesToSet)
    {
        DisableInputUntilReload("SetMagSlotBubbles");
        aimLine.SetColor(bubblesToSet[0].mainColor);

        bool newBubbleWasAddedToTheMag = false;
        if (bubblesToSet.Count == 1)
        {
            ammoSlots[1].SetHasBubble(false);
            ammoSlots[2].SetHasBubble(false);
        }
        else if (bubblesToSet.Count == 2)
        {
            ammoSlots[2].SetHasBubble(false);
        }

        for (int i = 0; i < bubblesToSet.Count; i++)
        {
            bubblesToSet[i].gameObject.SetActive(true);
            int targetAmmoSlot = GetTargetAmmoSlot(i, bubblesToSet.Count);

            float timeToTake;
            // This check reads the old ammoMagazine, so it must run before the assignment after
            // the loop replaces it.
            if (ammoMagazine.Contains(bubblesToSet[i]))
            {
                timeToTake = 0.3f;
                bubblesToSet[i].transform.DOLocalJump(ammoSlotsNeutralPosisions[targetAmmoSlot], 0.2f, 1, timeToTake);
                ammoSlots[targetAmmoSlot].SetHasBubble(true);
            }
            else
            {
                var sortingGroup = bubblesToSet[i].GetComponentInChildren<SortingGroup>();
                if(sortingGroup != null)
                {
                    sortingGroup.sortingLayerName = "Overlay";
                }
                timeToTake = 0.5f;
                newBubbleWasAddedToTheMag = true;
                bubblesToSet[i].transform.parent = transform.parent;
                if (!bubblesToSet[i].GetType().IsSubclassOf(typeof(Powerup)))
                {
                    bubblesToSet[i].transform.position = ammoSlots[1].transform.position + new Vector3(-1, .2f);
                }
                bubblesToSet[i].transform.DOLocalJump(ammoSlotsNeutralPosisions[targetAmmoSlot], 1, 1, timeToTake);
                ammoSlots[targetAmmoSlot].SetHasBubble(true);
            }

            bubblesToSet[i].WiggleSprite(true, ammoSlots[targetAmmoSlot].bubbleSizeMultiplier);
            // Only the loaded bubble has its collider turned off; every other magazine bubble
            // keeps its collider on.
            bubblesToSet[i].GetComponent<Collider2D>().enabled = (i != 0);
        }

        ammoMagazine = bubblesToSet;
        UpdateAmmoCountText();
        SoundEffectManager.sem.PlaySound(reloadSQ);
        yield return new WaitForSeconds(newBubbleWasAddedToTheMag ? 0.5f : 0.3f);

        // Wiggles the front bubble again at slot 0's size once the jumps have finished.
        ammoMagazine[0].WiggleSprite(true, ammoSlots[0].bubbleSizeMultiplier);
        currentAimMode = AimMode.None;
        EnableInputs();

        // Subscribers receive the magazine list itself, after input has been re-enabled.
        if (OnShooterReloadedMethods != null) OnShooterReloadedMethods(ammoMagazine);
    }

    /// <summary>
    /// Called while loading new next of ammo. index = position in ammo mag, bubblecount = number of new bubbles
    /// </summary>
    private int GetTargetAmmoSlot(int index, int bubbleCount)
    {
        // Maps magazine index to slot. Index 0 always goes to slot 0. With two bubbles, index 1
        // goes to slot 1. With three, index 1 goes to slot 2 and index 2 goes to slot 1, so
        // [P,B,C] places B in slot 2 and C in slot 1. Any other case logs an error and returns
        // slot 1.
        if (index == 0)
        {
            return 0;
        }
        if (index == 1 && bubbleCount == 2)
        {
            return 1;
        }
        if (bubbleCount == 3)
        {
            if (index == 1)
            {
                return 2;
            }
            else if (index == 2)
            {
                return 1;
            }
        }

        Debug.LogException(ExtensionMethods.ToException("Could calculate target ammo slot"));
        return 1;
    }

    private void UpdateAmmoCountText()
    {
        var newText = AmmoCount.ToString();
        // An unchanged value skips the punch. DOKill(true) completes a running punch before a new
        // one starts.
        if (string.Equals(newText, ammoCountMesh.text)) return;
        ammoCountMesh.SetText(newText);
        ammoCountMesh.transform.DOKill(true);
        ammoCountMesh.transform.DOPunchScale(Vector3.one * 0.2f, 0.5f, 10);
    }

    public BubbleGridObj TakeLoadedBubble()
    {
        // Removes entry 0, shifting the rest down, and keeps input off until a reload.
        DisableInputUntilReload("TakeLoadedBubble");
        var firstBubble = ammoMagazine[0];
        ammoMagazine.RemoveAt(0);
        return firstBubble;
    }

    public bool MagContainsPowerup()
    {
        return ammoMagazine.ContainsType(typeof(Powerup));
    }

    public bool PowerupIsLoaded()
    {
        return ammoMagazine[0].IsSameOrSubclassOf<Powerup>();
    }

    /// <summary>
    /// At level end, each magazine bubble is flung out 0.01 s apart. Then each remaining stash
    /// entry is spawned as a random default colour, or with a 1-in-1000 chance from
    /// Random.Range(0,1000) as an easter-egg bubble, removed from the stash and flung. Finally it
    /// waits 2.1 s for the score particles.
    /// </summary>
    public IEnumerator ShootOutRemainingBubbles()
    {
        WaitForSeconds waitTime = new WaitForSeconds(0.01f);
        for (int i = 0; i < ammoMagazine.Count; i++)
        {
            // The slot is cleared even when its magazine entry is null.
            ammoSlots[i].SetHasBubble(false);
            if (ammoMagazine[i] == null) continue;
            ammoMagazine[i].ShootAwayGridObjectAtEndOfLevel(1f);
            yield return waitTime;
        }
        ammoMagazine.Clear();
        UpdateAmmoCountText();

        while (!ammoStash.IsEmpty)
        {
            System.Type typeToRequest;
            if(Random.Range(0, 1000) == 0)
            {
                typeToRequest = typeof(EastereggBubble);
            }
            else
            {
                typeToRequest = Lordarex.Utils.defaultBubbleTypes.GetRandomItem();
            }
            BubbleGridObj bubble = PoolManager.pm.RequestFromPool(typeToRequest, ammoSlots[0].transform.position, true) as BubbleGridObj;
            ammoStash.RemoveFirst();
            UpdateAmmoCountText();
            bubble.ShootAwayGridObjectAtEndOfLevel(1f);
            yield return waitTime;
        }

        float maxScoreParticleTime = 1.1f;
        yield return new WaitForSeconds(1f+ maxScoreParticleTime);
    }

    public void ShakeLoadedPowerup()
    {
        BubbleGridObj powerupBubble = null;
        for (int i = 0; i < ammoMagazine.Count; i++)
        {
            if (ammoMagazine[i].IsSameOrSubclassOf<Powerup>())
            {
                powerupBubble = ammoMagazine[i];
                break;
            }
        }

        if (powerupBubble == null) { Debug.LogException(ExtensionMethods.ToException("Couldn't find powerup in magazine")); return; }

        // Completes any tweens targeting the bubble, then punches its sprite left or right at
        // random for 0.3 to 0.5 s.
        powerupBubble.DOKill(true);
        var time = UnityEngine.Random.Range(.3f, .5f);
        var strength = Vector3.right * 0.2f * Lordarex.Utils.GetRandomPosOrNeg();
        powerupBubble.spriteTrans.DOPunchPosition(strength, time, 10, 1f, false);
    }

    public void DisableInputUntilReload(string id)
    {
        PlayerController.DisableInput(id);
        // Every call adds its id, including duplicates, and EnableInputs re-enables each entry.
        disabledInputsUntilReload.Add(id);
        inputisDisabledUntilReload = true;
    }
    private void EnableInputs()
    {
        // Re-enables each recorded id in the order it was disabled, then clears the record and the
        // flag.
        for (int i = 0; i < disabledInputsUntilReload.Count; i++)
        {
            PlayerController.EnableInput(disabledInputsUntilReload[i]);
        }
        disabledInputsUntilReload.Clear();
        inputisDisabledUntilReload = false;
    }
}
