/*
 * Drives level flow as static state. LoadLevel resets per-level systems and shows the loading
 * screen. continueLoading then instantiates the "lev_N" prefab, and LoadingComplete switches to
 * play. LevelComplete and LevelCrash end play, record progress and analytics, and show the result
 * screens. ClearLevel tears down everything a level set up. The selected airplane and play count
 * are kept in PlayerPrefs.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{
	public static int max_levels = 40;
	
	public static int _selectedAirplaneId = 0;
	/// <summary>
	/// The getter reads PlayerPrefs on every call, because loadedAirplaneOnce is never set here,
	/// so the setter stores the new value there.
	/// </summary>
	public static int selectedAirplaneId
	{
		get
		{
			if (!loadedAirplaneOnce)
				_selectedAirplaneId = PlayerPrefs.GetInt("selectedAirplaneId", 0);
			return _selectedAirplaneId;
		}
		set
		{
			_selectedAirplaneId = value;
			PlayerPrefs.SetInt("selectedAirplaneId", value);
			PlayerPrefs.Save();
		}
	}
	public static bool playing = false;
	public static bool loading = false;
	public static bool has_selected_one_level = false;
	public static int currentLevelID = -1;
	public static int levelCache = -1;
	private static GameObject levelInstance = null;

	private static bool loadedAirplaneOnce = false;
	
	public static int currentWorld = 0;
	static int retryCount = 0;
	
	public static void checkInterstitial()
	{
		// Only every third call tries an interstitial: calls 3, 6, 9 and so on.
		retryCount ++;
		if (retryCount % 3 == 0)
		{
			AdHandler.showInterstitialIfReady();
		}
	}
	
	static int _numplays_cache = -1;
	public static int numPlays
	{
		get
		{
			if (_numplays_cache == -1)
			{
				_numplays_cache = PlayerPrefs.GetInt("numPlays", 0);
			}
			return _numplays_cache;
		}
		// Any assignment stores the saved count plus one, and the assigned value is ignored.
		// Clearing the cache first makes numPlays reread the saved value. For example, a stored 5
		// becomes 6.
		set
		{
			_numplays_cache = -1;
			
			PlayerPrefs.SetInt("numPlays", numPlays+1);
			PlayerPrefs.Save();
		}
	}
	
	public static void doNextLevelAndInvokeRateScreen()
	{
		if (currentLevelID >= 12 && PlayerPrefs.GetInt("shownRateScreen") != 1 && !Persistent.shownRateScreen)
		{
			Moo_LevelSelectSimple.show ();
		}
		else
		{
			Moo_LevelSelectSimple.show ();
		}
	}

	public static void restartLevel()
	{
		GoogleAnalytics.LogEvent("Restarting Level: "+currentLevelID);
		checkInterstitial();
		MooHud.hideEverything();
		LoadLevel(currentLevelID);
	}
	
	public static int briefCache = -1;

	static float lastAdHideTime = 0;
	
	public static void tick()
	{

		// Editor-only shortcuts: C completes the level, and Shift+C also counts all loops as
		// gathered. Shift+N loads the next level ID.
		if (Persistent.inEditor)
		if (Input.GetKeyDown(KeyCode.C))
		{
			if (Input.GetKey (KeyCode.LeftShift))
				LoopScript.did_get_all_loops = true;
			LevelComplete();
		}
		
		if (Persistent.inEditor)
		if (Input.GetKeyDown(KeyCode.N) && Input.GetKey(KeyCode.LeftShift))
			LoadLevel(currentLevelID+1);
		
		
		// Every 2.5 s, the banner ad is hidden again while the player's vehicle is ready in play.
		if (Time.time > lastAdHideTime+2.5f)
		{
			if (playing && Motorcycle_Controller.self != null && Motorcycle_Controller.self.goodToGo)
				AdHandler.hideAdvert();
			lastAdHideTime = Time.time;
		}
		
	}
	
	public static void loadFromBrief()
	{
		ClearLevel();
		LoadLevel(briefCache);
	}

	public static void ShowBrief(int inLevel)
	{
		briefCache = inLevel;
		Moo_Brief.show();
	}

	public static void LoadLevel(int inLevel)
	{
		GoogleAnalytics.LogEvent("Loading Level: " + inLevel.ToString());
		
		RaceManager.resetEverything();
		
		// Round state for the online modes is kept in online mode and reset for offline play.
		if (!NetplayManager.onlineMode)
		{
			Game_Scavenge.resetValues();
			Game_Gather.resetValues();
		}

		has_selected_one_level = true;
		Moo_LoadingScreen.show();
		loading = true;

		// Nothing is instantiated here. The level ID waits in levelCache until continueLoading
		// builds it.
		levelCache = inLevel;

		LoopScript.reset();
		RaceManager.setPlayerCharacter(selectedAirplaneId);
		
		MooManager.hideAllMenus();
		Moo_LoadingScreen.show();
	}
	
	public static void continueLoading()
	{
		continueLoadingLevel(levelCache);
	}
	
	private static void continueLoadingLevel(int inLevel)
	{
		ClearLevel();
		levelCache = -1;
		
		string levelName = "lev_" + inLevel.ToString();
		try
		{
			// Resources.Load returns null for a missing prefab, and Instantiate then throws
			// ArgumentException. That is logged, yet currentLevelID is still set.
			levelInstance = (GameObject)(Object.Instantiate(Resources.Load(levelName, typeof(GameObject))));
		}
		catch (System.ArgumentException e)
		{
			Debug.LogError("Couldn't instantiate level "+inLevel+" Error: "+e);
		}
		
		currentLevelID = inLevel;
	}

	public static void LoadingComplete()
	{
		// LevelDetails is initialised before the HUD and camera are switched to play mode.
		LevelDetails.init();
		
		MooManager.hideAllMenus();
		MooHud.hideEverything();
		MooHud.showGameStuff();

		AdHandler.hideAdvert();
		
		CameraFollow2D.self.menumode = false;
		Persistent.toastTimer = 1;
		GoogleAnalytics.LogEvent("Total Levels Loaded: "+numPlays);
		playing = true;
		loading = false;
		
		BoatScript.cleanup();
		
		Game_Scavenge.clearCollected();
		Game_Gather.clearCollected();
	}
	
	public static bool isFreeplay
	{
		get
		{
			// Level ID 0 is freeplay, and -8 is the driving mode.
			return currentLevelID == 0;
		}
	}

	public static bool isDriving
	{
		get
		{
			return currentLevelID == -8;
		}
	}

	public static void PreCompleted()
	{
		MooHud.hideEverything();
	}
	
	public static void PreFailed()
	{
		MooHud.hideEverything();
	}

	public static void LevelComplete()
	{
		playing = false;
		
		Motorcycle_Controller.playerCar.finishRace();
		Persistent.self.totalCrashesWithoutVictory = 0;
		
		
		if (isDriving)
			GoogleAnalytics.LogEvent("Level Passed: Driving");
		
		if (isFreeplay)
		{
			GoogleAnalytics.LogEvent("Level Passed: Freeplay");
		}
		else
		{
				// Saved progress moves to one past the finished level only if that is not below
				// it, and never once it reads 44. For example, levelMax 5 becomes 6 after level 5
				// and stays 5 after level 3.
				if (PlayerPrefs.GetInt("levelMax", 0) <= currentLevelID  && PlayerPrefs.GetInt("levelMax") != 44)
					PlayerPrefs.SetInt("levelMax", currentLevelID+1);
			
			GoogleAnalytics.LogEvent("Level Passed: " + currentLevelID.ToString());
		}
		
		MooHud.hideEverything(); // fixes nitro button not hiding after completing level while holding boost
		Moo_LevelPassed.show();
	}

	public static void LevelCrash()
	{
		playing = false;
		Persistent.self.totalCrashesWithoutVictory++;
		
		// A too-close reason is reported as a plain crash.
		if (Persistent.crash_reason == Persistent.CRASH_REASON_TOOCLOSE)
			Persistent.crash_reason = Persistent.CRASH_REASON_CRASH;

		SoundHandler.playClip(SoundHandler.self.clip_Smashed_1, true);
		SoundHandler.playClip(SoundHandler.self.clip_Smashed_2, true);
		
		Moo_LevelFailed.show();
		
		if (isDriving)
			GoogleAnalytics.LogEvent("Level Failed: Driving");
		else if (isFreeplay)
		{
			GoogleAnalytics.LogEvent("Level Failed: Freeplay");
		}
		else
			GoogleAnalytics.LogEvent("Level Failed: " + currentLevelID);
		
		MooHud.hideEverything();
	}

	public static void ClearLevel(bool reloadingSameLevel = false)
	{
		// update pseudo singleton for day/night management
		DayNightManager.cleanup();
		// sort out scripts of destroyed level
		LevelScript.clearMe();
		// update our state to say we're not playing any level
		playing = false;

		// cleanup/destroy assets that level can spawn/change
		if (reloadingSameLevel || Persistent.forceTestLevels)
		{
			LevelDetails.ResetObjects();
		}
		else
		{
			LevelDetails.DeleteLevelAndObjects();
		
			if (!Persistent.waypointsSafe)
				WaypointManager.clearWaypoints();
		}
		WaypointManager.unClaimWaypoints();

		// deactivate missile/radar mode if it's on
		Game_Missile.cleanup();
		// hide tutorial stuff
		Game_Tutorial.cleanup();
		// deactivate target finding stuff, as that's level specific
		TargetLocator.cleanup();
		// clear ui for target indicator
			TargetDisplay.cleanup();
		
		// reset the text we set on the fail screen
		Moo_LevelFailed.reasonString = Moo_LevelFailed.reasonStringDefault;
		
		// SleepTimeout.SystemSetting hands screen dimming back to the OS.
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		iPhoneSettings.screenCanDarken = true;
		
		// destroy any Bezier Quads we made
		Bezier.clearBeziers();

		// hide hud stuff that was previously shown
		MooHud.hideEverything();

		// remove any dynamic marker marks we put in
		MeshRadar.clearTargets();
		MeshRadar.clearTargets();
		
		if (CameraFollow2D.self != null)
			CameraFollow2D.self.menumode = true;
		CameraFollow2D.gotoIntroPosition();

		AdHandler.hideAdvert();
		ControlHandler.resetJoysticks();

		reloadingSameLevel = false;
		
		ControlHandler.throttleDown = false;
		
		if (!reloadingSameLevel)
		if (levelInstance != null)
		{
			// DestroyImmediate removes the level at once, so the cleanup that follows in this call
			// no longer sees it.
			Object.DestroyImmediate(levelInstance);
		}
		Motorcycle_Controller.cleanup();
		Instructor.hideAll();
		
		Persistent.Toast("");
		
		if (!reloadingSameLevel)
		{
			// An ID of -1 means no level is loaded. isFreeplay and isDriving are both false then.
			currentLevelID = -1;
		}

		ControlHandler.hideControls();
		playing = false;
		LoopScript.reset();
		
		TextureCache.cleanMemory();
	}
}
