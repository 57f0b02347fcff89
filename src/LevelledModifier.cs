/// <summary>
/// A bear's scoring rule, at the level the player has it.
/// </summary>
public class LevelledModifier
{
	public string Name;
	public string BearName;
	public string Description;
	public int Level;
}
