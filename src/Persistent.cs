/*
 * A singleton that holds global settings and flags as statics and drives per-frame game loops.
 * Awake keeps the first instance in self and runs one-time setup of the ad, upgrade, pool and race
 * managers; any later copy destroys itself. Start loads the saved graphics and control
 * preferences, writing defaults on the first run. LateUpdate eases Time.timeScale toward the
 * target set by the hint-pause calls. While time is stopped, LateUpdate runs the game-mode fixed
 * ticks itself, since FixedUpdate does not run at a zero time scale. The back-screen calls pause
 * and resume play around the exit menu.
 */
using UnityEngine;




public class Persistent : MonoBehaviour
{
	// ###################### SINGLETON/STATICS ######################
	public static bool drawDistanceLong = true;
	public static bool waypointsSafe = true;

	public GameObject water_solid;
	public GameObject water_trans;
	public static bool shadowsEnabled;
	public static bool forceTestLevels;
	public static bool suppressRaceFinish;
	public GameObject light_shadow;
	public GameObject light_shadowless;
	public GameObject testObject;
	public static Transform testTransform;
	

	public static bool upstairs = true;
	public static float AI_SPEED_OVERRIDE_MULTIPLIER = 0.5f;
	public static bool disableHints = true;
	
	public static void setTimeScale(float inVal)
	{
		Time.timeScale = inVal;
	}
	
	/// <summary>
	/// The shadow light is on with shadows, the shadowless one without.
	/// </summary>
	public static void setShadowsEnabled(bool inVal)
	{
		// Until the singleton exists, nothing happens, not even storing the flag or the
		// preference.
		if(Persistent.self != null)
		{
			shadowsEnabled = inVal;
			
			if(Persistent.self.light_shadow != null)
				Persistent.self.light_shadow.SetActive(inVal);
			
			if(Persistent.self.light_shadowless != null)
				Persistent.self.light_shadowless.SetActive(!inVal);
				
			PlayerPrefs.SetInt("shadows_enabled", inVal ? 1 : 0);
		}
		
	}
	
	/// <summary>
	/// For a long draw distance, every layer cull distance is left at 0, which makes the camera use
	/// its far plane. For a short one, listed layers are culled at 180 and two of them at 90.
	/// </summary>
	public static void setDrawDistance(bool inVal)
	{
		if(Persistent.self != null)
		{
			drawDistanceLong = inVal;
			
			int targ = 180;
			// LevelDetails gets an object distance of 120 for long and 80 for short.
			LevelDetails.CObjectDistance = inVal ? 120 : 80;
			
			// One entry per Unity layer, indexed by layer number.
			float[] cullDistances = new float[32];
			
			if(!inVal)
			{
				
				cullDistances[LayerMask.NameToLayer("ground_terrain")] = targ;
				cullDistances[LayerMask.NameToLayer("Default")] = targ;
				
				cullDistances[LayerMask.NameToLayer("bases")] = targ;
				cullDistances[LayerMask.NameToLayer("bases_mid")] = targ;
				cullDistances[LayerMask.NameToLayer("bases_Lower")] = targ;
				cullDistances[LayerMask.NameToLayer("car_only")] = targ;
				cullDistances[LayerMask.NameToLayer("Motorcycle")] = targ * .5f;
				
				cullDistances[LayerMask.NameToLayer("MUUUUUD")] = targ * .5f;
				
			}
					
			// CameraFollow2D.self must already exist at this point.
			CameraFollow2D.self.camera.layerCullDistances = cullDistances;
			
			PlayerPrefs.SetInt("draw_distance", inVal ? 1 : 0);
		}
		
	}
	
	
	public int totalCrashesWithoutVictory
	{
		get{ return _totalCrashesWithoutVictory; }
		set{_totalCrashesWithoutVictory = value;}
	}
	
	
	public float TotalTimeSinceHandedSwitch
	{
		get{ return _TotalTimeSinceHandedSwitch; }
		set{ _TotalTimeSinceHandedSwitch = value; }
	}
	public bool CountHandedSwitch
	{
		get{ return _CountHandedSwitch; }
		set{_CountHandedSwitch = value; }
	}
	
	/// <summary>
	/// True only in the Windows or macOS editor.
	/// </summary>
	public static bool inEditor
	{
		get
		{
			return Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor;
		}
	}
	
