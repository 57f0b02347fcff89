using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the score screen: a bear, what it does and the points it added.
/// </summary>
public class BearScoreBreakdownView : MonoBehaviour
{
	[ SerializeField ] Text nameText;
	[ SerializeField ] Text descriptionText;
	[ SerializeField ] Text pointsText;
	[ SerializeField ] Image tint;

	public void Set( string bearName, string description, Color color, int points )
	{
		nameText.text = bearName;
		descriptionText.text = description;
		pointsText.text = points.ToString( "n0" ) + "pts";
		tint.color = color;
	}
}
