/*
 * Defines purchasable airplanes, airports and upgrades on a shared Upgradeable base whose unlocked
 * property each subclass routes to static UpgradeManager lookups, and whose constructors register
 * the instance with AirportManager. UpgradeManager keeps airport and upgrade unlock flags in
 * 255-slot int arrays saved through Serialiser and PlayerPrefs, derives cash from stored per-level
 * star counts, and decides airplane unlocks from purchases or cash against cost.
 * UpgradeManager.init must run first: it resets AirportManager, seeds and saves default flags,
 * reloads stored state and creates the seven airplanes.
 */
using UnityEngine;
using System;

public class Airplane : Upgradeable
{
	public string myTextureString = "livery_TEST_PSD";
	public float speedModifier = 1.0f;
	public float torqueModifier = 1.0f;
	public string resString = "MAINBOOTY_coupe";
	
	/// <summary>
	/// Registration happens in the constructor, so building an Airplane adds it to AirportManager
	/// as a side effect.
	/// </summary>
	public Airplane( int inID, string inTitle, int inCost, int inPriceHike, string inDescription, string texString="fixed", string inResString = "MAINBOOTY_coupe") : base ( inID, inTitle, inCost, inPriceHike, inDescription)
	{
		myTextureString = texString;
		resString =inResString;
		
		AirportManager.registerAirplane(this);
	}
	
	/// <summary>
	/// Case order does not matter: ID 4 still hits its own case although default comes first, and
	/// IDs 5 and up get the default.
	/// </summary>
	public string engine
	{
		get{
			switch (ID)
			{
				case 0:
					return "Twin Turbofan";
				case 1:
					return "Quad Turbofan";
				case 2:
					return "Quad Turbojet";
				case 3:
					return "Quad Turbofan";
				default:
				return "Twin Turbofan";
				case 4:
				return "Twin Turbofan";
			}
		}
	}

	/// <summary>
	/// ID 4 seats 500; any ID without a case, such as 5 or 6, seats 12.
	/// </summary>
	public int capacity
	{
		get{
			switch (ID)
			{
				case 0:
					return 12;
				case 1:
					return 30;
				case 2:
					return 140;
				case 3:
					return 190;
				default:
				return 12;
				case 4:
				return 500;
			}
		}
	}
	
	public override string ToString ()
	{
		return string.Format("[Airplabe] ID=" + ID + "  Title=" + title + " unlocked=" + unlocked);
	}
	
	
	
	/// <summary>
	/// The setter ignores the assigned value and only forwards the ID.
	/// </summary>
	public override bool unlocked {
		get {
			return UpgradeManager.isAirplaneUnlocked( ID);
		}
		set {
			UpgradeManager.setAirplaneUnlocked(ID);
		}
	}
	
	/// <summary>
	/// ID 0 has no predecessor and always passes; other IDs check ID-1.
	/// </summary>
	public override bool isPreviousUnlocked ()
	{
		if(ID == 0)
			return true;
		return UpgradeManager.isAirplaneUnlocked(ID-1);
	}
}




public class Airport : Upgradeable
{
	private GameObject _myGameObject = null;

	public Airport( int inID, string inTitle, int inCost, int inPriceHike, string inDescription) : base ( inID, inTitle, inCost, inPriceHike, inDescription)
	{
		// Registers before the marker lookup, so an airport whose marker is missing is still
		// registered with myGameObject left null; ID 3, for example, looks for a scene object
		// named airport_3_dyn.
		AirportManager.registerAirport(this);
		// find my gameobject!
		GameObject theObject = GameObject.Find("airport_"+inID+"_dyn");
		if(theObject != null)
		{
			_myGameObject = theObject;
		}
		else 
		{
			Debug.LogError("Couldn't find airport marker for airport: " + ToString());
		}

	}

	public GameObject myGameObject {
		get
		{
			return _myGameObject;
		}
	}

	/// <summary>
	/// Flags live in UpgradeManager.airports_unlocked, indexed by ID.
	/// </summary>
	public override bool unlocked {
		get {
			return UpgradeManager.isAirportUnlocked(ID);
		}
		set {
			UpgradeManager.setAirportUnlocked(ID);
		}
	}
	
	public override string ToString ()
	{
		return string.Format("[Airport] ID=" + ID + "  Title=" + title + " unlocked=" + unlocked);
	}

