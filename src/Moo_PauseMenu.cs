using UnityEngine;

/// <summary>
/// Options/pause screen. Shown over a menu it returns there; shown in a level it pauses the game
/// until it goes down. "exit" and "restart" leave the level; its check boxes show the saved settings
/// and send name_on/name_off.
/// </summary>
public class Moo_PauseMenu : MooMenu
{
	static string returnMenu = string.Empty;
	static bool pausedGame = false;

	public MooCheckBox shadows;
	public MooCheckBox distance;
	public MooCheckBox hideai;
	public MooCheckBox tilt;
	public MooCheckBox right;

	public static void show(bool fromMenu)
	{
		returnMenu = string.Empty;
		if (fromMenu && MooManager.self.currentMenu != null)
		{
			returnMenu = MooManager.self.currentMenu.name;
		}
		else if (LevelManager.playing && !pausedGame)
		{
			pausedGame = true;
			Motorcycle_Controller.pause();
		}
		MooManager.show("moo_pause");
	}

	public override void popUp()
	{
		base.popUp();
		shadows.setState(Persistent.shadowsEnabled);
		distance.setState(Persistent.drawDistanceLong);
		hideai.setState(RaceManager.aiHidden);
		tilt.setState(ControlHandler.tilt_enabled);
		right.setState(ControlHandler.right_enabled);
	}

	public override void popDown(bool forced)
	{
		base.popDown(forced);
		if (pausedGame)
		{
			pausedGame = false;
			Motorcycle_Controller.unpause();
		}
	}

	public override void buttonPressed(string inString)
	{
		base.buttonPressed(inString);

		if (inString == "resume" || inString == "back")
		{
			if (returnMenu != string.Empty)
			{
				MooManager.show(returnMenu);
			}
			else
			{
				popDown(false);
				MooManager.self.currentMenu = null;
			}
		}

		// ControlHandler ignores global_ strings while the game is paused, so these unpause first.
		if (inString == "exit" || inString == "restart")
		{
			popDown(false);
			MooManager.self.currentMenu = null;
			ControlHandler.buttonPressed("global_" + inString);
		}

		if (inString.StartsWith("shadows_")) Persistent.setShadowsEnabled(inString == "shadows_on");
		if (inString.StartsWith("distance_")) Persistent.setDrawDistance(inString == "distance_on");
		if (inString.StartsWith("hideai_")) RaceManager.hideAI(inString == "hideai_on");
		if (inString.StartsWith("tilt_"))
		{
			ControlHandler.setTilt(inString == "tilt_on");
			// The steering buttons show or hide at once, as global_touch and global_tilt do.
			if (LevelManager.playing)
				ControlHandler.showControls(false);
		}
		if (inString.StartsWith("right_")) ControlHandler.setLeftie(inString == "right_on");
	}
}
