/*
 * Runs the coin HUD: a coin counter, plus a coin bag button whose text and sprite follow the coins
 * stored in the bag. Show and Hide count callers by id. The HUD appears and subscribes to coin
 * changes when the first id is added, and it hides and unsubscribes when the last id is removed.
 * During level completion, ConvertStarToCoins adds one star's worth of coins per new star and
 * remembers the bag amount from before the first star. CompleteBagFill later compares against that
 * amount to shake the button and to open the coin bag popup when a threshold was crossed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;
using TMPro;
using DG.Tweening;

public class CoinsUI : MonoBehaviour {

    public static CoinsUI cui;

    public UIButton coinbagButton;
    public CoinText coinText;
    public Image coinBagImage;
    public TMP_Text coinBagText;
    public ParticleSystem coinbagParticle;
    public ParticleSystem coinbagRejectParticle;
    public CoinbagTextChange coinbagTextChange;

    [Header("Project")]
	public Sprite coinbagClosedSprite;
	public Sprite coinbagOpenedSprite;
	public Sprite coinbagFullSprite;

    /// <summary>
    /// The UIElement on the same GameObject. Its name and category are what UIManager uses to show
    /// and hide the HUD.
    /// </summary>
    UIElement element;

    void Awake()
    {
        cui = this;
        element = GetComponent<UIElement>();
    }

    /// <summary>
    /// While true, pressing the coin bag button does nothing. LevelCompleteUI sets it for its star
    /// animation, and a full Hide clears it.
    /// </summary>
    public bool IsFillingBag { get; set; }
    
    /// <summary>
    /// Ids of the callers that currently want the HUD. A duplicate id is ignored by Show.
    /// </summary>
    HashSet<string> currentlyShowing = new HashSet<string>();

    /// <summary>
    /// The bag amount from before the current run of star conversions. -1 means no conversion has
    /// happened since the last full hide.
    /// </summary>
    int amountBeforeChange = -1;

    public void Show(string id)
    {
        // Only the first id shows the HUD and subscribes, so OnCoinsChanged is not added twice.
        if (!currentlyShowing.Add(id)) return;

        if (currentlyShowing.Count == 1)
        {
            UIManager.ShowUiElement(element.elementName, element.elementCategory);

            CoinManager.OnCoinsChangedMethods += OnCoinsChanged;

            coinText.SetCoins(CoinManager.GetAmountOfCoins(), false, false);

            if (PlayerDataManager.pdm.playerData.IsCoinBagUnlocked())
            {
                coinbagButton.gameObject.SetActive(true);
                UpdateCoinBagButton();
            }
            else
            {
                coinbagButton.gameObject.SetActive(false);
            }
        }
    }

    public void Hide(string id)
    {
        // Removing an id that is not in the set does nothing to the set, but the HUD still hides
        // if the set is empty.
        currentlyShowing.Remove(id);

        if (currentlyShowing.Count == 0)
        {
            amountBeforeChange = -1;
            IsFillingBag = false;
            coinbagTextChange.Hide();
            UIManager.HideUiElement(element.elementName, element.elementCategory);

            CoinManager.OnCoinsChangedMethods -= OnCoinsChanged;
        }
    }
    
    public void UpdateCoinBagButton()
    {
        int coinsInBag = PlayerDataManager.pdm.playerData.coinsInBag;

        // At any count other than FullWithBonus, the text reads as the amount over Full. At
        // exactly FullWithBonus, only the amount is shown.
        if (coinsInBag != CoinbagManager.cm.FullWithBonus)
        {
            coinBagText.SetText("{0}<sub>/{1}</sub>", coinsInBag, CoinbagManager.cm.Full);
        }
        else
        {
            coinBagText.SetText("{0}", coinsInBag);
        }
        
        // Uses the same thresholds that CoinbagUI.Show uses to choose its layouts.
        if (coinsInBag < CoinbagManager.cm.Claimable)
        {
            coinBagImage.sprite = coinbagClosedSprite;
        }
        else if (coinsInBag < CoinbagManager.cm.Full)
        {
            coinBagImage.sprite = coinbagOpenedSprite;
        }
        else
        {
            coinBagImage.sprite = coinbagFullSprite;
        }
    }

    void OnCoinsChanged(int totalAmount)
    {
        bool arePopsAllowed = true;
        // Pops are turned off while the store or the coin bag popup is open.
        if (StoreUI.sui.isShowing) arePopsAllowed = false;
        if (CoinbagUI.cb.isShowing) arePopsAllowed = false;

        coinText.SetCoins(totalAmount, true, arePopsAllowed);
    }

    public void OnPressCoinButton()
    {
        StoreUI.sui.Show();
    }

    public void OnPressCoinbagButton()
    {
        if (IsFillingBag)
        {
            return;
        }
        CoinbagUI.cb.Show();
    }

    public bool ShouldIncreaseCoins()
    {
        return PlayerDataManager.pdm.playerData.coinsInBag < CoinbagManager.cm.FullWithBonus;
    }

    public void ConvertStarToCoins(Vector3 worldPos)
    {
        coinbagParticle.transform.position = worldPos;
        coinbagParticle.Play();

        // The starting amount is recorded once per run, so several stars all compare against the
        // value from before the first star.
        if (amountBeforeChange == -1)
        {
            amountBeforeChange = PlayerDataManager.pdm.playerData.coinsInBag;
        }

        // Coins stop being added once the bag reaches FullWithBonus, but the particle still plays.
        if (ShouldIncreaseCoins())
        {
            PlayerDataManager.pdm.SaveCoinsInBagChange(CoinbagManager.oneStarWorthOfCoins);
        }

        // The bag text updates after the particle's maximum start lifetime has passed.
        StartCoroutine(UpdateBagAfterDuration(coinbagParticle.main.startLifetime.constantMax));
    }

    IEnumerator UpdateBagAfterDuration(float time)
    {
        yield return new WaitForSeconds(time);

        if (!ShouldIncreaseCoins())
        {
            coinbagRejectParticle.Play();
        }

        // ShouldIncreaseCoins is read again after the wait, so a star whose coins were not added
        // is shown as rejected.
        coinbagTextChange.Increase(CoinbagManager.oneStarWorthOfCoins, ShouldIncreaseCoins());
    }

    /// <summary>
    /// Returns the animation length so that LevelCompleteUI can wait for it.
    /// </summary>
    public float CompleteBagFill()
    {
        StartCoroutine(CompleteBagFillIEnumerator(0.5f));

        return 0.5f;
    }

    IEnumerator CompleteBagFillIEnumerator(float time)
    {
        coinbagTextChange.GoDown(time);

        yield return new WaitForSeconds(time);

        coinBagImage.transform.DOKill(true);
        coinBagImage.transform.DOShakeScale(0.5f, 0.2f, 10, 90, true);

        coinBagText.transform.DOKill(true);
        coinBagText.transform.DOShakeScale(0.5f, 0.2f, 10, 90, true);

        int coinsInBag = PlayerDataManager.pdm.playerData.coinsInBag;
        // If the bag is unchanged since before the first star, only the shake plays.
        if (amountBeforeChange == coinsInBag) yield break;

        SoundEffectManager.sem.PlaySound(CoinbagUI.cb.rattleSQ);

        UpdateCoinBagButton();
        // The popup opens with its transition only when Claimable or Full was crossed. For
        // example, going from 280 to 320 coins with Full at 300 animates from open to full.
        if (amountBeforeChange < CoinbagManager.cm.Full && coinsInBag >= CoinbagManager.cm.Full ||
            amountBeforeChange < CoinbagManager.cm.Claimable && coinsInBag >= CoinbagManager.cm.Claimable)
        {
            CoinbagUI.cb.ShouldAnimate = true;
            CoinbagUI.cb.Show();
        }
    }
}
