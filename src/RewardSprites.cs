/*
 * Asset that maps a reward type and amount to an icon: watering cans use one sprite, and coins
 * pick one of three sprites by amount.
 */
using Lordarex;
using UnityEngine;

[CreateAssetMenu(fileName = "RewardSprites", menuName = "Lordarex/RewardSprites", order = 1000)]
public class RewardSprites : ScriptableObject
{
    [SerializeField] Sprite wateringCanSprite;
    [SerializeField] public Sprite[] coinSprites;

    public Sprite GetSprite(Reward reward)
    {
        // A null reward or an unhandled type is logged as an exception and returns null instead of
        // throwing.
        if (reward == null)
        {
            Debug.LogException("Reward is null".ToException());
            return null;
        }

        return GetSprite(reward.rewardType, reward.amount);
    }
    
    public Sprite GetSprite(RewardType rewardType, int amount)
    {
        if (rewardType == RewardType.none)
        {
            Debug.LogException("Type is invalid".ToException());
            return null;
        }
            
        if (rewardType == RewardType.WateringCan)
            return wateringCanSprite;

        if (rewardType == RewardType.Coin)
        {
            // Thresholds: 15 or more uses index 2, 10 to 14 uses index 1, and anything lower uses
            // index 0. For example, an amount of 12 returns coinSprites[1].
            if (amount >= 15)
                return coinSprites[2];
            if (amount >= 10)
                return coinSprites[1];
            return coinSprites[0];
        }

        Debug.LogException("Type is invalid".ToException());
        return null;
    }
}
