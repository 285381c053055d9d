/*
 * Converts a reward-type name to its RewardType value, logging an exception and returning
 * RewardType.none when the name is null, empty or unmatched.
 */
using System;
using UnityEngine;

public static class RewardParser
{
	public static RewardType GetRewardType(string rewardType)
	{
		if (string.IsNullOrEmpty(rewardType)) {
			Debug.LogException("RewardType is wrong. It is currently null or empty".ToException());
			return RewardType.none;
		}

		var enumNames = Enum.GetNames(typeof(RewardType));
		for (int i = 0; i < enumNames.Length; i++) {
			if (string.Equals(rewardType, enumNames[i])) {
				// Casting the name's index assumes members are numbered 0, 1, 2 in order.
				return (RewardType)i;
			}
		}

		Debug.LogException(("Reward is wrong. Is currently: " + rewardType).ToException());
		return RewardType.none;
	}
}
