using UnityEngine;

/// <summary>
/// Fills the brief menu's texts for a level. A level is won by finishing its 5 laps in the top 3.
/// </summary>
public class BriefReader : MonoBehaviour
{
	public static BriefReader self;

	public MooSubText txt_title;
	public MooSubText txt_description;

	public static void setValuesForLevel(int inLevel)
	{
		if (self == null)
			return;
		self.txt_title.text = "Level " + TT.blue(inLevel.ToString());
		self.txt_description.text = "Race " + TT.blue("5 laps") + " and finish in the " + TT.green("top 3") + " to pass!";
	}
}
