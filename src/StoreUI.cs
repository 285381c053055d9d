/*
 * Coin store screen: on show it sets the coin counter without animation and listens for coin
 * changes until it is hidden. Each change animates the counter and plays the coin particle at the
 * last pressed purchase button.
 */
using Lordarex;
using DG.Tweening;
using DoozyUI;
using UnityEngine;

public class StoreUI : Lordarex.UIElement
{
    public static StoreUI sui;
    
    public ParticleSystem openShopParticle;
    public SoundEffect openShopSound;
    public SoundEffect getCoinsSound;
    public CoinText coinText;

    int coinsOnDisplay;
    Tween textAnim;
    Transform lastUsedStoreButton;

    void Awake()
    {
        sui = this;
    }

    public override void Show()
    {
        base.Show();
        openShopParticle.transform.position = Vector3.zero;
        SoundEffectManager.sem.PlaySound(openShopSound);

        coinText.SetCoins(CoinManager.GetAmountOfCoins(), false, false);
        CoinManager.OnCoinsChangedMethods += OnCoinsChanged;
    }

    public override void Hide()
    {
        base.Hide();
        CoinManager.OnCoinsChangedMethods -= OnCoinsChanged;
    }

    void OnCoinsChanged(int totalAmount)
    {
        coinText.SetCoins(totalAmount, lastUsedStoreButton.position);
    }

    public void OnPressPurchaseButton(PurchaseButton purchaseButton)
    {
        // The button is stored before purchasing so that the coin change callback can place the
        // particle at it.
        lastUsedStoreButton = purchaseButton.transform;
        Purchaser.p.PurchaseCoins(purchaseButton);
    }
}
