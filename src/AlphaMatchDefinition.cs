/*
 * Defines the shipped matches and the levelled bear modifiers as fixed tables. Find returns the
 * first definition in table order whose mode matches, or whose ID matches when an ID is given.
 * Each definition carries reward thresholds that AlphaMatch.FinishMatch scans.
 */
using System;

/// <summary>
/// The matches the game ships. A mode plays the first definition made for it; MenuMode.None plays
/// the tutorial.
/// </summary>
public class AlphaMatchDefinition
{
	/// <summary>
	/// Order matters: Competitive mode finds "duel", so "duel-response" is reached only by its ID.
	/// </summary>
	static readonly AlphaMatchDefinition[] s_definitions =
	{
		new AlphaMatchDefinition() { ID = "tutorial", Mode = MenuMode.None, IsTutorial = true },
		new AlphaMatchDefinition() { ID = "offline", Mode = MenuMode.Offline },
		new AlphaMatchDefinition() { ID = "chapter-1", Mode = MenuMode.Chapter, Rewards = new[] {
			new MatchRewardsCard.Threshold() { Score = 50, Tier = MatchRewardTier.Bronze, Reward = new MatchRewardsCard.Reward() { Coins = 10 } },
			new MatchRewardsCard.Threshold() { Score = 100, Tier = MatchRewardTier.Silver, Reward = new MatchRewardsCard.Reward() { Coins = 25 } },
			new MatchRewardsCard.Threshold() { Score = 200, Tier = MatchRewardTier.Gold, Reward = new MatchRewardsCard.Reward() { Coins = 50 } } } },
		new AlphaMatchDefinition() { ID = "duel", Mode = MenuMode.Competitive },
		new AlphaMatchDefinition() { ID = "duel-response", Mode = MenuMode.Competitive, IsCompetitiveResponseMatch = true },
		new AlphaMatchDefinition() { ID = "special", Mode = MenuMode.Special },
		new AlphaMatchDefinition() { ID = "treasure", Mode = MenuMode.Treasure },
	};

	static readonly LevelledModifier[] s_modifiers =
	{
		new LevelledModifier() { Name = "polar", BearName = "Polar Bear", Description = "Vowels score double" },
		new LevelledModifier() { Name = "panda", BearName = "Panda", Description = "Long words score more", Level = 1 },
	};

	public string ID;
	public MenuMode Mode;
	public bool IsTutorial;
	public bool IsCompetitiveResponseMatch;
	/// <summary>
	/// Ascending by score; empty when the match gives no rewards.
	/// </summary>
	public MatchRewardsCard.Threshold[] Rewards = new MatchRewardsCard.Threshold[ 0 ];

	/// <summary>
	/// The modifier table is static, so every definition returns the same modifier for a name.
	/// </summary>
	public LevelledModifier FindLevelledModifierNamed( string name )
	{
		return Array.Find( s_modifiers, m => m.Name == name );
	}

	public static AlphaMatchDefinition Find( MenuMode mode, string matchID )
	{
		// Given an ID, the mode is ignored; an ID that no definition has gives null.
		return Array.Find( s_definitions, d => matchID == null ? d.Mode == mode : d.ID == matchID );
	}
}
