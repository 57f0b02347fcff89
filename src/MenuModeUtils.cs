/*
 * Maps MenuMode names to values ignoring case, returning the matched name's index cast to
 * MenuMode, or None when nothing matches.
 */
using System;

public static class MenuModeUtils
{
	public static readonly int Count = Enum.GetValues(typeof(MenuMode)).Length;

	private static readonly string[] menuModeNames = Enum.GetNames(typeof(MenuMode));

	public static MenuMode FromString(string name)
	{
		for (int i = 0; i < menuModeNames.Length; ++i)
		{
			if (String.Equals(menuModeNames[i], name, StringComparison.OrdinalIgnoreCase))
			{
				return (MenuMode)i;
			}
		}
		return MenuMode.None;
	}
}
