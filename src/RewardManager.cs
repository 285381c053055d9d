/*
 * Decides whether a reward's type is available at the current level and, if not, shows or grants a
 * fallback reward instead.
 */
using UnityEngine;

public static class RewardManager
{
	public static bool IsRewardTypeUnlocked(RewardType rewardType)
	{
		switch (rewardType) {
			case RewardType.Coin:
				return true;
			case RewardType.WateringCan:
				// Watering cans unlock at level 14; types other than Coin and WateringCan are
				// never unlocked.
				return ProgressionManager.pm.GetCurrentLevel() >= 14;
		}

		return false;
	}

	public static void ShowCard(Lordarex.Reward reward, Lordarex.Reward fallbackReward)
	{
		if (IsRewardTypeUnlocked(reward.rewardType)) {
			RewardCardUI.rc.SetReward(reward);
		} else {
			RewardCardUI.rc.SetReward(fallbackReward);
		}

		RewardCardUI.rc.Show();
	}

	public static void GiveReward(Lordarex.Reward reward, Lordarex.Reward fallbackReward)
	{
		Lordarex.Reward rewardToGive = IsRewardTypeUnlocked(reward.rewardType) ? reward : fallbackReward;

		// Other reward types fall through with no effect.
		switch (rewardToGive.rewardType) {
			case RewardType.Coin:
				CoinManager.AddOrRemoveCoins(rewardToGive.amount, rewardToGive.id);
				break;
			case RewardType.WateringCan:
				PlayerDataManager.pdm.SaveWateringCanChargesChange(rewardToGive.amount);
				if (BoardManager.bm.IsOnPuzzleBoard)
					WateringCan.wc.UpdateChargesText();
				break;
		}
	}
}