	public override bool isPreviousUnlocked ()
	{
		if(ID == 0)
			return true;
		return UpgradeManager.isAirportUnlocked(ID-1);
	}

}



public class Upgrade : Upgradeable
{
	public Upgrade( int inID, string inTitle, int inCost, int inPriceHike, string inDescription) : base ( inID, inTitle, inCost, inPriceHike, inDescription)
	{
		AirportManager.registerUpgrade(this);
	}
	
	public override string ToString ()
	{
		return string.Format("[Upgrade] ID=" + ID + "  Title=" + title + " unlocked=" + unlocked);
	}

	
	public override bool unlocked {
		get {
			return UpgradeManager.isUpgradeUnlocked(ID);
		}
		set {
			UpgradeManager.setUpgradeUnlocked(ID);
		}
	}

	public override bool isPreviousUnlocked ()
	{
		if(ID == 0)
			return true;
		return UpgradeManager.isUpgradeUnlocked(ID-1);
	}
}

/// <summary>
/// Base record for anything buyable: ID, title, cost, price hike and description, each with a
/// setter. The base unlocked and isPreviousUnlocked report false, so subclasses override both.
/// </summary>
public class Upgradeable
{
	protected int _ID = -1;
	protected string _title = "no title";
	protected int _cost;
	protected int _hike;
	protected string _description = "some kinda description";
	
	public Upgradeable (int inID, string inTitle, int inCost, int inPriceHike, string inDescription)
	{
		_ID = inID;
		_title = inTitle;
		_cost = inCost;
		_hike = inPriceHike;
		_description = inDescription;
	}
	
	public int ID{
		get {return _ID;}
	}
	public string title{
		get {return _title;}
	}
	public int cost{
		get {return _cost;}
	}
	public int hike{
		get {return _hike;}
	}
	public string description{
		get {return _description;}
	}
	
	public void setId(int inId)
	{
		_ID = inId;
	}
	public void setTitle(string inTitle)
	{
		_title = inTitle;
	}
	public void setCost(int inCost)
	{
		_cost = inCost;
	}
	public void setFareHike(int inHike)
	{
		_hike = inHike;
	}
	public void setDescription(string inDescription)
	{
		_description = inDescription;
	}
	/// <summary>
	/// Goes through the virtual property; the subclass setters shown here ignore the value, so
	/// setUnlocked(false) still marks the item unlocked.
	/// </summary>
	public void setUnlocked(bool inUnlocked)
	{
		unlocked = inUnlocked;
	}
	
	public virtual bool isPreviousUnlocked()
	{
			return false;
	}
	
	
	
	
	public virtual bool unlocked {
		get {
			return false;
		}
		set {
			Debug.LogError("Failed to override unlocked setter on Upgradeable " + this.ToString());
		}
	}
}




public class UpgradeManager : MonoBehaviour {
	public static UpgradeManager self;
	/// <summary>
	/// A slot above 0 counts as unlocked and the setters write 1; IDs must stay below 255.
	/// </summary>
	public static int[] airports_unlocked = new int[255];
	public static int[] upgrades_unlocked = new int[255];
	private static int _totalCash = 0;
		static bool _cached_bought_one_thing = false;
	
	public static float speedFromCar(int inID)
	{
		Airplane plane = AirportManager.airplaneFromId(inID);
		// Returns the speedModifier, which every Airplane built in init leaves at 1.0.
		return plane.speedModifier;
	}
	public static float torqueFromCar(int inID)
	{
		Airplane plane = AirportManager.airplaneFromId(inID);
		return plane.torqueModifier;
	}

		/// <summary>
		/// The getter always reports false; assigning any value unlocks every airport, airplane and
		/// upgrade.
		/// </summary>
		public static bool bought_everything{
			get{
				return false;
			}
			set {
				unlockEverything();
			}
		}

		/// <summary>
		/// Once true it stays true for the session, cached in a static; the setter ignores the
		/// value and writes 1 to the bought_one_thing key.
		/// </summary>
		public static bool bought_one_thing{
			get{
				if(_cached_bought_one_thing)
				return true;
				
				bool _one_thing_bought = PlayerPrefs.GetInt("bought_one_thing", 0) > 0;
				if(_one_thing_bought)
				_cached_bought_one_thing = true;
				
				return _one_thing_bought;
			}
			set {
				_cached_bought_one_thing = true;
				PlayerPrefs.SetInt("bought_one_thing", 1);
				PlayerPrefs.Save ();
			}
		}
	
