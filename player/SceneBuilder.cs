// The host's part of the scene: builds the objects a Unity scene and its prefabs would hold, with the
// game's own components, and registers the blank placeholder prefabs for Resources.Load.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class SceneBuilder
{
	static readonly string[] menuNames = {
		"moo_intro", "moo_levelselectsimple", "moo_brief", "moo_loading", "moo_levelpassed", "moo_levelpassed_last",
		"moo_levelfailed", "moo_netplay", "moo_shop", "moo_tiltselect", "moo_vselect", "moo_purchase", "moo_pause",
		"moo_messagebox", "moo_info", "moo_backscreen" };
	static readonly Type[] menuTypes = {
		typeof(Moo_Intro), typeof(Moo_LevelSelectSimple), typeof(Moo_Brief), typeof(Moo_LoadingScreen), typeof(Moo_LevelPassed), typeof(Moo_LevelPassed_Last),
		typeof(Moo_LevelFailed), typeof(Moo_Netplay), typeof(Moo_Shop), typeof(Moo_TiltSelect), typeof(Moo_VSelect), typeof(Moo_Purchase), typeof(Moo_PauseMenu),
		typeof(Moo_MessageBox), typeof(Moo_InfoMenu), typeof(Moo_BackScreen) };

	// The buttons that each panel's own code answers (its buttonPressed, or ControlHandler for global_*), by
	// the panel's path; a leading * marks a button that only debug builds show. Vehicle select makes its
	// global_carN buttons from the registered vehicles, the shop its items.
	static readonly string[][] panelButtons = {
		new[] { "MooManager/moo_intro", "play", "playdown", "playOnline", "playYay", "jeep", "sandbox", "options", "vs", "shop", "global_options" },
		new[] { "MooManager/moo_levelselectsimple", "goright", "goleft", "jeep", "sandbox", "freeplay", "buy", "back", "reset", "*debug", "*noarrows" },
		new[] { "MooManager/moo_brief", "play", "back" },
		new[] { "MooManager/moo_levelpassed", "nextlevel", "shop", "global_retry", "global_exit" },
		new[] { "MooManager/moo_levelpassed_last", "global_exit" },
		new[] { "MooManager/moo_levelfailed", "retry", "exit", "shop" },
		new[] { "MooManager/moo_shop", "back" },
		new[] { "MooManager/moo_tiltselect", "touch", "tilt", "back" },
		new[] { "MooManager/moo_vselect", "back", "global_options" },
		new[] { "MooManager/moo_purchase", "buy", "back" },
		new[] { "MooManager/moo_pause", "resume", "back", "restart", "exit", "shadows", "distance", "hideai", "tilt", "right" },
		new[] { "MooManager/moo_messagebox", "ok", "yes", "no" },
		new[] { "MooManager/moo_info", "buy", "purchase", "back" },
		new[] { "MooManager/moo_backscreen", "yes", "no" },
		new[] { "MooManager/moo_netplay/sub_connecting", "back_loading" },
		new[] { "MooManager/moo_netplay/sub_login", "Connect!", "btn_randomname", "btn_newroom", "btn_newroomgather", "btn_newroomscavenge", "btn_refresh", "btn_exit", "*dbg_1", "*dbg_2" },
		new[] { "MooManager/moo_netplay/sub_error", "back_error" },
		new[] { "ControlHandler", "global_recover", "global_restart", "global_options", "global_exit", "global_radar", "global_interstitial", "global_moregames", "*global_finish", "*global_debug_3" },
		new[] { "ControlHandler/controlDialogue", "global_touch", "global_tap", "global_tilt" } };

	// Any short phrase: what the Arabic text objects hold.
	const string arabicText = "مرحبا بالعالم";

	static readonly string[] effectNames = {
		"puff_air", "puff_ground", "puff_road", "puff_mud", "puff_water", "puff_wide", "puff_bus", "puff_car", "puff_cone" };

	/// <summary>
	/// A new run as play mode starts it: fresh statics, the scene's objects, the prefabs; the first frame
	/// is left to the caller.
	/// </summary>
	public static void Build()
	{
		EngineHost.NewRun(typeof(Persistent).Assembly);
		RegisterPrefabs();

		List<GameObject> roots = new List<GameObject>();

		GameObject manager = Root(roots, "MooManager", typeof(MooManager));
		for (int i = 0; i < menuNames.Length; i++)
			Child(manager, menuNames[i], menuTypes[i]);
		manager.transform.Find("moo_brief").gameObject.AddComponent<BriefReader>();

		GameObject persistent = Root(roots, "Persistent", typeof(Persistent));
		persistent.GetComponent<Persistent>().backScreen = manager.transform.Find("moo_backscreen").GetComponent<MooMenu>();

		Root(roots, "UpgradeManager", typeof(UpgradeManager));
		GameObject netplay = Root(roots, "NetplayManager", typeof(NetplayManager), typeof(NetplayRestorator), typeof(NetplayLogger), typeof(NetplayDebug), typeof(PhotonView));
		// The restorator is observed by the scene's own photon view.
		netplay.GetComponent<PhotonView>().viewID = 1;
		netplay.GetComponent<PhotonView>().observed = netplay.GetComponent<NetplayRestorator>();
		NetplayServerStats stats = Root(roots, "ServerStats", typeof(NetplayServerStats)).GetComponent<NetplayServerStats>();
		stats.numPlayers = true;
		stats.serverPing = true;
		Root(roots, "GameManager", typeof(GameManager));
		GameObject controls = Root(roots, "ControlHandler", typeof(ControlHandler));
		Root(roots, "SoundHandler", typeof(SoundHandler), typeof(AudioSource));
		Root(roots, "Instructor", typeof(Instructor));
		Root(roots, "TiltQuat", typeof(TiltQuat));
		Root(roots, "MooHud", typeof(MooHud));
		Root(roots, "Main Camera", typeof(Camera), typeof(CameraFollow2D));
		GameObject ui = Root(roots, "UI Root", typeof(UIRoot));
		Child(ui, "UI Camera", typeof(Camera), typeof(MooCam));
		CoinRound<Game_Scavenge>(roots);
		CoinRound<Game_Gather>(roots);
		GameObject chat = Root(roots, "NetplayChat", typeof(NetplayChat));
		Root(roots, "Background", typeof(MeshRenderer), typeof(FixRatio), typeof(backGroundScript));
		Child(ui, "Fix3dTextCS", typeof(TextMesh), typeof(Fix3dTextCS)).GetComponent<Fix3dTextCS>().text = arabicText;
		Child(ui, "FixGUITextCS", typeof(GUIText), typeof(FixGUITextCS)).GetComponent<FixGUITextCS>().text = arabicText;
		Child(ui, "SetArabicTextExample", typeof(GUIText), typeof(SetArabicTextExample)).GetComponent<SetArabicTextExample>().text = arabicText;

		foreach (GameObject root in roots)
			FillTree(root);
		// The buttons that the menus show and hide carry their strings, as in the scene.
		Moo_MessageBox box = manager.transform.Find("moo_messagebox").GetComponent<Moo_MessageBox>();
		box.btn_ok.myString = "ok";
		box.btn_yes.myString = "yes";
		box.btn_no.myString = "no";
		Moo_InfoMenu info = manager.transform.Find("moo_info").GetComponent<Moo_InfoMenu>();
		info.btn_buy.myString = "buy";
		info.btn_back.myString = "back";
		controls.GetComponent<ControlHandler>().btnRestart.myString = "global_restart";
		controls.GetComponent<ControlHandler>().btnOptions.myString = "global_options";
		// The room rows are copies of their template, on the login panel; the error's texts are on its panel.
		Moo_Netplay lobby = manager.transform.Find("moo_netplay").GetComponent<Moo_Netplay>();
		lobby.sourceButton.transform.parent = lobby.sub_login.transform;
		lobby.errorTitleLabel.transform.parent = lobby.sub_error.transform;
		lobby.errorBodyLabel.transform.parent = lobby.sub_error.transform;
		// ControlHandler swaps its controls between the hands through a UISwitchable on each.
		foreach (Transform t in controls.transform)
			if (t.GetComponent<UISwitchable>() == null)
				t.gameObject.AddComponent<UISwitchable>();
		AddButtons(roots);

		// Picking a phrase from the chat list tells the chat, as the scene wires it.
		chat.GetComponent<UIPopupList>().onChange.Add(new EventDelegate(chat.GetComponent<NetplayChat>().listUpdated));

		foreach (GameObject root in roots)
			root.SetActive(true);

		// The vehicles, under the resource names that UpgradeManager registered them with as Persistent woke.
		foreach (Airplane plane in AirportManager.airplanes)
			MakeVehicle(plane.resString);
	}

	/// <summary>
	/// Gives each panel of panelButtons its buttons: one already there with that string or name carries
	/// it, else a new child does.
	/// </summary>
	static void AddButtons(List<GameObject> roots)
	{
		foreach (string[] row in panelButtons)
		{
			string[] path = row[0].Split('/', 2);
			Transform panel = roots.Find(r => r.name == path[0]).transform;
			if (path.Length > 1)
				panel = panel.Find(path[1]);
			for (int i = 1; i < row.Length; i++)
			{
				string s = row[i].TrimStart('*');
				MooButton button = null;
				foreach (MooButton b in panel.GetComponentsInChildren<MooButton>(true))
					if (b.myString == s || b.name == s)
						button = b;
				if (button == null)
					button = Child(panel.gameObject, s, typeof(MooButton)).GetComponent<MooButton>();
				button.myString = s;
				button.isDebug = row[i] != s;
			}
		}
	}

	/// <summary>
	/// An online coin round's object with the coins' spawn points, as the scene lists them.
	/// </summary>
	static void CoinRound<T>(List<GameObject> roots) where T : CoinRound<T>
	{
		T round = Root(roots, typeof(T).Name, typeof(T)).GetComponent<T>();
		round.spawnSource = Child(round.gameObject, "spawnSource");
		for (int i = 0; i < 6; i++)
		{
			GameObject point = Child(round.spawnSource, "spawn_" + i);
			point.transform.position = new Vector3(10 * i, 0, 20);
			round.spawnList.Add(point.transform);
		}
	}

	static GameObject Root(List<GameObject> roots, string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		foreach (Type t in components)
			go.AddComponent(t);
		roots.Add(go);
		return go;
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		foreach (Type t in components)
			go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// Fills what a scene would have set: every public reference of the game's scripts on these objects
	/// that is still empty gets the component of that type on the object or a parent, else a blank
	/// placeholder child of the type that the field names; a game script placed that way has its own
	/// references filled once more.
	/// </summary>
	static void FillTree(GameObject root)
	{
		foreach (MonoBehaviour m in root.GetComponentsInChildren<MonoBehaviour>(true))
			Fill(m, 2);
	}

	// A MooSubText finds its own text parts, so its references stay empty.
	static void Fill(Component c, int depth)
	{
		if (depth == 0 || c.GetType().Assembly != typeof(Persistent).Assembly || c is MooSubText)
			return;
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// Vehicles are spawned by the level, never placed, so references to one stay empty.
			if (!typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(Motorcycle_Controller)
				|| (UnityEngine.Object)f.GetValue(c) != null)
				continue;
			object placeholder = typeof(Component).IsAssignableFrom(f.FieldType) ? Above(c.transform, f.FieldType) : null;
			if (placeholder != null)
			{
				f.SetValue(c, placeholder);
				continue;
			}
			placeholder = Placeholder(f.FieldType, c.gameObject, f.Name);
			if (placeholder == null)
				continue;
			f.SetValue(c, placeholder);
			if (placeholder is Component)
				Fill((Component)placeholder, depth - 1);
		}
	}

	static Component Above(Transform t, Type type)
	{
		for (; t != null; t = t.parent)
			if (t.GetComponent(type) != null)
				return t.GetComponent(type);
		return null;
	}

	static object Placeholder(Type t, GameObject owner, string name)
	{
		if (t == typeof(Material))
			return new Material(Shader.Find("blank"));
		if (t == typeof(Texture) || t == typeof(Texture2D))
			return new Texture2D(1, 1);
		if (t == typeof(AudioClip))
			return new AudioClip();
		if (t == typeof(PhysicMaterial))
			return new PhysicMaterial();
		if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t))
			return null;
		GameObject go = Child(owner, name);
		if (t == typeof(GameObject))
			return go;
		if (t == typeof(Transform))
			return go.transform;
		if (t == typeof(Renderer))
			t = typeof(MeshRenderer);
		if (t == typeof(Collider))
			t = typeof(BoxCollider);
		if (t.IsAbstract)
			return null;
		return go.AddComponent(t);
	}

	// ###################### PREFABS ######################

	static GameObject Prefab(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		EngineHost.RegisterResource(name, go);
		foreach (Type t in components)
			go.AddComponent(t);
		return go;
	}

	static void RegisterPrefabs()
	{
		for (int i = 0; i <= LevelManager.max_levels; i++)
			MakeLevel("lev_" + i);

		foreach (string name in effectNames)
			Prefab(name, typeof(Rigidbody), typeof(Puff));
		Prefab("sparkle_star");
		MakeWeapon("weapon_missile", typeof(Missile));
		MakeWeapon("weapon_cannon", typeof(Missile)).GetComponent<Missile>().isCannon = true;
		MakeWeapon("weapon_stopsign", typeof(Stopper));
		MakeWeapon("weapon_oilslick", typeof(Stopper)).GetComponent<Stopper>().isOilSlick = true;
		MakeCoin("NosCan", "Coin1", 1);
		MakeCoin("NosCan5", "Coin5", 5);
	}

	static GameObject MakeWeapon(string name, Type type)
	{
		GameObject weapon = Prefab(name, typeof(Rigidbody), typeof(SphereCollider), typeof(MeshRenderer), typeof(TrailRenderer), type);
		FillTree(weapon);
		return weapon;
	}

	static void MakeCoin(string name, string tag, int value)
	{
		GameObject coin = Prefab(name, typeof(SphereCollider), typeof(CNetworkCoin));
		coin.tag = tag;
		coin.GetComponent<SphereCollider>().isTrigger = true;
		coin.GetComponent<CNetworkCoin>().networkValue = value;
		coin.GetComponent<CNetworkCoin>().m_isCollectable = true;
		FillTree(coin);
	}

	/// <summary>
	/// An empty level: its LevelDetails, a start point and a short closed loop of waypoints, and one of
	/// each level object so that a drive meets them; nothing is drawn.
	/// </summary>
	static void MakeLevel(string name)
	{
		GameObject level = Prefab(name, typeof(LevelDetails));
		GameObject start = Child(level, "start");
		start.transform.localPosition = new Vector3(0, 1, -10);
		level.GetComponent<LevelDetails>().startPoint = start.transform;
		Vector3[] loop = { new Vector3(0, 0, 0), new Vector3(40, 0, 0), new Vector3(40, 0, 40), new Vector3(0, 0, 40) };
		for (int i = 0; i < loop.Length; i++)
		{
			GameObject wp = Child(level, "waypointholder_" + i, typeof(Waypoint), typeof(BoxCollider));
			wp.GetComponent<Waypoint>().m_Index = i;
			wp.GetComponent<BoxCollider>().isTrigger = true;
			wp.transform.localPosition = loop[i];
		}
		string[] weapons = { "missile", "cannon", "stopsign", "oilslick", "boost" };
		for (int i = 0; i < weapons.Length; i++)
		{
			GameObject pickup = Solid(level, "pickup_" + weapons[i], new Vector3(2 * i, 0, 5), true, typeof(CPowerup));
			pickup.GetComponent<CPowerup>().m_weaponType = (Motorcycle_Controller.WeaponType)Enum.Parse(typeof(Motorcycle_Controller.WeaponType), "weapon_" + weapons[i]);
		}
		Solid(level, "boost_pad", new Vector3(0, 0, 10), true, typeof(CGroundBoost));
		Solid(level, "cone", new Vector3(3, 0, 12), true, typeof(CGroundBoost)).GetComponent<CGroundBoost>().isCone = true;
		Solid(level, "doom_machine", new Vector3(20, 0, 0), false, typeof(Rigidbody), typeof(CDoomMachine));
		Solid(level, "fence", new Vector3(30, 0, 0), false, typeof(Rigidbody), typeof(FenceCollider)).rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		Solid(level, "billboard", new Vector3(40, 0, 20), true, typeof(BillboardTrigger), typeof(BillboardAd), typeof(MooAdvertButton))
			.GetComponent<MooAdvertButton>().isBillboard = true;
		Solid(level, "side_portal", new Vector3(0, 0, 30), true, typeof(SidePortal)).GetComponent<SidePortal>().matchX = true;
		Solid(level, "sin_bounce", new Vector3(10, 0, 30), true, typeof(SinBounce));
		Solid(level, "spawn_randomiser", new Vector3(20, 0, 30), true, typeof(SpawnRandomiser));
		FillTree(level);
	}

	static GameObject Solid(GameObject level, string name, Vector3 position, bool trigger, params Type[] components)
	{
		GameObject go = Child(level, name, typeof(MeshRenderer), typeof(BoxCollider));
		go.GetComponent<BoxCollider>().isTrigger = trigger;
		go.transform.localPosition = position;
		foreach (Type t in components)
			go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// A vehicle: its controller with four suspensions, gears, damage, a photon view and the sync that
	/// observes it, and the trigger collider tagged as a car's, a child of the car as CObject expects.
	/// </summary>
	static void MakeVehicle(string name)
	{
		GameObject car = Prefab(name, typeof(Rigidbody), typeof(Motorcycle_Controller), typeof(RPMSettings), typeof(CarDamage),
			typeof(PhotonView), typeof(CarSync), typeof(CDestroy));
		car.layer = LayerMask.NameToLayer("Motorcycle");
		GameObject hull = Child(car, "collider_InterCar", typeof(BoxCollider));
		hull.tag = "collider_InterCar";
		hull.GetComponent<BoxCollider>().isTrigger = true;
		Motorcycle_Controller mc = car.GetComponent<Motorcycle_Controller>();
		mc.suspensionFL = Child(car, "suspensionFL", typeof(Suspension)).GetComponent<Suspension>();
		mc.suspensionFR = Child(car, "suspensionFR", typeof(Suspension)).GetComponent<Suspension>();
		mc.suspensionRL = Child(car, "suspensionRL", typeof(Suspension)).GetComponent<Suspension>();
		mc.suspensionRR = Child(car, "suspensionRR", typeof(Suspension)).GetComponent<Suspension>();
		// Each suspension moves one wheel, the player's and the AI's alike; the body's wheel mesh copies its height and turn.
		foreach (Suspension s in new[] { mc.suspensionFL, mc.suspensionFR, mc.suspensionRL, mc.suspensionRR })
		{
			s.wheelMeshSourcePlayer = s.wheelMeshSourceAI = Child(s.gameObject, "wheel");
			CopyWheels copy = Child(car, s.name.Replace("suspension", "wheel"), typeof(MeshRenderer), typeof(CopyWheels)).GetComponent<CopyWheels>();
			copy.targetObject = s.wheelMeshSourcePlayer;
			copy.doRotation = true;
		}
		car.GetComponent<PhotonView>().observed = car.GetComponent<CarSync>();
		// The controller waits for CarSync.Start, which enables it on a car this client drives and leaves another's copy
		// to follow: a copy smooths toward the state it is sent on each physics step.
		mc.enabled = false;
		car.GetComponent<CarSync>().smoothingOnFixedUpdate = true;
		FillTree(car);
		// The name tag over another player's car is a label.
		car.GetComponent<CarSync>().nameLabel.gameObject.AddComponent<UILabel>();
	}
}
