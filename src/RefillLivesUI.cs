/*
 * Offers a refill of lives to full for coins, with the price shown when it opens. A purchase sets
 * lives to the maximum and closes the panel; a failed purchase opens the store. Closing on the map
 * brings back the world UI that LivesUI hides when it opens this panel.
 */
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RefillLivesUI : Lordarex.UIElement {

    public static RefillLivesUI rlui;

    public TMP_Text priceText;

    const string coinPurchaseId = "lives_full";

    void Awake()
    {
        rlui = this;
    }

    [ContextMenu("Show")]
    public override void Show()
    {
        base.Show();
        priceText.SetTextAndAutoSize(CoinPurchaser.cp.GetPrice(coinPurchaseId).ToString());
    }

    public void PressBuyLives()
    {
        bool bought =  CoinPurchaser.cp.TryBuyItem(coinPurchaseId);
        if (bought)
        {
            LivesManager.lm.SetLives(LivesManager.GetMaxLives());
            OnPressClose();
        }
        else
        {
            StoreUI.sui.Show();
        }
    }

    public void OnPressClose()
    {
        if (BoardManager.bm.IsOnMap)
        {
            WorldDefaultUI.wdui.Show();
        }

        Hide();
    }
}
