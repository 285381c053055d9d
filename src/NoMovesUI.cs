/*
 * Offers extra moves for coins when the player runs out, showing either the price or a localized
 * free label. A successful buy records Buy as the close action and hides the panel, and
 * AmountOfPurchasedBubbles then reports the amount bought. Any other close leaves the action at
 * none and the amount at 0.
 */
using UnityEngine;
using DoozyUI;
using TMPro;

public class NoMovesUI : Lordarex.UIElement {

    public static NoMovesUI nmui;

    public enum CloseAction { none, Buy }
    CloseAction selectedCloseAction;
    public CloseAction SelectedCloseAction { get { return selectedCloseAction; } }
    /// <summary>
    /// The price read in Show is passed to TryBuyItem when buying; it is reset to -1 on Hide.
    /// </summary>
    int price = -1;

    const string coinPurchaseId = "extraMoves";
    public TMP_Text priceText;

    private void Awake()
    {
        nmui = this;
    }

    public override void Show()
    {
        base.Show();
        // The close action is reset on every Show, so a Buy from an earlier showing doesn't carry
        // over.
        selectedCloseAction = CloseAction.none;

        price = CoinPurchaser.cp.GetPrice(coinPurchaseId);
        if (price == 0)
        {
            priceText.SetTextAndAutoSize(LocalizationManager.lm.GetLocalizedText("price_free"));
        }
        else
        {
            priceText.SetTextAndAutoSize(price.ToString());
        }
    }

    public override void Hide()
    {
        price = -1;
        base.Hide();
    }

    public void PressBuyMoves()
    {
        bool bought = CoinPurchaser.cp.TryBuyItem(coinPurchaseId, price);
        if (!bought)
        {
            StoreUI.sui.Show();
            return;
        }

        selectedCloseAction = CloseAction.Buy;
        Hide();
    }

    public int AmountOfPurchasedBubbles
    {
        get
        {
            switch(selectedCloseAction)
            {
                case CloseAction.Buy:
                return CoinPurchaser.cp.GetAmount(coinPurchaseId);
            }

            return 0;
        }
    }
}
