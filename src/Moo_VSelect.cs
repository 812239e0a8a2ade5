using UnityEngine;

/// <summary>
/// Vehicle select. It holds a button per registered vehicle, global_car1 for ID 0 and so on, which
/// sends that string to ControlHandler directly and is hidden while the vehicle is locked; this menu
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
			carButton(plane.ID).SetActive(UpgradeManager.isAirplaneUnlocked(plane.ID));
		}
		txt_vehicles.text = s;
	}

	/// <summary>
	/// The button of vehicle inID, made the first time the menu shows it.
	/// </summary>
	GameObject carButton(int inID)
	{
		string carString = "global_car" + (inID + 1);
		Transform t = transform.Find(carString);
		if (t != null)
			return t.gameObject;
		GameObject go = new GameObject(carString);
		go.transform.parent = transform;
		go.AddComponent<MooButton>().myString = carString;
		return go;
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
