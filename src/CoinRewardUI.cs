/*
 * Shows a coin reward popup. Callers set an id and an amount, and then Show credits the coins
 * through CoinManager, displays the amount and closes itself after two seconds. Hide resets both
 * fields, so each showing needs fresh SetId and SetAmount calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lordarex;
using TMPro;

public class CoinRewardUI : UIElement
{
    public static CoinRewardUI crui;

    public TMP_Text coinAmountText;

    string id;
    /// <summary>
    /// -1 marks an unset amount. Show refuses to run while the field holds it, so a reward of
    /// exactly -1 can never be shown.
    /// </summary>
    int amount = -1;

    void Awake()
    {
        crui = this;
    }

    public void SetId(string id) { this.id = id; }
    public void SetAmount(int amount) { this.amount = amount; }

    public override void Show()
    {
        if (string.IsNullOrEmpty(id))
        {
            Debug.LogException("Id was not set in CoinRewardUI".ToException());
            return;
        }

        if (amount == -1)
        {
            Debug.LogException("Amount was not set in CoinRewardUI".ToException());
            return;
        }
        base.Show();

        CoinManager.AddOrRemoveCoins(amount, id);
        coinAmountText.SetText(amount.ToString());

        StartCoroutine(CloseAfterDuration());
    }

    IEnumerator CloseAfterDuration()
    {
        yield return new WaitForSeconds(2f);
        // The id is copied before Hide clears it, so the check below still sees the id that was
        // shown.
        string shownId = id;
        Hide();
        if (string.Equals(shownId, "magpie_complete") && BoardManager.bm.IsOnPuzzleBoard)
        {
            ((MagpieMode)GameMode.gm).ClickedNewPowerup();
        }
    }

    public override void Hide()
    {
        base.Hide();
        id = string.Empty;
        amount = -1;
    }
}
