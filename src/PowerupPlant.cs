/*
 * Drives a plant that fills with mana from popped or dropped bubbles and magazine deposits and,
 * once full, holds a ready powerup. Mana is tracked twice: manaAmount rises as soon as a drop is
 * spawned, while manaAmountVisual and the plant size follow when that drop lands. Once the seed
 * has grown, the first visual rise pulls a sleeping powerup of the session's type from the pool,
 * which then scales with fill and wakes at full visual mana. Splash and charge sounds are
 * throttled by counters tied to drops in flight. The object starts inactive: SetActiveThisSession
 * enables it, and OnRemoveLevel pools the powerup and disables it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PowerupPlant : MonoBehaviour {
    /// <summary>
    /// Each popped or dropped bubble adds 1, so 100 of them fill the plant.
    /// </summary>
    private const float ManaFromGrid = 1f;
    public const float ManaRequiredToGetPowerUp = 100f;
    private const float ManaFromMagazine = 20f;

    public static PowerupPlant pp;

    public ParticleSystem grassParticle, manaDrop, manaReject;
    public Transform powerupParent;

    [Header("Animation")]
    public Transform sprites;
    public Animator animator;
    public GameObject[] leaves;
    [HideInInspector]
    public bool isPlayingLeavesInAnim;
    public bool isPlayingLeavesOutAnim;

    [Header("Audio")]
    public SoundEffect manaSplashSE;
    public SoundEffect chargeSE;
    public SoundEffect fullyChargedSE;
    public SoundQue powerUpWakeSQ;
    public SoundQue powerUpLoadSQ;


    [HideInInspector]
    public Powerup powerup;


    private Type activePowerup;

    private float manaAmount; // How much the plant has been watered
    private float manaAmountVisual; // How much of the plant's mana is visible (as the mana can go from 0-100 before the visual system has caught up)
    private bool hasSeed;
    /// <summary>
    /// Drops emitted but not yet landed; the charge sound starts and stops on this count.
    /// </summary>
    private int currentAmountOfManaParticles;
    /// <summary>
    /// Pending splash plays: ManaSplashSound sets it to 1, and each landing adds one more, up to
    /// 16.
    /// </summary>
    private int splashCounter;

    private float plantSize; // Used to tween the plant's size (an animation is ongoing anyway)
    private Tween plantSizeTween;
    private Coroutine chargeRoutine;
    private bool isPlayingChargeSound;
    private PoolableAudioSource chargeAS;

    public bool HasPowerup {
        get {
            return powerup != null;
        }
    }

    void Awake() {
        pp = this;
        // The plant stays hidden until SetActiveThisSession enables it, which is also when
        // OnEnable subscribes to level removal.
        gameObject.SetActive(false);
    }

    void OnEnable() {
        BoardManager.bm.Puzzle.RemoveLevelMethods += OnRemoveLevel;
    }

    void OnDisable() {
        StopAllCoroutines();
        // The stopped drop and sound coroutines no longer count down their counters.
        splashCounter = 0;
        currentAmountOfManaParticles = 0;
        isPlayingChargeSound = false;
        BoardManager.bm.Puzzle.RemoveLevelMethods -= OnRemoveLevel;
    }

    public void SetActiveThisSession(Type activePowerup) {
        gameObject.SetActive(true);
        this.activePowerup = activePowerup;

        // Mana is not reset while the current level is completed, because ResetManaAmount returns
        // early in that case.
        ResetManaAmount();
    }

    public void GrowFromSeed() {
        hasSeed = true;

        animator.SetTrigger("PlantIn");

        // Mana gathered before the seed grew was only stored; passing it to IncreaseManaVisual
        // shows it at once.
        if (manaAmount <= 0) {
            UpdatePlantSize();
        } else {
            IncreaseManaVisual(manaAmount);
        }

        // The watering can appears 0.6 seconds later when it is unlocked or has unlimited charges.
        if (PlayerDataManager.pdm.playerData.IsWateringCanUnlocked() || WateringCan.wc.UnlimitedCharges) {
            WateringCan.wc.SetActive(true, delay : 0.6f);
        }
    }

    /* Mana */

    public void BubblePoppedOrDropped(Vector2 worldPosition, Color color) {
        // An inactive plant ignores pops, so no mana is gathered then.
        if (!gameObject.activeSelf) {return;}

        StartCoroutine(SpawnManaParticle(worldPosition, color, ManaFromGrid));
    }

    /// <summary>
    /// Returns the current power up amount
    /// </summary>
    public float IncreaseMana(float amountToIncrease) {
        // A full plant returns 100 unchanged; otherwise the sum is clamped, e.g. 95 plus 10 gives
        // 100.
        if (HasFullMana()) {return ManaRequiredToGetPowerUp;}

        manaAmount = Mathf.Clamp(manaAmount + amountToIncrease, 0f, ManaRequiredToGetPowerUp);

        return manaAmount;
    }

    public void IncreaseManaVisual(float newVisualManaAmount) {
        // Before the seed has grown the mana is only stored; GrowFromSeed shows it.
        if (HasFullManaVisually() || !hasSeed) {return;}
        // Visual mana may not pass real mana: for example a drop spawned at a total of 50 that
        // lands after a reset to 0 is ignored.
        if (manaAmount < newVisualManaAmount) {return;}

        manaAmountVisual = Mathf.Clamp(newVisualManaAmount, 0f, ManaRequiredToGetPowerUp);

        // The first visual rise creates the powerup at powerupParent with its collider off and
        // asleep, so it cannot be hit while growing.
        if (hasSeed && powerup == null) {
            powerup = (Powerup)PoolManager.pm.RequestFromPool(activePowerup, powerupParent.position, true);
            powerup.transform.parent = powerupParent;

            powerup.GetComponent<Collider2D>().enabled = false;
            powerup.SetMood(Powerup.Mood.Asleep);
        }

        // Below full the powerup grows and the charge sound may start; reaching full plays the
        // wake animation instead.
        if (!HasFullManaVisually()) {
            ScalePowerup();
            PlayChargeSound();
        } else {
            StartLeavesInAnim();
        }

        if (this.gameObject.activeSelf) {UpdatePlantSize();}
    }

    private void ScalePowerup() {
        if (powerup == null) {return;}
        powerup.transform.DOKill();
        // Scale follows real mana, not visual mana, and the running scale tween is killed so only
        // the latest target is kept.
        float fill = (manaAmount/ManaRequiredToGetPowerUp).Remap01(0.5f, 0.8f);

        powerup.transform.DOScale(Vector3.one * fill, 0.5f).SetEase(Ease.OutCubic);
    }

    /// <summary>
    /// Resets the plant back to 0 
    /// </summary>
    private void ResetManaAmount() {
        if (GameMode.gm != null && GameMode.gm.IsLevelCompleted()) {return;}
        manaAmount = 0f;
        manaAmountVisual = 0f;
        // Only the reference is cleared and the object is not pooled; TakePowerupFromPlant has
        // already handed it to its caller, and OnRemoveLevel pools it first.
        this.powerup = null;
        UpdatePlantSize();
    }

    /* Animations */

    public void ShakePlant() {
        // Completing the previous shake first keeps the sprites from being left at a partly shaken
        // scale.
        sprites.DOKill(true);
        sprites.DOShakeScale(0.5f, 0.1f, 10, 90, true);
    }

    public Powerup TakePowerupFromPlant() {
        // The field is copied first because ResetManaAmount clears it.
        Powerup powerup = this.powerup;

        SoundEffectManager.sem.PlaySound(powerUpLoadSQ);

        ResetManaAmount();

        return powerup;
    }

    public IEnumerator DepositBubbleFromMag() {

        // The magazine bubble becomes two drops of 10 mana, 20 in total; the first runs alongside,
        // and only the second is awaited, so this ends when the second lands.
        BubbleGridObj takenBubble = Slingshot.ss.TakeLoadedBubble();
        takenBubble.StartPopAnimation();

        StartCoroutine(SpawnManaParticle(takenBubble.transform.position, takenBubble.mainColor, 10f));
        yield return StartCoroutine(SpawnManaParticle(takenBubble.transform.position, takenBubble.mainColor, 10f));
    }

    /// <summary>
    /// Spawns a water drop
    /// </summary>
    /// <param name="worldPosition">Where to spawn the mana</param>
    /// <param name="color">Which color the mana should have</param>
    /// <param name="manaAmountToIncrease">How much mana the drop contains when it splashes in the plant</param>
    /// <returns></returns>
    private IEnumerator SpawnManaParticle(Vector2 worldPosition, Color color, float manaAmountToIncrease) {

        // Mana is counted at spawn, so HasFullMana can be true while drops are still falling; the
        // total is carried to the landing.
        float newTotal = IncreaseMana(manaAmountToIncrease);

        manaDrop.transform.position = worldPosition;
        ParticleSystem.MainModule newMain = manaDrop.main;
        newMain.startColor = color;
        manaDrop.Emit(1);

        currentAmountOfManaParticles++;

        yield return new WaitForSeconds(newMain.startLifetime.constantMax); // Waits until the particle collides with the soil

        newMain = manaReject.main;
        newMain.startColor = color;
        manaReject.Emit(1);

        // While a splash loop runs, each landing queues one more play, capped at 16; with no loop
        // running (counter 0) a new loop starts.
        if (splashCounter > 0 && splashCounter < 16) {
            splashCounter++;
        } else

        if (splashCounter < 1) {
            StartCoroutine(ManaSplashSound());
        }


        // The visual total is the one captured at spawn, not the current manaAmount.
        IncreaseManaVisual(newTotal);
        currentAmountOfManaParticles--;
    }

    /// <summary>
    /// Controls whether the sound should be played based on a counter
    /// </summary>
    private IEnumerator ManaSplashSound() {

        splashCounter = 1;

        while (splashCounter > 0) {
            SoundEffectManager.sem.PlaySound(manaSplashSE);
            // Plays are spaced by 0.46 of the clip length, so consecutive splashes overlap.
            yield return new WaitForSeconds(manaSplashSE.clip.length * 0.46f);
            splashCounter--;
        }
    }

    public void OnRemoveLevel() {
        if (powerup != null) {
            // The powerup goes back to the pool before ResetManaAmount drops the reference to it.
            PoolManager.pm.PoolObject(powerup);
        }
        ResetManaAmount();
        // Disabling runs OnDisable, which clears the drop and splash counters and unsubscribes
        // from level removal.
        gameObject.SetActive(false);
        hasSeed = false;
    }

    public IEnumerator WaterToFull() {
        float manaBeforeRecharge = manaAmount;
        // The plant is filled to 100 and shown full before the reload animations.
        IncreaseMana(ManaRequiredToGetPowerUp);

        IncreaseManaVisual(ManaRequiredToGetPowerUp);

        yield return StartCoroutine(CycleManager.cm.ReloadAnimations());

        Slingshot.ss.Reload();
        // Mana held before the refill is added back half a second after the reload, e.g. 40 is
        // added again; an empty plant has nothing to restore.
        if (manaBeforeRecharge <= 0) {yield break;}

        yield return new WaitForSeconds(0.5f);

        IncreaseMana(manaBeforeRecharge);
        IncreaseManaVisual(manaBeforeRecharge);
    }

    /// <summary>
    /// Makes the plant bigger as it is watered
    /// </summary>
    private void UpdatePlantSize() {
        // Fill runs from 0 to 1, e.g. 25 mana gives 0.25.
        float fill = manaAmount/ManaRequiredToGetPowerUp;

        plantSizeTween.Kill();
        // SetSpeedBased makes the 1 a rate of one unit per second, so a change from 0.25 to 0.5
        // takes a quarter of a second.
        plantSizeTween = DOTween.To(() => plantSize, x => plantSize = x, fill, 1f).SetSpeedBased().OnUpdate(SetPlantSize);
    }

    private void SetPlantSize() {
        // The tween can keep running while the plant is inactive; the animator is only updated
        // while it is active.
        if (!this.gameObject.activeSelf) {return;}
        animator.SetFloat("FillAmount", plantSize);
    }

    private void PlayChargeSound() {
        // The charge sound starts only with at least 15 drops in flight and none already playing.
        if (!isPlayingChargeSound && currentAmountOfManaParticles >= 15) {
            isPlayingChargeSound = true;
            chargeRoutine = StartCoroutine(ChargeSound());
        }
    }

    private IEnumerator ChargeSound() {
        chargeAS = PoolManager.pm.RequestFromPool<PoolableAudioSource>(this.transform.position, true);

        // The start point comes from Remap applied to mana's 0 to 100 range and a target range of
        // 0 to 0.65 of the clip length.
        float playbackPos = manaAmount.Remap(0f, ManaRequiredToGetPowerUp, 0f, chargeSE.clip.length * 0.65f);
        chargeAS.pSource.time = playbackPos;

        chargeAS.Play(chargeSE);

        StartCoroutine(CheckIfStopChargeSound());

        // Without an earlier stop, the flag clears 1.1 clip lengths after playback starts.
        yield return new WaitForSeconds(chargeSE.clip.length * 1.1f);

        isPlayingChargeSound = false;

    }

    private IEnumerator CheckIfStopChargeSound() {
        // After 0.22 seconds the drop count is polled every 0.16 seconds; at one drop or fewer the
        // sound fades over 0.25 seconds and ChargeSound is stopped.
        yield return new WaitForSeconds(0.22f);
        while (isPlayingChargeSound) {
            if (currentAmountOfManaParticles <= 1) { // Assuming one extra to shut of the charge sound when the last manadrop hits the pond.
                chargeAS.pSource.DOFade(0, 0.25f);
                yield return new WaitForSeconds(0.25f);
                StopCoroutine(chargeRoutine);
                isPlayingChargeSound = false;
                break;
            }
                yield return new WaitForSeconds(0.16f);
        }
    }

    public void StartLeavesInAnim() {
        isPlayingLeavesInAnim = true;
        // Only called after the powerup exists, which needs the seed grown.
        powerup.transform.DOKill();
        powerup.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutCubic);

        grassParticle.Play();
        powerup.SetMood(Powerup.Mood.Happy);
        animator.SetTrigger("LeavesIn");
        SoundEffectManager.sem.PlaySound(powerUpWakeSQ);
        SoundEffectManager.sem.PlaySound(fullyChargedSE);
    }

    public void StartLeavesOutAnim() {
        isPlayingLeavesOutAnim = true;
        animator.SetTrigger("LeavesOut");
    }

    public bool HasFullMana() {
        return manaAmount >= ManaRequiredToGetPowerUp;
    }

    public bool HasFullManaVisually() {
        return manaAmountVisual >= ManaRequiredToGetPowerUp;
    }

}
