using Lordarex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slot of the prize wheel. SpinWheelUI fills it from its sheet and grants its reward when the
/// wheel stops on it.
/// </summary>
public class SpinWheelReward : MonoBehaviour
{
    public Image icon;
    public TMP_Text amountText;

    [HideInInspector]
    public Reward reward;

    public void SetValues(Reward reward, Sprite sprite)
    {
        this.reward = reward;

        icon.sprite = sprite;
        icon.SetNativeSize();
        amountText.SetText(reward.amount.ToString());
    }
}
