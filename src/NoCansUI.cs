/*
 * Offers a watering-can refill paid in coins, and shows the price when it opens. A successful
 * purchase closes the panel and refreshes the can's charge text; a failed one opens the store.
 */
using UnityEngine;
using DoozyUI;
using TMPro;

public class NoCansUI : Lordarex.UIElement {

    public static NoCansUI ncui;

    const string coinPurchaseId = "wateringCan_refill";
    public TMP_Text priceText;

    private void Awake()
    {
        ncui = this;
    }

    public override void Show()
    {
        base.Show();
        priceText.SetTextAndAutoSize(CoinPurchaser.cp.GetPrice(coinPurchaseId).ToString());
    }

    public void OnPressBuyCans()
    {
        bool bought = CoinPurchaser.cp.TryBuyItem(coinPurchaseId);
        if (bought)
        {
            Hide();
            WateringCan.wc.UpdateChargesText();
        }
        else
        {
            StoreUI.sui.Show();
        }
    }
}
