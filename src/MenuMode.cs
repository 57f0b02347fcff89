/// <summary>
/// The menu's game modes. MenuModeUtils needs the values to run 0..n-1 in this order.
/// </summary>
public enum MenuMode
{
	None,
	Offline,
	Chapter,
	Competitive,
	Special,
	Treasure,
	Invalid
}