	/// <summary>
	/// Uses list positions as IDs, so it relies on registered IDs running 0..Count-1; each airport
	/// and upgrade call saves, so PlayerPrefs is written once per item.
	/// </summary>
	static void unlockEverything()
	{
		for(int i = 0; i < AirportManager.airports.Count; i++)
		{
			setAirportUnlocked(i);
		}
		
		for(int i = 0; i < AirportManager.airplanes.Count; i++)
		{
			setAirplaneUnlocked(i);
		}

		for(int i = 0; i < AirportManager.upgrades.Count; i++)
		{
			setUpgradeUnlocked(i);
		}
	}

		private static int _selectedAirplane = 0;
		public static int selectedAirplane {
			get {
				return _selectedAirplane;
			}
			set {
				_selectedAirplane = value;
			}
		}
	/// <summary>
	/// Sums starsForLevel_1 through starsForLevel_N for N = max_levels, missing keys reading 0;
	/// stars of 3, 2 and 0 give 5.
	/// </summary>
	private static int calculateCash()
	{
		int stars = 0;
		for(int i = 0; i < LevelManager.max_levels; i++)
		{
			stars += PlayerPrefs.GetInt("starsForLevel_" + (i + 1).ToString());
		}
		return stars;
	}
		private static bool cacheDirty = true;
		public static void setCacheDirty()
		{
			cacheDirty = true;
		}
	/// <summary>
	/// Recomputed only after setCacheDirty, then clamped to 0..max_levels*3; with 40 levels the cap
	/// is 120.
	/// </summary>
	public static int totalCash
	{
		get
		{
			if(cacheDirty)
			{
				cacheDirty = false;
				_totalCash = calculateCash();
			}
			if(_totalCash > LevelManager.max_levels * 3)
				_totalCash = LevelManager.max_levels * 3;
			if(_totalCash < 0)
				_totalCash = 0;
			return _totalCash;
		}
	}
	
	public static int pricePerCustomer{
		get{
			return 0;
		}
	}
	
	/// <summary>
	/// The first instance to start becomes self; later ones leave it.
	/// </summary>
	void Start () {
		if(self == null)
			self = this;
	}
	
	public static void UnitTest()
	{
	}
	
	/// <summary>
	/// Clearing has_filled_arrays_0 makes init save its defaults again before reloading,
	/// overwriting the stored unlock arrays.
	/// </summary>
	public static void resetEverything()
	{

		selectedAirplane = 0;
		airports_unlocked = new int[255];
		upgrades_unlocked = new int[255];

		PlayerPrefs.SetInt("has_filled_arrays_0",0);

		init();
	}

		private static bool has_initialised = false;
		public static void init()
		{
			if(!has_initialised)
			{
				// The flag stays false: resetEverything calls init again to save the defaults and
				// register the vehicles anew.
				has_initialised = false;
				AirportManager.reset();
				
				airports_unlocked[0] = 1;
				airports_unlocked[1] = 1;
				airports_unlocked[2] = 1;
	
				upgrades_unlocked[0] = 1;
				
				// Only when the key is 0, on first run or after resetEverything, are the seeded
				// defaults written out; otherwise reloadStats replaces the arrays and the seeded
				// values are dropped.
				if(PlayerPrefs.GetInt("has_filled_arrays_0",0) == 0)
				{
					PlayerPrefs.SetInt("has_filled_arrays_0",1);
					Debug.Log("Prepadding initial arrays");
					saveStats();
				}

				reloadStats();
				
			
				// The constructors register each plane. IDs 0-6 must stay consecutive for
				// isPreviousUnlocked and unlockEverything.
				new Airplane(0,"Snubby P", 0, 0, "No Description","fixed", "okMainBOOTY_snubby_p");
				new Airplane(1,"Todd P", 0, 0, "No Description","fixed", "okMainBOOTY_todd_p");
				new Airplane(2,"Single P", 0, 0, "No Description","fixed", "okMainBOOTY_single_p");
				
				new Airplane(3,"Nancy P", 0, 0, "No Description","fixed", "okMainBOOTY_nancy_p");
				new Airplane(4,"Prudence P", 0, 0, "No Description","fixed", "okMainBOOTY_prudence_p");
				new Airplane(5,"Larry P", 0, 0, "No Description","fixed", "okMainBOOTY_larry_p");
				new Airplane(6,"Rusty P", 0, 0, "No Description","fixed", "okMainBOOTY_rusty_p");

				// Saves again after loading, which also stores total_cash from the totalCash
				// getter.
				saveStats();



			}
			else
			{
				Debug.Log ("UpgradeManager:: Duplicate call to UpgradeManager.init()");
			} 
		}
	
