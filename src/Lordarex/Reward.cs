/*
 * Holds one reward's id, type and amount as public fields, and ToString formats all three for
 * logging.
 */
using UnityEngine;

namespace Lordarex {
	public class Reward
	{
		public string id;
		public RewardType rewardType;
		public int amount;

		public Reward(string id, RewardType rewardType, int amount)
		{
			this.id = id;
			this.rewardType = rewardType;
			this.amount = amount;
		}

		public override string ToString()
		{
			return string.Format("[Reward] id: {0}, rewardType: {1}, amount: {2}", id, rewardType, amount);
		}
	}


}
