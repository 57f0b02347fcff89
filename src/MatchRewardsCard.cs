public enum MatchRewardTier
{
	None,
	Bronze,
	Silver,
	Gold
}

public class MatchRewardsCard
{
	public class Reward
	{
		public int Coins;
	}

	/// <summary>
	/// Reached when the match's total is at least Score.
	/// </summary>
	public class Threshold
	{
		public int Score;
		public MatchRewardTier Tier;
		public Reward Reward;
	}
}
