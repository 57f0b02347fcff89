using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows what the match won; its continue button ends the match.
/// </summary>
public class RewardScreen : MonoBehaviour
{
	[ SerializeField ] Text wonText;
	[ SerializeField ] CanvasGroup group;

	public void InitPresentation( MatchRewardTier tier, MatchRewardsCard.Reward reward )
	{
		wonText.text = tier + ( reward != null ? ": " + reward.Coins + " coins" : "" );
		group.alpha = 0f;
	}

	public void StartPresentation()
	{
		group.alpha = 1f;
	}

	public void OnContinue()
	{
		SingletonBehaviour< AlphaMatch >.Instance.QuitMatch();
	}
}
