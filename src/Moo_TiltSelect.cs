using UnityEngine;

/// <summary>
/// Control-scheme screen: "touch" or "tilt" sets the scheme, records that the player was asked,
/// and goes on to level 0 as the title's "play" does once a scheme is set.
/// </summary>
public class Moo_TiltSelect : MooMenu
{
	public static void show()
	{
		MooManager.show("moo_tiltselect");
	}

	public override void safeUpdate()
	{
		Persistent.checkEscapeKeyForExitScreen();
	}

	public override void buttonPressed(string inString)
	{
		base.buttonPressed(inString);

		if (inString == "touch" || inString == "tilt")
		{
			ControlHandler.setTilt(inString == "tilt");
			PlayerPrefs.SetInt("asked_for_controls_new", 1);
			PlayerPrefs.Save();
			LevelManager.LoadLevel(0);
		}

		if (inString == "back")
		{
			Moo_Intro.show();
		}
	}
}