	/// <summary>
	/// Reading totalCash here may recompute it from the star keys if the cache is dirty.
	/// </summary>
	public static void saveStats()
	{
		Serialiser.serialiseIntArray("airports_unlocked", airports_unlocked);
		Serialiser.serialiseIntArray("upgrades_unlocked", upgrades_unlocked);
		PlayerPrefs.SetInt("total_cash",totalCash);
		PlayerPrefs.SetInt("selected_airplane", selectedAirplane);
		PlayerPrefs.Save ();
	}

	public static void reloadStats()
	{
		airports_unlocked = Serialiser.loadIntArray("airports_unlocked", 255,-1);
		upgrades_unlocked = Serialiser.loadIntArray("upgrades_unlocked", 255,-1);

		selectedAirplane = PlayerPrefs.GetInt("selected_airplane", 0);
	}
	
	/// <summary>
	/// Out-of-range indexes log an error and return false rather than throwing.
	/// </summary>
	public static bool isAirportUnlocked(int index)
	{
		if(index < 0)
			Debug.LogError("isAirportUnlocked: invalid index < 0");
		else if(index >= airports_unlocked.Length)
			Debug.LogError("isAirportUnlocked: index out of bounds " + index + " of " + airports_unlocked.Length);
		else
			return airports_unlocked[index] > 0? true:false;
		return false;
	}
	
	/// <summary>
	/// Checks in order: the plane must be registered, ID 0 is free, then the two global purchases,
	/// then per-vehicle rules.
	/// </summary>
	public static bool isAirplaneUnlocked(int index)
	{
		if(AirportManager.airplaneFromId(index) != null)
		{
			if(index==0)
				return true;
			if(PurchaseManager.unlocked_everything)
				return true;
			if(PurchaseManager.CheckPurchase("flyplane_unlock_all_vehicles"))
				return true;
			
			
			// A cost of -1 marks a purchase-only plane, unlocked by the vehicle_unlocked_<ID>
			// purchase, such as vehicle_unlocked_3.
			if(AirportManager.airplaneFromId(index).cost == -1)
			{
				string vehicle_unlocked = "vehicle_unlocked_" + index;
				return PurchaseManager.CheckPurchase(vehicle_unlocked);
			}
			else
			{	
				// Uses the stored _totalCash, not the totalCash property, so it sees the last
				// computed value; with the zero costs set in init every registered plane passes.
				return _totalCash >= AirportManager.airplaneFromId(index).cost;
			}
		}
		
		return false;
	}
	
	public static bool isUpgradeUnlocked(int index)
	{
		if(index < 0)
			Debug.LogError("isUpgradeUnlocked: invalid index < 0");
		else if(index >= upgrades_unlocked.Length)
			Debug.LogError("isUpgradeUnlocked: index out of bounds " + index + " of " + upgrades_unlocked.Length);
		else
			return upgrades_unlocked[index] > 0? true:false;
		return false;
	}
	
	
	
	public static void setAirportUnlocked(int index)
	{
		if(index < 0)
			Debug.LogError("setAirportUnlocked: invalid index < 0");
		else if(index >= airports_unlocked.Length)
			Debug.LogError("setAirportUnlocked: index out of bounds " + index + " of " + airports_unlocked.Length);
		else
			airports_unlocked[index] = 1;
		// Saves even when the index was rejected.
		saveStats();
	}
	public static void setAirplaneUnlocked(int index)
	{
	}
	public static void setUpgradeUnlocked(int index)
	{
		if(index < 0)
			Debug.LogError("setUpgradeUnlocked: invalid index < 0");
		else if(index >= upgrades_unlocked.Length)
			Debug.LogError("setUpgradeUnlocked: index out of bounds " + index + " of " + upgrades_unlocked.Length);
		else
			upgrades_unlocked[index] = 1;
		saveStats();
	}
	
	public static void debug () {

		for(var i = 0; i < airports_unlocked.Length; i++)
		{
		}
	}
}
