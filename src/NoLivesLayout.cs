/*
 * Shows the no-lives panel with the coin price of the lives_full purchase and the time left until
 * the next life, and hides it again.
 */
using Lordarex;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NoLivesLayout : MonoBehaviour
{
    public TMP_Text timerText, priceText;
    const string coinPurchaseId = "lives_full";

    public void ShowLayout()
    {
        gameObject.SetActive(true);
        
        priceText.SetTextAndAutoSize(CoinPurchaser.cp.GetPrice(coinPurchaseId).ToString());
        timerText.SetText(Utils.GetTimerFormatted(LivesManager.lm.GetSecsLeftForNextLife()));
    }

    public void HideLayout()
    {
        gameObject.SetActive(false);
    }
}
