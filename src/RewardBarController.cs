/*
 * Reset takes the match's thresholds and score and empties the bar. Animate then sets the score
 * ticker's target and runs a coroutine that widens the bar over duration seconds, then raises
 * AnimationCompleted with the tier of the last threshold the score meets.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Fills a bar towards the match's total over its reward thresholds while the total counts up.
/// </summary>
public class RewardBarController : MonoBehaviour
{
	public class Reward
	{
		public MatchRewardTier Tier;
	}

	[ SerializeField ] RectTransform fill;
	[ SerializeField ] ScoreTicker totalTicker;
	[ SerializeField ] float barWidth = 600f;
	[ SerializeField ] float duration = 1f;

	public event Action< Reward > AnimationCompleted;

	MatchRewardsCard.Threshold[] thresholds;
	int score;

	public void Reset( AlphaMatchDefinition definition, int score )
	{
		thresholds = definition.Rewards;
		this.score = score;
		SetFill( 0f );
	}

	public void Animate()
	{
		totalTicker.Target = score;
		StartCoroutine( Fill() );
	}

	IEnumerator Fill()
	{
		// Full means the largest threshold score, at least 1 so nothing divides by zero: a score
		// of 300 against a top threshold of 600 fills half the bar.
		var full = Mathf.Max( 1f, thresholds.Max( t => t.Score ) );
		for ( var t = 0f; t < duration; t += Time.deltaTime )
		{
			SetFill( Mathf.Lerp( 0f, score / full, t / duration ) );
			yield return null;
		}
		SetFill( Mathf.Lerp( 0f, score / full, 1f ) );

		var reached = thresholds.LastOrDefault( threshold => threshold.Score <= score );
		if ( AnimationCompleted != null )
			AnimationCompleted( new Reward() { Tier = reached == null ? MatchRewardTier.None : reached.Tier } );
	}

	void SetFill( float fraction )
	{
		fill.offsetMax = new Vector2( -barWidth * ( 1f - fraction ), 0f );
	}
}
