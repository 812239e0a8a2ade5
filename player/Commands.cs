// The typed commands of the start: what a player's finger, keyboard and tilt would do, fed to the game
// through the engine stand-in, and what the screen would show, printed.
using System;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Commands
{
	public const string Usage = "commands: tap STRING [FRAMES] | pick LIST ITEM | key KEYCODE [FRAMES] | axis NAME VALUE [FRAMES] | tilt X Y | frames N | touch NAME [carN] | show [NAME] | quit";

	/// <summary>
	/// Runs one command line; returns what the player prints after it (null for a blank or comment line).
	/// </summary>
	public static string Run(string line)
	{
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#"))
			return null;
		string shown = null;
		try
		{
			switch (w[0])
			{
				case "tap":
					Tap(w[1], Count(w, 2));
					break;
				case "pick":
					Find<UIPopupList>(w[1]).value = string.Join(" ", w, 2, w.Length - 2);
					Frames(1);
					break;
				case "key":
					KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
					EngineHost.SetKey(key, true);
					Frames(Count(w, 2));
					EngineHost.SetKey(key, false);
					Frames(1);
					break;
				case "axis":
					EngineHost.SetAxis(w[1], float.Parse(w[2]));
					Frames(Count(w, 3));
					EngineHost.SetAxis(w[1], 0f);
					Frames(1);
					break;
				case "tilt":
					EngineHost.SetAcceleration(new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0f));
					Frames(1);
					break;
				case "frames":
					Frames(Count(w, 1));
					break;
				case "touch":
					Touch(w[1], w.Length > 2 ? w[2] : null);
					Frames(1);
					break;
				case "show":
					shown = w.Length > 1 ? ShowObject(w[1]) : ShowMenu();
					break;
				default:
					return Usage;
			}
		}
		catch (Exception e)
		{
			return "command failed: " + e.Message + "\n" + Describe();
		}
		if (EngineHost.quitRequested)
			return shown;
		return shown == null ? Describe() : shown + "\n" + Describe();
	}

	static int Count(string[] w, int index)
	{
		return w.Length > index ? int.Parse(w[index]) : 1;
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n && !EngineHost.quitRequested; i++)
			EngineHost.RunFrame();
	}

	/// <summary>
	/// The menu that is up: the back screen over everything, else MooManager's current menu.
	/// </summary>
	public static MooMenu ShownMenu()
	{
		if (Persistent.inBackScreen && Persistent.self != null)
			return Persistent.self.backScreen;
		return MooManager.self != null ? MooManager.self.currentMenu : null;
	}

	/// <summary>
	/// The line printed after each command: the menu that is up, the level being played, the toast.
	/// </summary>
	public static string Describe()
	{
		MooMenu menu = ShownMenu();
		string s = "[menu: " + (menu != null ? menu.name : "none") + "]";
		if (LevelManager.playing)
			s += " [playing lev_" + LevelManager.currentLevelID + "]";
		Motorcycle_Controller car = Motorcycle_Controller.playerCar;
		if (car != null && LevelManager.playing)
			s += string.Format(" [car: torque {0:0.#} steer {1:0.#} brake {2:0.#} pitch {3:0.##} lap {4} weapon {5}]",
				car.suspensionFL.getMotorTorque(), car.suspensionFL.getSteerAngle(), car.suspensionRL.getBrakeTorque(),
				car.source_engine.pitch, car.currentLap, car.currentWeapon);
		if (Persistent.isToastShowing && Persistent.lastToastText != string.Empty)
			s += " [toast: " + Persistent.lastToastText + "]";
		if (Instructor.isBusy)
			s += " [message: " + Instructor.self.mainText.text + "]";
		ControlHandler hud = ControlHandler.self;
		if (hud != null && hud.txt_top_middle.gameObject.activeSelf)
			s += " [hud: " + hud.txt_top_left.text + " | " + hud.txt_top_middle.text + " | " + hud.txt_top_right.text + "]";
		return s;
	}

	/// <summary>
	/// A finger on a button. A MooButton with that string or name on the shown menu (anywhere while no
	/// menu is up) is clicked through its own code; a string that no shown button carries is refused.
	/// An on-screen control (a MooClick) of that name is clicked, or held for FRAMES frames. roomN is
	/// the Nth shown row of the room list.
	/// </summary>
	public static void Tap(string what, int frames)
	{
		MooClick click = Find<MooClick>(what);
		if (click != null)
		{
			click.click();
			click.hold = true;
			Frames(frames);
			click.hold = false;
			Frames(1);
			return;
		}
		int row;
		if (what.StartsWith("room") && int.TryParse(what.Substring(4), out row))
		{
			if (row < 1 || row > NetplayButtons.currentButtonList.Count || !NetplayButtons.currentButtonList[row - 1].gameObject.activeInHierarchy)
				throw new ArgumentException("no " + what + " shown in the room list");
			NetplayButtons.currentButtonList[row - 1].SendMessage("OnClick");
			Frames(frames);
			return;
		}
		MooMenu menu = ShownMenu();
		MooButton button = null;
		foreach (MooButton b in (menu != null ? menu.GetComponentsInChildren<MooButton>(true) : UnityEngine.Object.FindObjectsOfType<MooButton>()))
			if ((b.myString == what || b.name == what) && (button == null || b.gameObject.activeInHierarchy))
				button = b;
		if (button == null)
			throw new ArgumentException("no shown button carries " + what);
		if (!button.gameObject.activeInHierarchy)
			throw new ArgumentException("the button " + what + " is hidden");
		button.performClick();
		Frames(frames);
	}

	/// <summary>
	/// A vehicle (the player's, or competitor N for carN) meets the named object: each is told of the
	/// other's collider, as the engine reports a trigger where either is one, and as a collision where
	/// the object is solid. No physics moves a car here, so competitor N is first put where the object is.
	/// </summary>
	public static void Touch(string name, string vehicle)
	{
		GameObject target = GameObject.Find(name);
		Motorcycle_Controller car = Motorcycle_Controller.playerCar;
		if (vehicle != null)
			car = LevelDetails.self != null ? LevelDetails.self.spawnedCars.Find(c => c != null && "car" + c.myID == vehicle) : null;
		if (target == null || car == null)
			throw new ArgumentException(target == null ? "no object named " + name : "no vehicle " + vehicle);
		// A rival drives through in its own lane: the side copies of a waypoint are its children.
		if (vehicle != null)
			car.transform.position = car.nextWaypoint != null && car.nextWaypoint.transform.IsChildOf(target.transform)
				? car.nextWaypoint.transform.position : target.transform.position;
		Collider carCollider = null;
		foreach (Collider c in car.GetComponentsInChildren<Collider>())
			if (c.tag == "collider_InterCar")
				carCollider = c;
		Collider targetCollider = target.GetComponent<Collider>();
		if (targetCollider == null || targetCollider.isTrigger || carCollider.isTrigger)
		{
			EngineHost.Trigger(target, carCollider, "Enter");
			if (targetCollider != null)
				EngineHost.Trigger(car.gameObject, targetCollider, "Enter");
		}
		if (targetCollider != null && !targetCollider.isTrigger)
		{
			Collision hit = new Collision();
			hit.gameObject = car.gameObject;
			hit.relativeVelocity = car.rigidbody.velocity;
			EngineHost.Collide(target, hit, "Enter");
		}
	}

	static T Find<T>(string name) where T : Component
	{
		foreach (T t in UnityEngine.Object.FindObjectsOfType<T>())
			if (t.name == name)
				return t;
		return null;
	}

	/// <summary>
	/// The shown menu and the texts it shows.
	/// </summary>
	public static string ShowMenu()
	{
		MooMenu menu = ShownMenu();
		if (menu == null)
			return "no menu";
		StringBuilder s = new StringBuilder(menu.name);
		foreach (MooSubText t in menu.GetComponentsInChildren<MooSubText>())
			s.Append("\n  " + t.name + ": " + t.text);
		foreach (UILabel t in menu.GetComponentsInChildren<UILabel>())
			s.Append("\n  " + t.name + ": " + t.text);
		foreach (MooButton b in menu.GetComponentsInChildren<MooButton>())
			s.Append("\n  button " + (b.myString != string.Empty ? b.myString : b.name) + (b is MooCheckBox ? (((MooCheckBox)b).myState ? " [on]" : " [off]") : ""));
		foreach (UIPopupList l in menu.GetComponentsInChildren<UIPopupList>())
			s.Append("\n  list " + l.name + ": " + l.value);
		for (int i = 0; i < NetplayButtons.currentButtonList.Count; i++)
			if (NetplayButtons.currentButtonList[i] != null && NetplayButtons.currentButtonList[i].gameObject.activeInHierarchy && NetplayButtons.currentButtonList[i].transform.IsChildOf(menu.transform))
				s.Append("\n  room" + (i + 1) + ": " + NetplayButtons.currentButtonList[i].topLabel + " | " + NetplayButtons.currentButtonList[i].bottomlabel);
		return s.ToString();
	}

	/// <summary>
	/// One object's components and their public fields, and what an engine text shows.
	/// </summary>
	public static string ShowObject(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
			return "no object named " + name;
		StringBuilder s = new StringBuilder(go.name);
		foreach (Component c in go.GetComponents<Component>())
		{
			s.Append("\n  " + c.GetType().Name);
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				s.Append("\n    " + f.Name + " = " + f.GetValue(c));
			// An engine text (TextMesh, GUIText) keeps what it shows in a property.
			if (c is TextMesh || c is GUIText)
				s.Append("\n    text = " + c.GetType().GetProperty("text").GetValue(c));
		}
		return s.ToString();
	}
}
