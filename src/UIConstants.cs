/*
 * Inspector-editable UI colours. GetColorForModifier indexes by modifier level, clamped to the
 * last colour, so level 5 with two colours gives index 1.
 */
using System;
using UnityEngine;

[ Serializable ]
public class UIConstants
{
	public Color bigBearScoreColor = new Color( 0.55f, 0.35f, 0.2f );
	public Color[] modifierLevelColors = { new Color( 0.4f, 0.7f, 1f ), new Color( 1f, 0.8f, 0.2f ) };

	public Color GetColorForModifier( LevelledModifier modifier )
	{
		return modifierLevelColors[ Math.Min( modifier.Level, modifierLevelColors.Length - 1 ) ];
	}
}