	public static bool forceTutorial;
	public static bool debugButtons;
	public static bool testing;
	public static bool minimalTesting;
	public static bool versionTesting;
	public static bool disableIntroHints;
	public static bool disableAds = true;
	public static bool disableIAS;
	
	public static int handed;
	public static bool accelerometer;
	public static bool analogue;
	
	private int _totalCrashesWithoutVictory = 0;
	private float _TotalTimeSinceHandedSwitch = 0.0f;
	private bool _CountHandedSwitch = false;
	public int MaxLevelsUnlocked=0;
	
	public static bool debug_enable_levels = false;
	public static bool debug_disable_arrows;
	public static bool disableVeins = true;
	public static bool lockCamera;
	public static bool isShowingInterstitial;
	
	static bool m_created = false; /* marked-once flag */
    public static Persistent self = null; /* singleton reference */
	public bool mDisableUnstick = true;
	
	public static bool frustration = true;
	public int TotalLevels = 40;
	
	
	public GameObject sourceFire;
	
	public static bool inBackScreen;
	public MooMenu backScreen;
	public GameObject gui_main;
	
	public GameObject fakePlane;
	public GameObject fakePlane2;
	public GameObject radar_quad;
	public GameObject velo_quad;
	public GameObject altimeter_quad;
	
	public AudioSource hitSource;
	
	public static bool shownRateScreen;
	
	public MooSubText toastie;

	public static int toastTimer = -1;
	
	public GameObject introMenu;
	
	// ###################### STATICS ######################	
	
	public static bool isMobile()
	{
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}
	
	/// <summary>
	/// A hint pause is in effect whenever the time-scale target is exactly 0.
	/// </summary>
	public static bool isPausedForHint{get{return swooshTarg == 0f;}}
	/// <summary>
	/// toastTimer is -1 while no toast shows; otherwise it counts down from 80 fixed steps.
	/// </summary>
	public static bool isToastShowing{get{return toastTimer > -1;}}





	public static int crash_reason;
	/// <summary>
	/// This reason code has no initializer, so its value is 0.
	/// </summary>
	public static int CRASH_REASON_TOOCLOSE;
	public static int CRASH_REASON_CRASH = 1;
	public static int CRASH_REASON_ROUGH_LANDING = 2;
	public static int CRAASH_REASON_OUT_OF_MISSILES = 3;
	public static int CRAASH_REASON_OOB = 4;
	
	public PhysicMaterial mat_slippy;
	public PhysicMaterial mat_notslippy;



	/// <summary>
	/// Every set is also logged as an error, with the new value.
	/// </summary>
	public static bool paused{get{return _paused;}set{_paused = value;Debug.LogError("paused called from ..." + value);}}
	
	public static bool _paused;
	public static bool ignoreOnePause;
	
	/// <summary>
	/// Returns false until the singleton exists.
	/// </summary>
	public static bool disableUnstick
	{
		get
		{
			if(self != null)
				return self.mDisableUnstick;
			return false;
		}
		
	}
		
	void Start()
	{
		Debug.Log("Persistent.Start()");
		
		// First run only: shadows and the long draw distance are stored as off, then
		// settings_exist is set so later runs keep the user's choices.
		if(PlayerPrefs.GetInt("settings_exist", 0) == 0)
		{
			
			int qualityLevel = QSettings.getQualityLevel();
			Debug.Log("Loading Quality Settings: " + qualityLevel);
			
		    PlayerPrefs.SetInt("shadows_enabled", 0);
			PlayerPrefs.SetInt("draw_distance", 0);
		
			
			PlayerPrefs.SetInt("settings_exist", 1);
			
			PlayerPrefs.Save();
		}
		
		// The saved values are applied here. These setters need self, which Awake has already set
		// on the kept instance.
		Persistent.setShadowsEnabled(PlayerPrefs.GetInt("shadows_enabled", 0) > 0);
		Persistent.setDrawDistance(PlayerPrefs.GetInt("draw_distance", 0) > 0);
		RaceManager.hideAI(PlayerPrefs.GetInt("ai_hidden", 0) > 0);
		
		ControlHandler.right_enabled = PlayerPrefs.GetInt("right_enabled", 1) > 0;
		ControlHandler.tilt_enabled = PlayerPrefs.GetInt("tilt_enabled", 0) > 0;
	}
	
