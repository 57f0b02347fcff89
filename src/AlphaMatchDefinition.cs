using System;

/// <summary>
/// The matches the game ships. A mode plays the first definition made for it; MenuMode.None plays
/// the tutorial.
/// </summary>
public class AlphaMatchDefinition
{
	static readonly AlphaMatchDefinition[] s_definitions =
	{
		new AlphaMatchDefinition() { ID = "tutorial", Mode = MenuMode.None, IsTutorial = true },
		new AlphaMatchDefinition() { ID = "offline", Mode = MenuMode.Offline },
		new AlphaMatchDefinition() { ID = "chapter-1", Mode = MenuMode.Chapter },
		new AlphaMatchDefinition() { ID = "duel", Mode = MenuMode.Competitive },
		new AlphaMatchDefinition() { ID = "duel-response", Mode = MenuMode.Competitive, IsCompetitiveResponseMatch = true },
		new AlphaMatchDefinition() { ID = "special", Mode = MenuMode.Special },
		new AlphaMatchDefinition() { ID = "treasure", Mode = MenuMode.Treasure },
	};

	public string ID;
	public MenuMode Mode;
	public bool IsTutorial;
	public bool IsCompetitiveResponseMatch;

	public static AlphaMatchDefinition Find( MenuMode mode, string matchID )
	{
		return Array.Find( s_definitions, d => matchID == null ? d.Mode == mode : d.ID == matchID );
	}
}
