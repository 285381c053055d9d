/*
 * Drives the coin bag popup, which has three layouts chosen by comparing the coins in the bag with
 * CoinbagManager's Claimable and Full thresholds. Show picks a previous and a current layout. With
 * ShouldAnimate set, it plays a transition from the previous layout to the current one and grants
 * the fill bonus when the bag is full; otherwise it shows the current layout at once. Buying goes
 * through Purchaser events that are subscribed for each purchase. A processed purchase animates
 * the bag to the closed layout and hides the popup, and Hide unsubscribes and resets both flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Lordarex;
using TMPro;
using DG.Tweening;

public class CoinbagUI : UIElement
{
    public static CoinbagUI cb;

    public CoinbagLayout closedLayout;
    public CoinbagLayout openLayout;
    public CoinbagFullLayout fullLayout;

    public Button closeButton;
    public ParticleSystem purchaseParticle;
    public ParticleSystem confettiParticle;

    [Header("Sound")]
    public SoundQue rattleSQ;
    public SoundQue changeStateSQ;
    public SoundEffect coinBonusSE;

    /// <summary>
    /// Both are set by Show. previousLayout is only displayed during the animated transition.
    /// </summary>
    CoinbagLayout currentLayout;
    CoinbagLayout previousLayout;

    bool shouldAnimate = false;
    /// <summary>
    /// Set this before Show to play the transition. Hide resets it, so later openings show the
    /// layout without animating.
    /// </summary>
    public bool ShouldAnimate { set { shouldAnimate = value; } }

    /// <summary>
    /// Blocks a second purchase while one is pending. It is cleared by a failed purchase or by
    /// Hide.
    /// </summary>
    bool startedPurchase = false;

    void Awake()
    {
        cb = this;
    }

    int GetCoinsInBag()
    {
        return PlayerDataManager.pdm.playerData.coinsInBag;
    }

    // Use this for initialization
    void Start()
    {
        closedLayout.Initialize();
        openLayout.Initialize();
        fullLayout.Initialize();

        closedLayout.Hide();
        openLayout.Hide();
        fullLayout.Hide();
    }

    [ContextMenu("Show")]
    public override void Show()
    {
        base.Show();

        // Completing any running tween on the close button first keeps it from overriding the
        // scale set further down.
        closeButton.transform.DOKill(true);
        if (previousLayout != null) previousLayout.Hide();
        if (currentLayout != null) currentLayout.Hide();

        int coinsInBag = GetCoinsInBag();
        // Below Claimable the bag is closed. From Claimable up to just below Full it is open,
        // entered from the closed layout. At Full or above it is full, entered from the open
        // layout. For example, with Claimable 100 and Full 300, a bag holding 250 coins picks
        // openLayout.
        if (coinsInBag < CoinbagManager.cm.Claimable)
        {
            previousLayout = closedLayout;
            currentLayout = closedLayout;
        }
        else if (coinsInBag < CoinbagManager.cm.Full)
        {
            previousLayout = closedLayout;
            currentLayout = openLayout;
        }
        else
        {
            previousLayout = openLayout;
            currentLayout = fullLayout;
        }

        if (shouldAnimate)
        {
            StartCoroutine(ChangeStateAnim());
        }
        else
        {
            closeButton.transform.localScale = Vector3.one;
            currentLayout.Show();
            StartCoroutine(Utils.ExecuteAfterDelay(0.12f, currentLayout.Rattle));
        }
    }

    IEnumerator ChangeStateAnim()
    {
        // The close button stays at zero scale until the last step scales it back in.
        closeButton.transform.localScale = Vector3.zero;

        previousLayout.Show();
        yield return new WaitForSeconds(0.12f);
        previousLayout.Rattle();
        yield return new WaitForSeconds(0.58f);

        yield return StartCoroutine(previousLayout.AnimateOutTransforms(0.5f));
        previousLayout.Hide();

        currentLayout.Show();
        currentLayout.DisableUIButtonsToAnimateInLater();

        yield return StartCoroutine(currentLayout.AnimateInCoinBag(true));

        // Only the full layout grants the bonus, and the bonus is granted before that layout's
        // transforms animate in.
        if (currentLayout == fullLayout)
        {
            yield return StartCoroutine(GiveCoinbagBonus());
        }

        yield return StartCoroutine(currentLayout.AnimateInTransforms());

        Debug.Log("animate in closeButton - coinbag UI");
        yield return closeButton.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack).WaitForCompletion();
    }

    IEnumerator GiveCoinbagBonus()
    {
        // The bonus tops the bag up to FullWithBonus. For example, 300 coins in the bag with
        // FullWithBonus at 360 gives 60, which is counted up on screen and then saved.
        int fillBonusAmount = CoinbagManager.cm.FullWithBonus - PlayerDataManager.pdm.playerData.coinsInBag;
        yield return StartCoroutine(fullLayout.IncrementText(fillBonusAmount));

        PlayerDataManager.pdm.SaveCoinsInBagChange(fillBonusAmount);
        CoinsUI.cui.UpdateCoinBagButton();
    }

    public void OnPressPurchaseBag(PurchaseButton purchaseButton)
    {
        if (startedPurchase) return;

        // Uses the same Claimable threshold as Show, so a bag displayed as closed can't be bought.
        if (GetCoinsInBag() < CoinbagManager.cm.Claimable)
        {
            Debug.LogException("Coinbag is closed, but player is trying to buy.".ToException());
            return;
        }

        startedPurchase = true;
        // Handlers are added per purchase and removed in Hide or when the purchase fails.
        Purchaser.OnProcessedPurchaseMethods += Purchaser_OnProcessedPurchase;
        Purchaser.OnPurchaseFailedMethods += Purchaser_OnPurchaseFailed;
        Purchaser.p.PurchaseCoins(purchaseButton);
    }

    private void Purchaser_OnPurchaseFailed()
    {
        // Clearing the flag and both handlers lets the player start another purchase.
        startedPurchase = false;
        Purchaser.OnProcessedPurchaseMethods -= Purchaser_OnProcessedPurchase;
        Purchaser.OnPurchaseFailedMethods -= Purchaser_OnPurchaseFailed;
    }

    void Purchaser_OnProcessedPurchase()
    {
        purchaseParticle.Play();
        // Runs only after Purchaser reports success. The bag button is refreshed from saved data
        // before the popup animates to the closed layout.
        currentLayout.Rattle();

        SoundEffectManager.sem.PlaySound(StoreUI.sui.getCoinsSound);

        CoinsUI.cui.UpdateCoinBagButton();

        StartCoroutine(AnimateToEmpty());
    }

    IEnumerator AnimateToEmpty()
    {
        // The one-second wait lets the purchase particle and the rattle play before the layout
        // animates out.
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(currentLayout.AnimateOutTransforms(0.5f));
        currentLayout.Hide();

        // After a purchase the closed layout is always used, whatever the bag count now reads.
        currentLayout = closedLayout;

        currentLayout.Show();
        currentLayout.DisableUIButtonsToAnimateInLater();
        yield return StartCoroutine(currentLayout.AnimateInCoinBag(false));

        // Hide also removes the purchase handlers and clears startedPurchase.
        Hide();
    }

    public override void Hide()
    {
        base.Hide();

        // The handlers are removed whether or not a purchase was started, which covers a popup
        // that is closed while a purchase is pending.
        Purchaser.OnProcessedPurchaseMethods -= Purchaser_OnProcessedPurchase;
        Purchaser.OnPurchaseFailedMethods -= Purchaser_OnPurchaseFailed;

        shouldAnimate = false;
        startedPurchase = false;
    }
}