	void Awake()
	{
		
		// A helper transform with a gravity-free Rigidbody is made on every Awake, before the
		// singleton check.
		testTransform = new GameObject("!_TestTransform").transform;
		testTransform.gameObject.AddComponent<Rigidbody>();
		testTransform.rigidbody.useGravity = false;
		
		if(minimalTesting)
			Moo_Intro.showWarning = true;
		// In the editor or in minimal testing, all preferences are wiped once. Setting the key
		// afterwards stops the wipe from repeating.
		if(minimalTesting || inEditor)
		{
			string resetKey = "force_reset_27_07_2015_04";
			if(PlayerPrefs.GetInt(resetKey, 0) == 0)
			{
				Debug.Log("Forced reset!");
				Moo_Intro.showWiped = true;
				PlayerPrefs.DeleteAll();
				PlayerPrefs.Save();
				PlayerPrefs.SetInt(resetKey, 1);
			}
		}
		
		
		if(Persistent.inEditor)
		{
			// -1 leaves the frame rate at the platform default.
			Application.targetFrameRate = -1;
			
			RootLoader.checkLoaded();
			
		}
		else 
		{

			Application.targetFrameRate = 45;
			Application.targetFrameRate = -1;
		}
		
		// m_created is static, so only the first Persistent to wake becomes self and runs the
		// setup. Any later one destroys its own game object.
		if(!m_created)
		{
			m_created = true;
			Persistent.self = this;
			
			AdHandler.init(false);
			
			UpgradeManager.init();
			
			PoolManager.init();
			RaceManager.resetEverything();
			
			TextureCache.unloadUnused();
			
		}
		else
		{
			GameObject.Destroy(this.gameObject);
			
		}
		
		
	}
	
	/// <summary>
	/// Picks the largest banner that fits the width left after ReservedWidth, then checks the
	/// reserved height scaled by the screen height over 480. A reserved height of 0 or less means
	/// no height limit. Example: a 1024x768 screen with ReservedWidth 0 and ReservedHeight 40
	/// passes the 728 width test, and 40 × 1.6 = 64 is under 90 but at least 60, giving the 468x60
	/// banner. When nothing fits, an error is logged and the smart banner is returned.
	/// </summary>
	public AdmobAd.BannerAdType GetBannerType(float ReservedWidth, float ReservedHeight, bool SmartIfPossible = false, string AnalyticsScreenName = "Unknown")
	{
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		
		AdmobAd.BannerAdType AdType = AdmobAd.BannerAdType.Universal_SmartBanner;
		// If both reservations are zero or less and SmartIfPossible is set, the smart banner is
		// kept.
		if (ReservedWidth <= 0 && ReservedHeight <= 0 && SmartIfPossible == true)
		{
			AdType = AdmobAd.BannerAdType.Universal_SmartBanner;
		}
		else if (screenWidth >= 728 + ReservedWidth)
		{
			if (ReservedHeight * (screenHeight/480) >= 90 || ReservedHeight <= 0)
			{
				AdType = AdmobAd.BannerAdType.Tablets_IAB_LeaderBoard_728x90;
			}
			else if (ReservedHeight * (screenHeight/480) >= 60)
			{
				AdType = AdmobAd.BannerAdType.Tablets_IAB_Banner_468x60;
			}
			else if (ReservedHeight * (screenHeight/480) >= 50)
			{
				AdType = AdmobAd.BannerAdType.Universal_Banner_320x50;
			}
			else
			{
				GoogleAnalytics.LogError("Height too small for banner ads! (" + AnalyticsScreenName + ")", false);
			}
		}
		else if (screenWidth >= 468 + ReservedWidth)
		{
			if (ReservedHeight * (screenHeight/480) >= 60 || ReservedHeight <= 0)
			{
				AdType = AdmobAd.BannerAdType.Tablets_IAB_Banner_468x60;
			}
			else if (ReservedHeight * (screenHeight/480) >= 50)
			{
				AdType = AdmobAd.BannerAdType.Universal_Banner_320x50;
			}
			else
			{
				GoogleAnalytics.LogError("Height too small for banner ads! (" + AnalyticsScreenName + ")", false);
			}
		}
		else if (screenWidth >= 320 + ReservedWidth)
		{
			if (ReservedHeight * (screenHeight/480) >= 50 || ReservedHeight <= 0)
			{
				AdType = AdmobAd.BannerAdType.Universal_Banner_320x50;
			}
			else
			{
				GoogleAnalytics.LogError("Height too small for banner ads! (" + AnalyticsScreenName + ")", false);
			}
		}
		else
		{
			GoogleAnalytics.LogError("Width too small for banner ads! (" + AnalyticsScreenName + ")", false);
		}
		return AdType;
	}
	
