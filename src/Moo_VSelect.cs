using UnityEngine;

/// <summary>
/// Vehicle select. Its vehicle buttons send ControlHandler's global_car1..8 directly; this menu
/// lists the vehicles with their lock state and handles "back".
/// </summary>
public class Moo_VSelect : MooMenu
{
	public static bool isShowing = false;

	public MooSubText txt_vehicles;

	public static void show()
	{
		MooManager.show("moo_vselect");
	}

	public override void safeUpdate()
	{
		Persistent.checkEscapeKeyForExitScreen();
	}

	public override void popUp()
	{
		base.popUp();
		isShowing = true;

		string s = string.Empty;
		foreach (Airplane plane in AirportManager.airplanes)
		{
			s += "car" + (plane.ID + 1) + ": " + plane.title;
			s += UpgradeManager.isAirplaneUnlocked(plane.ID) ? "\n" : " " + TT.grey("Locked") + "\n";
		}
		txt_vehicles.text = s;
	}

	public override void popDown(bool forced)
	{
		base.popDown(forced);
		isShowing = false;
	}

	public override void buttonPressed(string inString)
	{
		base.buttonPressed(inString);
		if (inString == "back")
		{
			Moo_Intro.show();
		}
	}
}
