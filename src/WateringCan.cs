using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// The watering can beside the plant. PuzzleController decides on a tap whether it may be used
/// (otherwise it opens the no-cans panel or shakes); Use then spends one saved charge and waters
/// the plant to full. Hidden means scaled to zero with the collider off, so the object stays
/// active and keeps listening for level removal.
/// </summary>
public class WateringCan : MonoBehaviour {
    public static WateringCan wc;

    const float pourAngle = 40f;
    const float pourDuration = 0.6f;

    public TMP_Text chargesText;
    public ParticleSystem waterParticle;
    public SoundQue pourSQ;

    Collider2D coll2D;
    bool isPlayingAnimation;

    public Collider2D Coll2D {
        get { return coll2D; }
    }

    /// <summary>
    /// Set by FreeRechargeLB for its level; cleared when the level is removed.
    /// </summary>
    public bool UnlimitedCharges { get; set; }

    void Awake() {
        wc = this;
        coll2D = GetComponent<Collider2D>();

        transform.localScale = Vector3.zero;
        coll2D.enabled = false;
    }

    void Start() {
        BoardManager.bm.Puzzle.RemoveLevelMethods += OnRemoveLevel;
    }

    /// <summary>
    /// Also true while the slot machine still rolls, as the plant has no seed to water yet.
    /// </summary>
    public bool IsPlayingAnimation() {
        return isPlayingAnimation || SlotMachine.sm.IsRolling;
    }

    public void SetActive(bool active, float delay = 0) {
        transform.DOKill();
        coll2D.enabled = false;

        if (active) {
            UpdateChargesText();
            transform.DOScale(Vector3.one, 0.4f).SetDelay(delay).SetEase(Ease.OutBack).OnComplete(() => coll2D.enabled = true);
        } else {
            transform.DOScale(Vector3.zero, 0.3f).SetDelay(delay).SetEase(Ease.InBack);
        }
    }

    public void UpdateChargesText() {
        if (UnlimitedCharges) {
            chargesText.SetText("∞");
            return;
        }
        // -1 means locked, which shows as no charges.
        int charges = Mathf.Max(0, PlayerDataManager.pdm.playerData.wateringCanCharges);
        chargesText.SetText(charges.ToString());
    }

    public void Shake() {
        transform.DOKill(true);
        transform.DOShakeScale(0.5f, 0.2f, 10, 90, true);
    }

    /// <summary>
    /// Only called by PuzzleController once it has checked the charges, the animation and the
    /// magazine.
    /// </summary>
    public void Use() {
        // ThreeFreeCansLB shows the can even in a level where no powerup grows; then there is no
        // plant to water and no charge is spent.
        if (!PowerupPlant.pp.gameObject.activeInHierarchy) {
            Shake();
            return;
        }

        if (!UnlimitedCharges) {
            PlayerDataManager.pdm.SaveWateringCanChargesChange(-1);
        }
        UpdateChargesText();
        BoardManager.bm.Puzzle.stats.WaterCansUsed++;

        // No shot until the powerup is in the magazine; the reload at the end of WaterToFull turns
        // input back on.
        Slingshot.ss.DisableInputUntilReload("WateringCan");
        StartCoroutine(Pour());
    }

    IEnumerator Pour() {
        // Stays true until the plant has reloaded and got its old mana back, so a second tap
        // cannot water it twice.
        isPlayingAnimation = true;
        transform.DOKill(true);

        SoundEffectManager.sem.PlaySound(pourSQ);
        yield return transform.DOLocalRotate(new Vector3(0, 0, pourAngle), 0.3f, RotateMode.LocalAxisAdd).SetEase(Ease.OutBack).WaitForCompletion();

        waterParticle.Play();
        Coroutine watering = PowerupPlant.pp.StartCoroutine(PowerupPlant.pp.WaterToFull());
        yield return new WaitForSeconds(pourDuration);

        waterParticle.Stop();
        yield return transform.DOLocalRotate(new Vector3(0, 0, -pourAngle), 0.3f, RotateMode.LocalAxisAdd).SetEase(Ease.OutCubic).WaitForCompletion();

        yield return watering;
        isPlayingAnimation = false;
    }

    void OnRemoveLevel() {
        StopAllCoroutines();
        isPlayingAnimation = false;
        UnlimitedCharges = false;

        transform.DOKill();
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.zero;
        coll2D.enabled = false;
        waterParticle.Stop();
    }
}