	private int fixedFrameCount = 0;
	
	void OnApplicationFocus(bool focusStatus)
	{
	}
	
	/// <summary>
	/// Leaving or returning to the app during a multiplayer game disconnects it, unless
	/// ignoreOnePause is set. On return, the netplay menu is shown and the flag is cleared, so it
	/// covers only one pause cycle.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus)
		{
			if(NetplayManager.inMultiplayerGame && !ignoreOnePause)
				NetplayManager.disconnect();
		}
		else
		{
			if(!ignoreOnePause && NetplayManager.inMultiplayerGame)
			{
				NetplayManager.disconnect();
				Moo_Netplay.show();
			}
			ignoreOnePause = false;
		}
	}
	
	/// <summary>
	/// Sets the target to 0, so LateUpdate eases time to a stop. The instant option skips the
	/// easing.
	/// </summary>
	public static void doHintPause(bool instant=false)
	{
		swooshTarg = 0;
		SoundHandler.pauseAll();
		if(instant)
			Persistent.setTimeScale(0);
	}
	public static void undoHintPause()
	{
		swooshTarg = 1;
		SoundHandler.unPauseAll();
	}
	
	/// <summary>
	/// A target of 0.4 slows the game to 40% speed through the same easing.
	/// </summary>
	public static void halfPause()
	{
		swooshTarg = .4f;
	}
	private bool did_show_intro;
	static float swooshTarg = 1;
	
	void LateUpdate()
	{
		// The intro menu is shown on the first LateUpdate only.
		if(!did_show_intro)
		{
			did_show_intro = true;
			
			inBackScreen = false;
			
			Moo_Intro.show();
		}
		
		
		if(!inBackScreen)
		{
			if(Time.timeScale != swooshTarg)
			{
				// Each frame moves 1/20 of the gap, then snaps once within 0.05. Example: easing
				// from 1 toward 0 goes 0.95, 0.9025 and so on, and takes about 59 frames to snap
				// to 0.
				Time.timeScale += ((swooshTarg - Time.timeScale))/20f;
				if(Mathf.Abs(Time.timeScale - swooshTarg) < .05f)
					setTimeScale(swooshTarg);
			}
			
			
			// FixedUpdate does not run while time is stopped, so the same fixed ticks run here
			// once per frame instead.
			if(Time.timeScale == 0)
			{
				LevelScript.fixedTick();
				Instructor.self.FixedUpdate();
				
				Game_Missile.fixedTick();
				Game_Hoopy.fixedTick();
				Game_Tutorial.fixedTick();
				Game_Gather.fixedTick();
				Game_Scavenge.fixedTick();
			}
		}
		// These run every frame, even while the back screen shows.
		LevelManager.tick();
		BoatScript.staticUpdate();
		Billboarder.StaticUpdate();
	}
	
	




	/// <summary>
	/// -1 means escape handling is armed. After the back screen opens, it waits 10 calls before
	/// reacting again.
	/// </summary>
	static int ignoreEscapeCount = -1;
	static bool escWasDown = false;
	
	
	public static void checkEscapeKeyForExitScreen()
	{
		if(ignoreEscapeCount > -1)
			ignoreEscapeCount--;
		if(ignoreEscapeCount == -1 && self != null && !inBackScreen && !inBackScreen)
		{
			// Only a release that follows a press already seen by this method opens the back
			// screen.
			if(Input.GetKeyUp(KeyCode.Escape))
			{
				if(escWasDown)
				{
					ignoreEscapeCount = 10;
					
					escWasDown = false;
					
					showBackScreen();
	
				}
				escWasDown = false;
			}
			if(Input.GetKeyDown(KeyCode.Escape))
				escWasDown = true;
			
		}
		
		
	}
	
	/// Toast
	
	public static string lastToastText=string.Empty;
	/// <summary>
	/// Shows the message only when no toast is showing, but logs it as an error either way.
	/// </summary>
	public static void ToastIfEmpty(string inString)
	{

		if(Persistent.toastTimer < 0)
			Persistent.Toast(inString);
		Debug.LogError("ERROR: " + inString);
	}
	
	public static void Toast(string inString)
	{
		if(self != null)
		{
			lastToastText = inString;
			Persistent.self.toastie.text = inString;
			Persistent.self.toastie.gameObject.SetActive(true);
			// 80 fixed steps. FixedUpdate counts this down and hides the toast when it reaches -1.
			Persistent.toastTimer = 80;
		}
		
	}
	
	void FixedUpdate()
	{
		LevelScript.fixedTick();
		
		Game_Missile.fixedTick();
		Game_Hoopy.fixedTick();
		Game_Tutorial.fixedTick();
		Game_Gather.fixedTick();
		Game_Scavenge.fixedTick();
		
		if(Persistent.toastTimer > -1)
		{
			Persistent.toastTimer--;
			
			if(Persistent.toastTimer == -1)
				Persistent.self.toastie.gameObject.SetActive(false);
		}
		
		// Counts fixed steps only while the back screen is closed.
		if(!inBackScreen)
			fixedFrameCount++;
	}
	
	bool shiftDown;
	

	void Update()
	{
		
		
		shiftDown = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
		

		
		
		// Editor-only keys: R restarts the level, F8 logs level progress, Shift+F9 wipes the
		// preferences, and F6 turns on testing.
		if( Persistent.inEditor )
		{
			if(Input.GetKeyDown(KeyCode.R) && LevelManager.playing)
			{
				
				LevelManager.restartLevel();
			}
			
			if(Input.GetKeyDown(KeyCode.F8))
			{
				Debug.Log(" CL " + LevelManager.currentLevelID);
				Debug.Log(" LM " + PlayerPrefs.GetInt("levelMax", 0));
			}
			if(Input.GetKeyDown(KeyCode.F9) && shiftDown)
			{
				PlayerPrefs.DeleteAll();
				PlayerPrefs.Save();
				Debug.Log("donesies, reset now!");
			}
			
			
			if(Input.GetKeyDown(KeyCode.F6))
			{
				Persistent.testing = true;
			}
		}


		
		

	}
	
	/// <summary>
	/// Time is frozen only in a multiplayer game. While a level is playing, the bikes are paused
	/// and the radar hidden. The game camera, the current menu and the advert are switched off
	/// before the back screen pops up.
	/// </summary>
	public static void showBackScreen()
	{
		if(NetplayManager.inMultiplayerGame)
			Persistent.setTimeScale(0);
		
		Persistent.inBackScreen = true;
		CameraFollow2D.self.GetComponent<Camera>().enabled = false;
		if(LevelManager.playing)
		{
			Motorcycle_Controller.pause();
			
			MooHud.hide(MooHud.self.radar_quad);
		}
		
		if(MooManager.self.currentMenu != null)
			MooManager.self.currentMenu.gameObject.SetActive(false);
		
		self.backScreen.set_popped_by_manager();
		self.backScreen.gameObject.SetActive(true);
		self.backScreen.popUp();
		
		AdHandler.hideAdvert();
	}
	/// <summary>
	/// Undoes showBackScreen. Time scale is always set back to 1, and the current menu refreshes
	/// its ad.
	/// </summary>
	public static void hideBackScreen()
	{
		Persistent.setTimeScale(1);
		Persistent.inBackScreen = false;
		CameraFollow2D.self.GetComponent<Camera>().enabled = true;
		
		if(LevelManager.playing)
		{
			Motorcycle_Controller.unpause();
			MooHud.show(MooHud.self.radar_quad);
		}
		    
		
		self.backScreen.gameObject.SetActive(false);
		if(MooManager.self.currentMenu != null)
			MooManager.self.currentMenu.gameObject.SetActive(true);
		
		if(MooManager.self.currentMenu != null)
			MooManager.self.currentMenu.updateAdMob();
	}
}
