/*
 * Controls one racing vehicle, whether the local player, an AI opponent or a network car. Input or
 * waypoint-following AI becomes steering, motor torque, brake torque and sideways stiffness that
 * FixedUpdate pushes into four Suspension wheels; the class also runs weapons, trigger zones,
 * camera targets, audio and a hang-and-drop respawn. Start wires up suspensions, gears, camera and
 * the first waypoint, or destroys the object when no level is selected and no network room is
 * joined. Each FixedUpdate runs doControls, then elasticity, then the physics helpers, then
 * respawn checks, and reports waypoint progress to RaceManager; Update handles keys, the
 * out-of-bounds timer, suspension ticks and fork visuals. Static members reach every car through
 * LevelDetails.self.spawnedCars, and self and playerCar point at the local player's car.
 */
using UnityEngine;
using System.Collections.Generic;

public class Motorcycle_Controller : MonoBehaviour
{
    public const string LOADING_STRING = "MAINBOOTY_police1";
	[HideInInspector]
	public PhotonView myPhotonView;
	[HideInInspector]
	public CarSync myCarSync;
	/// <summary>
	/// When true, isPlayerVehicle returns false whatever myID is, so a network car never reads
	/// local input, triggers or camera code.
	/// </summary>
	public bool isNetworkVehicle;
	
	/// <summary>
	/// If left empty, Start first looks for an RPMSettings component and adds one if none exists.
	/// doEnginePitch reads its gear bands, pitch values and wind settings every fixed step.
	/// </summary>
	public RPMSettings myGears;
	/// <summary>
	/// Consumed once by checkIfStuck. A value above zero makes the waypoint lookup start that many
	/// indices further on, forces a respawn through doUnstick(true), and then resets the field to
	/// 0.
	/// </summary>
	public int headStartAmount;
	
    /// <summary>
    /// weapon_none marks an empty slot and weapon_random starts the flicker selection in setWeapon.
    /// updateRandomWeapon maps selection indices 0 to 4 onto missile, cannon, stopsign, oilslick
    /// and boost.
    /// </summary>
    public enum WeaponType
    {
        weapon_none,
        weapon_random,
        weapon_missile,
        weapon_cannon,
        weapon_stopsign,
        weapon_oilslick,
		weapon_boost,
		weapon_spare
    }

	// bubbles for tunnels
	public static List<int> bubbles = new List<int>(){1,2,3,4,5,6};
	
	/// <summary>
	/// Gates the downforce in applyTractionControl. m_stickyFactorAir scales the downward push at
	/// each wheel that is off the ground, while grounded wheels use m_stickFactorGround.
	/// </summary>
	public bool m_sticky;
	public float m_stickyFactorAir;
	
	private Transform _thisTransform;
	
    /// <summary>
    /// A value of 0 on a car that is not a network car marks the local player. The same id keys
    /// RaceManager positions and distances, and it is passed to setTexture in Start.
    /// </summary>
    public int myID;
    public int myCharacter;
    /// <summary>
    /// Start tries to retexture the car only when this array is non-empty and cabin or cabin_dp is
    /// assigned; otherwise it logs that the material could not be set.
    /// </summary>
    public Renderer[] materialList;
    public TextMesh debugText;
	
    /// <summary>
    /// FixedUpdate compares these with the rigidbody's centre of mass every step and reapplies them
    /// when they differ, so changing them at runtime takes effect on the next physics step.
    /// </summary>
    public float m_CenterOfMassVertical = 0.0f;
    public float m_CenterOfMassForward = 0.0f;

    /// <summary>
    /// When true, doControls drives the car from waypoints instead of ControlHandler. Start clears
    /// it for the player, pressing up in Update clears it again, and finishRace sets it so the
    /// player's car drives itself after finishing.
    /// </summary>
    public bool m_AIEnabled;
    /// <summary>
    /// Recomputed every FixedUpdate in calculatePositionAndElasticity. It is always true for the
    /// player's own car, and for AI cars it only gates the puff effect when a boost fires.
    /// </summary>
    public bool m_AI_near_player;

    //
    // race final statuses
    // 
    [HideInInspector]
    public int currentLap;

    /// <summary>
    /// Set once by finishRace. While true, cabin toggling, HUD icons, weapon sounds and camera
    /// retargeting from triggers are skipped for the player.
    /// </summary>
    [HideInInspector]
    public bool m_finishedRace;

    /// <summary>
    /// Derived in Start from the character index: odd values set it. For example, character 3 gives
    /// 3 % 2 == 1, so the flag is true.
    /// </summary>
    [HideInInspector]
    public bool isDoubleDecker;

    // 
    // animation positions for weapons and stuff
    // 
    public GameObject weapon_spawn_point;
    /// <summary>
    /// Rear spawn point for dropped weapons; the detail objects below are the visible weapon models
    /// that setWeapon and hideWeaponDetails switch on and off.
    /// </summary>
    public GameObject weapon_spawn_point_rear;
    public GameObject weapon_detail_rocketlauncher;
    public GameObject weapon_detail_cannon;
    public GameObject weapon_detail_stopsign;
    public GameObject weapon_detail_oilslick;
    /// <summary>
    /// The hook holder and hook are shown while the car hangs during a respawn and hidden again by
    /// hideWeaponDetails when it is released.
    /// </summary>
    public GameObject weapon_detail_hookholder;
    public GameObject weapon_hook;
    public GameObject steering_wheel;

    /// <summary>
    /// Active only while the player is in cabin view; setCabin switches it on and off with that
    /// view.
    /// </summary>
    public GameObject rear_camera;

    /// <summary>
    /// Signed heading error in degrees, in the range -180 to 180, stored by doControls. FixedUpdate
    /// reads it to scale AI steering, so it always lags one control pass behind the car's actual
    /// heading.
    /// </summary>
    private float _lastKnownDeltaAngle = 0;

    /// <summary>
    /// _skidTarg is rebuilt each step from sideways slip, and _skidFollow (twice that value) is
    /// subtracted from the slide stiffness targets in FixedUpdate.
    /// </summary>
    private float _skidTarg;
    private float _skidFollow;

    private bool _has_reached_one_waypoint;

    /// <summary>
    /// Pooled weapon object parented to the spawn point while held. setWeapon returns it to the
    /// pool when replaced, and launchCurrentWeapon clears it after deploying. It stays null for
    /// boost, which has no object.
    /// </summary>
    private Weapon _currentWeaponObject;
    /// <summary>
    /// Both hold absolute Time.time deadlines, not durations; the weaponSkidTime and
    /// weaponSpinoutTime setters turn a duration into a deadline.
    /// </summary>
    private float _weaponSkidTime;
    private float _weaponSpinoutTime;
    private bool _nextSpinoutLeft;

    /// <summary>
    /// _isUnsticking is true while the car hangs frozen after a respawn. _unstickDropTime is the
    /// earliest moment it may be released, and _unstickRestorationPoint is the waypoint claimed for
    /// the drop.
    /// </summary>
    private bool _isUnsticking;
    private float _unstickDropTime;
    private Waypoint _unstickRestorationPoint;

    /// <summary>
    /// AI cars fire once m_AI_maximum_weapon_hold_time has passed since this moment, even without a
    /// target.
    /// </summary>
    private float _timeWeaponWasAcquired;

    private bool _ignoreOtherCars;
    private float _startTime;

    /// <summary>
    /// Zeroed by doUnstick and decremented when an OOBTrigger is left; the out-of-bounds respawn
    /// itself runs on _OOBCounter.
    /// </summary>
    private int _numOOBTriggers;
    /// <summary>
    /// Flicker state for random weapon selection. The delay grows after each step, the end time
    /// fixes the total duration, and _tempWeaponSelection holds the candidate index currently shown
    /// on the HUD.
    /// </summary>
    private float _weapon_flicker_delay_current;
    private float _weapon_flicker_end_time;
    private float _weapon_flicker_next_time;
    private bool _choosingWeapon;
    private int _tempWeaponSelection;
    private WeaponType _currentWeapon;
    private int launchFrameCount = 0;

    //
    // boost mode
    //
    private float _boostTime;

    public static float timeLeft = 1f;

	public policeSirens mySiren;

    public float m_maxVel;
    public float m_maxAng;

    public float skidThresh = 2.5f;
    public float skidSoundThresh = 5.5f;

    public float flyTriggerForceHorz = 10f;
    public float fluTriggerForceVert = 10f;

    public int bodyMatIndex = 1; // which material slot to use in the body material

    /// <summary>
    /// Per-wheel downforce factor for grounded wheels. It is multiplied by 9.8, and by a further 50
    /// inside gravity zones, in stickSuspension.
    /// </summary>
    public float m_stickFactorGround = 1.4474f;

    /// <summary>
    /// Thresholds are in degrees and are compared with getRollDegrees and getPitchDegrees. The
    /// forces are added straight to angular velocity each physics step while the car is fully
    /// airborne.
    /// </summary>
    public bool m_AirCorrectEnabled = true;
    public float m_AirCorrectZThresh = 0.1f;
    public float m_AirCorrectZForce = 4444f;
    public float m_airCorrectXThresh = 0.1f;
    public float m_AirCorrectXForce = 4444f;

    /// <summary>
    /// When the local roll rate exceeds the trigger value, all four slide targets drop by
    /// min(|rate| × multiplier, cap). For example, a rate of 3 shakes the camera (above 2) and
    /// gives 1.5, which is capped to 1.
    /// </summary>
    public bool m_useSkidCorrection = true;
    public float m_SkidCorrectionMultiplier = 0.5f;
    public float m_SkidCorrectionCap = 1f;
    public float m_SkidCorrectionTriggerVal = 1f;
    public float m_SkidCorrectionShakeVal = 2f;

    public bool debugDrawText = true;
    public float m_CameraChaseDistance = 7f;
    /// <summary>
    /// Seconds between the player finishing and FixedUpdate calling LevelComplete or LevelCrash.
    /// </summary>
    public float m_raceFinishTimeoutDelay = 2.4f;

    // 
    // ai options
    //
    public float m_AIMinimumSteeringAngle = 5f;
    /// <summary>
    /// With the defaults, an AI car ahead of the player runs at 0.85 of its torque and speed, and
    /// one behind runs at 1.1.
    /// </summary>
    public float m_AI_elasticity_Speedup = 0.1f;
    public float m_AI_elasticity_Slowdown = 0.15f;

    /// <summary>
    /// Pickups are chased when they lie within the check radius, further ahead than the forward
    /// avoidance distance, and between 1.4 and the side distance to the left or right.
    /// </summary>
    public float m_AI_bonus_check_radius = 24f;
    public float m_AI_bonus_check_side_distance = 7f;
    public float m_AI_avoidance_check_side_distance = 5f;
    public float m_AI_avoidance_check_forward_distance = 12f;
    /// <summary>
    /// After this many seconds of holding a weapon, an AI car fires it even with no target; an AI
    /// car within the player distance threshold counts as near the player.
    /// </summary>
    public float m_AI_maximum_weapon_hold_time = 6f;
    public float m_AI_player_distance_threshold = 10f;

    //
    // Car Physics stats
    //
    public float m_EngineSpeedMax = 8f;
    public float m_EngineTorqueMax = 500f;
    public float m_Steering_Spinout_Torque = 500f;

    /// <summary>
    /// At full forward speed the steering limit drops to (1 − 0.6) of m_SteeringMaxAngle.
    /// m_SteeringErrorFactor is the jitter passed to waypoint lookups, and m_SteeringSpeed divides
    /// the AI's steering smoothing.
    /// </summary>
    public float m_SteeringLimitAtSpeedFactor = 0.6f;
    public float m_SteeringMaxAngle = 15f;
    public float m_SteeringErrorFactor = 0.25f;
    public float m_SteeringSpeed = 6f;

    public bool m_SkidEnabled = true;
    /// <summary>
    /// A skid needs forward speed above m_SkidSpeedCuttof and sideways speed above
    /// m_SkidSidewaysCutoff. m_SkidDefaultStiffness is the value every slide target is reset to
    /// each step.
    /// </summary>
    public float m_SkidSidewaysCutoff = 0.25f;
    public float m_SkidSpeedCuttof = 10f;
    public float m_SkidDefaultStiffness = 1f;

    public bool m_UnstickEnabled = true;
    public float m_UnstickTime = 2f; // time to wait stuck in same location before initiating restore
    public float m_UnstickHeight = 4f;

    //
    // waypoint controls
    // 
    private int m_nextWaypointIndex = -1;

    //
    // elastic stuffs
    // 
    private float _elastic_AI_multiplier = 1f;

    //
    // finish/crash stuffs
    //
    private float _raceFinishTimeoutTime = -1f; // this gets set when a car finishes the track

    /// <summary>
    /// participants that have a special unique id given to a pickup in a mp game
    /// </summary>
    [HideInInspector]
    public List<byte> pendingCoinID = new List<byte>();

    //
    // oobstuff
    //
    private float _OOBCounter = -1f;

    //
    // weapon selection
    //
    public float m_weapon_flicker_delay_start = 0.05f;
    /// <summary>
    /// The first flicker step waits 0.05 s and each later step waits 1.1 times longer, until 1.4 s
    /// in total have passed; that comes to roughly 14 steps.
    /// </summary>
    public float m_weapon_flicker_totalTime = 1.4f;

    //
    // sound parammmmms
    //
    public float skidVolumeMultiplier = 8f;
    /// <summary>
    /// skidVolumeActual eases toward skidVolumeTarg at skidVolumeSpeed per second in
    /// applySkidSounds and drives the three skid sources.
    /// </summary>
    private float skidVolumeTarg = 8f;
    private float skidVolumeActual = 8f;
    public float skidVolumeSpeed = 2f;

    // map restart piggyback
    public Vector3 start_position = Vector3.zero;

    public AudioSource source_engine;
    public AudioSource source_siren;
    public AudioSource source_weapon;
    public AudioSource source_skid;
    public AudioSource source_skid_mud;
    public AudioSource source_skid_water;
	public AudioSource source_wind;
	
	public float enginePitch = 0f;

    /// <summary>
    /// Scales the steering target. The player's value comes from ControlHandler each step, and AI
    /// cars set it to 1.
    /// </summary>
    public float horzAmount = 1f;

    public static float altitude = 0f;

    /// <summary>
    /// Per-character multipliers read from UpgradeManager in Start and applied to speed and torque.
    /// </summary>
    private float _UpgradeSpeedModifier = 1f;
    private float _UpgradeTorqueModifier = 1f;

    public static bool isControllable = true;

    /// <summary>
    /// Set in Start for the player's vehicle only. The boostTime setter checks this static rather
    /// than the car itself before showing the boost emitter.
    /// </summary>
    public static Motorcycle_Controller self;
    public static Motorcycle_Controller playerCar;

    private Transform parentTransform;
    private Transform dummyTransform;

    /// <summary>
    /// All four must be assigned: Start sets their owner and initialises them, and most per-step
    /// code calls into them without null checks.
    /// </summary>
    public Suspension suspensionFR;
    public Suspension suspensionFL;
    public Suspension suspensionRR;
    public Suspension suspensionRL;

    public GameObject cabin;
    public GameObject cabin_dp;
    public GameObject forkRear;
    public GameObject forkFront;

    /// <summary>
    /// The target values are set from input every physics step, and the follow values ease toward
    /// them: speed by a seventh of the gap, steering as described in FixedUpdate.
    /// </summary>
    private float targSpeed;
    private float targSteer;
    private float followSpeed;
    private float followSteer;

    /// <summary>
    /// Cleared at the start of every doControls call and then set again from input or AI logic, so
    /// they only ever describe the current step.
    /// </summary>
    public bool accelDown;
    public bool revDown;
    public bool rotLeftDown;
    public bool rotRightDown;
    public bool handbrakeDown;
    public bool brakeDown;

    public GameObject brakeLight1;
    public GameObject brakeLight2;

    public GameObject camTargPos;
    public GameObject camTargPosDash;
    public GameObject camTargPosTunnel;
    public GameObject camTargPosUpsideDown;

    public ParticleSystem sparker;
    public ParticleSystem emitter_boost;

    /// <summary>
    /// Set by the static pause and unpause methods and read by goodToGo.
    /// </summary>
    private bool paused;
    private bool didShowWeaponMessage;
    private bool didShowRollingStart;
    private bool didShowGo;

    public Vector3 apple;

    private bool _usingCabinView;

    private float floatingRPMTarg;
    private float floatingRPMActual;

    /// <summary>
    /// Avoidance flags rebuilt by doControls each step. findNextWaypoint reads them to choose a
    /// lane and to turn off steering error.
    /// </summary>
    private bool _nav_vehicleOnLeft;
    private bool _nav_vehicleOnRight;
    private bool _nav_vehicleAheadLeft;
    private bool _nav_vehicleAheadRight;
    private bool _nav_vehicleBehindLeft;
    private bool _nav_vehicleBehindRight;
    private bool _nav_leftTurnIsForPickup;
    private bool _nav_rightTurnIsForPickup;
    private bool _nav_sideVehicleIsAhead;
    private bool _nav_isAvoiding;

    /// <summary>
    /// Incremented on every OnCollisionStay with a non-Ground object and reset to 0 on exit; any
    /// value above zero gives the camera its contact FOV.
    /// </summary>
    private int _numVehiclesTouchingUs;
    private bool _return_to_cabin;
    private bool _must_return_camera_after_tunnel;
    /// <summary>
    /// Zone counters are incremented on trigger enter and decremented on exit, clamped at 0. The
    /// _in_* properties test whether a counter is above zero, so overlapping zones of one kind
    /// nest.
    /// </summary>
    private int _tunnelCount;
    private int _mudCount;
    private int _hoopCount;
    private bool _must_return_camera_after_gravity;
    private int _gravityCount;
    private int _stairCount;

    /// <summary>
    /// Rebuilt from zero each FixedUpdate by adding brake and handbrake amounts, then sent to the
    /// suspensions.
    /// </summary>
    private float brakeFactorFR;
    private float brakeFactorFL;
    private float brakeFactorRR;
    private float brakeFactorRL;

    private bool _accelWasReleased;
    /// <summary>
    /// Counted in FixedUpdate but read in Update, which ticks the suspensions and their late ticks
    /// only when the count is even.
    /// </summary>
    private int _fixedFrameCount;

    // new stuff added for trickier physics.

    public float slideFactorFRtarg = 0.99f;
    public float slideFactorFLtarg = 0.99f;
    public float slideFactorRLtarg = 0.99f;
    public float slideFactorRRtarg = 0.99f;

    public float slideFactorFR = 0.099f;
    public float slideFactorFL = 0.099f;
    public float slideFactorRL = 0.099f;
    public float slideFactorRR = 0.099f;

    /// <summary>
    /// Captured at respawn so updateUnstick can sway the hanging car around its placed angles and
    /// hold the hook at a fixed angle.
    /// </summary>
    private Vector3 _angles_placed_for_chain = Vector3.zero;
    private Vector3 _angle_of_chain = Vector3.zero;

    /// <summary>
    /// Position sampled every m_UnstickTime seconds by checkIfStuck; moving less than 2 units
    /// between samples counts as stuck.
    /// </summary>
    private float _nextUnstuckUpdateTime = -1f;
    private Vector3 _unstuckPos = Vector3.zero;
	
	/// <summary>
	/// Caches the transform so Start and the per-step methods can use it.
	/// </summary>
	void Awake ()
	{
		_thisTransform = transform;
	}
	
	/// <summary>
	/// The early return and the final expression both exclude network cars, so only myID 0 on a car
	/// that is not a network car counts.
	/// </summary>
	public bool isPlayerVehicle {
		get {
			if (isNetworkVehicle) return false;
			return myID == 0 && (isNetworkVehicle == false);
		}
	}

    /// <summary>
    /// True only while not paused, this car has not finished, and the multiplayer game is not over.
    /// </summary>
    public bool goodToGo {
        get {
            return !paused && !m_finishedRace && !NetplayManager.inFinishedMultiplayerGame;
        }
    }

    #region pause

    /// <summary>
    /// Affects every spawned car, not just this one. Each car's audio sources are set to zero
    /// volume and its paused flag is set.
    /// </summary>
    static public void pause()
    {
        Persistent.doHintPause(false);

        if (LevelDetails.self != null)
        {
            foreach (Motorcycle_Controller c in LevelDetails.self.spawnedCars)
            {
                if (c != null)
                {
                    c.paused = true;

                    c.source_engine.volume = 0f;
                    if (c.source_wind != null)
                        c.source_wind.volume = 0;
                    if (c.source_skid != null)
                        c.source_skid.volume = 0;
                    if (c.source_skid_mud != null)
                        c.source_skid_mud.volume = 0;
                    if (c.source_skid_water != null)
                        c.source_skid_water.volume = 0;
                    if (c.source_siren != null)
                        c.source_siren.volume = 0;
                }
            }
        }
    }

    /// <summary>
    /// Restores each source to full volume rather than to its earlier level; doEnginePitch and
    /// applySkidSounds then set their own volumes again on later steps.
    /// </summary>
    static public void unpause()
    {
        Persistent.undoHintPause();

        if (LevelDetails.self != null)
        {
            foreach (Motorcycle_Controller c in LevelDetails.self.spawnedCars)
            {
                if (c != null)
                {
                    c.paused = false;

                    c.source_engine.volume = 1f;
                    if (c.source_wind != null)
                        c.source_wind.volume = 1;
                    if (c.source_skid != null)
                        c.source_skid.volume = 1;
                    if (c.source_skid_mud != null)
                        c.source_skid_mud.volume = 1;
                    if (c.source_skid_water != null)
                        c.source_skid_water.volume = 1;
                    if (c.source_siren != null)
                        c.source_siren.volume = 1;
                }
            }
        }
    }
    #endregion

    // Use this for initialization
    void Start()
    {
		
        if(isPlayerVehicle)
        {
			// For the player's car, online mode also needs the PhotonView and CarSync components
			// looked up here.
			if(!didShowRollingStart)
			{
				didShowRollingStart = true;
			}
			
			if(NetplayManager.onlineMode)
			{
				myPhotonView = GetComponent<PhotonView>();
                myCarSync = GetComponent<CarSync>();
			}
        }
		else {
			// Only the player's car keeps its steering wheel model visible.
			steering_wheel.gameObject.SetActive(false);
		}

        // Cars spawned without a selected level and outside a network room are destroyed in the
        // else branch instead of being set up.
        if (LevelManager.has_selected_one_level || PhotonNetwork.inRoom)
        {
            if (myGears == null)
			{
                myGears = this.GetComponent<RPMSettings>();
            }
            if (myGears == null)
			{
				Debug.Log("Car requires RPMSettings, added!");
                myGears = this.gameObject.AddComponent<RPMSettings>();
            }
			
            if (isPlayerVehicle)
            {
                self = this;
            }

            // The character comes from RaceManager by competitor id; it drives the double-decker
            // flag and the upgrade multipliers.
            myCharacter = RaceManager.getCharacterForCompetitor(myID);
            isDoubleDecker = myCharacter % 2 == 1;
            
            _UpgradeSpeedModifier = UpgradeManager.speedFromCar(myCharacter);
            _UpgradeTorqueModifier = UpgradeManager.torqueFromCar(myCharacter);
			
			if(GetComponent<CarDamage>()) {
				GetComponent<CarDamage>().lateStart(false);
			}

            // Texturing is attempted only with a cabin object and a non-empty materialList, and
            // setTexture itself does nothing while allowTextureChange is false.
            bool textureSet = false;
            if (cabin != null || cabin_dp != null)
            {
                if (materialList != null && materialList.Length > 0)
                {
                    setTexture(this.myID);
                    textureSet = true;
                }
            }
            if (!textureSet)
            {
                Debug.Log("Couldn't set material: " + cabin + cabin_dp + " | " + materialList);
            }
            source_engine.Play();
            // The wind source plays only for the player; its volume is then driven each step by
            // doEnginePitch.
            if (isPlayerVehicle)
            {
                if (source_wind != null) {
                    source_wind.volume = 1;

                }
                if (source_wind != null) {
                    source_wind.Play();
                }
            }
            if (isPlayerVehicle)
            {
                playerCar = this;
                m_AIEnabled = false;
            }
            // Points the follow camera at this car's transform and chase target and snaps it there
            // at once, so the first frame does not sweep in from elsewhere.
            if (isPlayerVehicle && CameraFollow2D.self != null)
            {
                CameraFollow2D.self.camLookTarget = _thisTransform;
                CameraFollow2D.self.camPosTarget = camTargPos.transform;
                CameraFollow2D.self.fixedCamPosTarget = camTargPosDash.transform;
                CameraFollow2D.orbitOffset = 0f;
                CameraFollow2D.doFixedCam = false;
                CameraFollow2D.instantUpdate();
            }

            rear_camera.SetActive(false);

            // With the index at -1 this moves to waypoint 0. The initialising flag sets
            // _lastWaypoint to the waypoint at the highest index, so progress along the first
            // segment measures from the end of the lap.
            findNextWaypoint(true);

            suspensionFL.myCar = this;
            suspensionFR.myCar = this;
            suspensionRL.myCar = this;
            suspensionRR.myCar = this;

            // Each suspension gets its owner before init is called.
            suspensionFL.init(isPlayerVehicle);
            suspensionFR.init(isPlayerVehicle);
            suspensionRL.init(isPlayerVehicle);
            suspensionRR.init(isPlayerVehicle);

            // Engine pitch and traction control wait 0.25 s after this time, and the landing shake
            // waits 1.24 s.
            _startTime = Time.time;
        }
        else
        {
            // Removes the whole car object immediately when neither a level nor a network room is
            // active.
            DestroyImmediate(this.gameObject);
        }
    }

    public float timeSinceSpawn 
    {
        get {
            return Time.time - _startTime;
        }
    }

    static public void cleanup()
    {
        playerCar = null;
    }

    /// <summary>
    /// Turns off the component on every spawned car, which stops their Update and FixedUpdate
    /// calls.
    /// </summary>
    static public void disableCars()
    {
        if (LevelDetails.self != null)
        {
			foreach(Motorcycle_Controller car in LevelDetails.self.spawnedCars) {
				car.enabled = false;
			}
        }
    }

    /// <summary>
    /// Only the player's car changes cameras. Entering cabin view uses the dashboard target and the
    /// rear camera; leaving it picks the upside-down, tunnel or normal chase target depending on
    /// the zone the car is in.
    /// </summary>
    private void setCabin(bool inVal)
    {
        if (isPlayerVehicle)
        {
            _usingCabinView = inVal;
            CameraFollow2D.doFixedCam = _usingCabinView;

            if (_usingCabinView)
            {
                CameraFollow2D.self.fixedCamPosTarget = camTargPosDash.transform;

                rear_camera.SetActive(true);
                _must_return_camera_after_tunnel = false;
                _must_return_camera_after_gravity = false;
            }
            else
            {
                // Leaving cabin view inside a gravity or tunnel zone also sets the matching flag,
                // so OnTriggerExit restores the normal chase target when the zone is left.
                if (_in_gravity)
                {
                    _must_return_camera_after_gravity = true;
                    CameraFollow2D.self.camPosTarget = camTargPosUpsideDown.transform;
                }
                else if (_in_tunnel)
                {
                    _must_return_camera_after_tunnel = true;
                    CameraFollow2D.self.camPosTarget = camTargPosTunnel.transform;
                }
                else
                {
                    CameraFollow2D.self.camPosTarget = camTargPos.transform;
                }
                rear_camera.SetActive(false);
            }
        }
    }

    public bool getCabin()
    {
        return _usingCabinView;
    }


    /// <summary>
    /// Ignored after the race is finished, so finishRace's switch back to the chase view stays in
    /// place.
    /// </summary>
    public void toggleCabin()
    {
        if (!m_finishedRace)
            setCabin(!_usingCabinView);
    }

    /// <summary>
    /// Forwards to setWaypointAndLap on the given controller and only logs when that controller is
    /// null.
    /// </summary>
    public void swl(Motorcycle_Controller inController, int inWaypoint, int inLap)
    {
        if (inController != null)
            inController.setWaypointAndLap(inWaypoint, inLap);
        else
            Debug.Log("setWaypointAndLap - null controller");
    }

    /// <summary>
    /// Teleports the body one unit above the closest waypoint with the given index and turns it to
    /// face the waypoint with the previous index. It then sets the lap, stops all motion, stops
    /// avoidance checks and makes the body's child colliders triggers.
    /// </summary>
    public void setWaypointAndLap(int inwaypoint, int inLap)
    {
		if(isPlayerVehicle) Debug.Log("SetWaypointandLap " + this);
        Waypoint waypointToSetTo = 
                WaypointManager.getClosestWaypoint(_thisTransform.position, inwaypoint, 0f, Waypoint.WaypointLocation.None);
        _nextWaypoint = waypointToSetTo;
        m_nextWaypointIndex = inwaypoint;
        Waypoint lastWaypoint =
                    WaypointManager.getClosestWaypoint(_thisTransform.position, inwaypoint - 1, 0f, Waypoint.WaypointLocation.None);
        currentLap = inLap;

        // turn the object to face toward the last waypoint (double check with the id? make sure it's not wrong). 
        body.transform.position = waypointToSetTo.transform.position + Vector3.up;
        body.transform.LookAt(lastWaypoint.transform);
        _ignoreOtherCars = true;
        killVelocity();
        body.angularVelocity = Vector3.zero;
        disableCollisions(body.transform);
    }

    void Update()
    {
        // Runs the out-of-bounds respawn once the one-second timer started in ProcessTriggers has
        // passed, then returns the timer to idle.
        if (_OOBCounter > -1f && Time.time > _OOBCounter)
        {
            _OOBCounter = -1f;
            doUnstick(true);
        }

        // Runs every frame, so an excessive speed is damped by 5% per rendered frame until it
        // falls back under the limit.
        dumpPeakVelocity();

        // feed inputs to our car object if we're human
        if (isPlayerVehicle && !m_finishedRace)
        {
            if (Input.GetKeyDown(KeyCode.V))
            {
                toggleCabin();
            }

            // Pressing up hands control back to the player, even after finishRace has enabled the
            // AI.
            if (ControlHandler.upDown)
                m_AIEnabled = false;

			// The fire button, F, a shake, throttle or brake fires the held weapon for the player.
			if(ControlHandler.launchButtonPushed() || ControlHandler.throttleDown || ControlHandler.brakeDown) {
				if(currentWeapon != WeaponType.weapon_none) launchCurrentWeapon();
			}
        }

        // Suspension ticks run in Update but are paced by the fixed-step counter, so they happen
        // only on frames where that count is even.
        if(_fixedFrameCount % 2 == 0) {
            suspensionFL.tick();
            suspensionFR.tick();
            suspensionRL.tick();
            suspensionRR.tick();
        }

        // Runs the weapon flicker every frame for every car, so random weapon selection finishes
        // even for AI and network cars.
        updateRandomWeapon();

        if (LevelManager.playing)
        {
			
			if(!NetplayManager.inFinishedMultiplayerGame) {
				Persistent.checkEscapeKeyForExitScreen();
			}
			
			// Number keys 1 to 6 are forwarded to ControlHandler as global car button names while
			// a level is playing.
			if(Input.GetKeyDown(KeyCode.Alpha1)) {
				ControlHandler.buttonPressed("global_car1");
			}
			if(Input.GetKeyDown(KeyCode.Alpha2)) {
				ControlHandler.buttonPressed("global_car2");
			}
			if(Input.GetKeyDown(KeyCode.Alpha3)) {
				ControlHandler.buttonPressed("global_car3");
			}
			if(Input.GetKeyDown(KeyCode.Alpha4)) {
				ControlHandler.buttonPressed("global_car4");
			}
			if(Input.GetKeyDown(KeyCode.Alpha5)) {
				ControlHandler.buttonPressed("global_car5");
			}
			if(Input.GetKeyDown(KeyCode.Alpha6)) {
				ControlHandler.buttonPressed("global_car6");
			}
			
        }

        // fix the angle of the forks!

        if (forkRear && forkFront)
        {

            
            // The rear fork sits between the two rear wheel meshes and is pitched by the angle
            // from the fork to the cabin in local y and z, so the fork follows the suspension
            // travel.
            Vector3 rearWheelMid = (suspensionRL.wheelMesh.transform.position + suspensionRR.wheelMesh.transform.position) * 0.5f;
            forkRear.transform.position = rearWheelMid;
            float angle = Mathf.Atan2(cabin.transform.localPosition.y - forkRear.transform.localPosition.y, cabin.transform.localPosition.z - forkRear.transform.localPosition.z);

            float forkRoll = 0;

            forkRear.transform.localEulerAngles = new Vector3(-angle * Mathf.Rad2Deg, 0, forkRoll * Mathf.Rad2Deg);

            if (forkFront != null)
            {
                // The front fork does the same between the front wheels, using the angle from the
                // cabin to the fork.
                Vector3 frontWheelMid = (suspensionFL.wheelMesh.transform.position + suspensionFR.wheelMesh.transform.position) * 0.5f;
                forkFront.transform.position = frontWheelMid;
                angle = Mathf.Atan2(forkFront.transform.localPosition.y - cabin.transform.localPosition.y, forkFront.transform.localPosition.z - cabin.transform.localPosition.z);

                forkFront.transform.localEulerAngles = new Vector3(-angle * Mathf.Rad2Deg, 0, forkRoll * Mathf.Rad2Deg);
            }

            // The late ticks receive the fork each wheel belongs to, and they run only on the even
            // counts used for the suspension ticks above.
            if (_fixedFrameCount % 2 == 0) {
                suspensionFL.lateTick(forkFront);
                suspensionFR.lateTick(forkFront);
                suspensionRL.lateTick(forkRear);
                suspensionRR.lateTick(forkRear);
            }
        }
    }

    /// <summary>
    /// Makes child colliders triggers, recursing only into children that have a collider, so
    /// colliders under a child without one stay solid.
    /// </summary>
    private void disableCollisions(Transform inTransform)
    {
        foreach (Transform t in inTransform)
        {
            if (t.collider != null)
            {
                t.collider.isTrigger = true;
                disableCollisions(t);
            }
        }
    }

    /// <summary>
    /// Makes a puff only on the step when a wheel goes from airborne to grounded, using that
    /// wheel's surface state; the last-grounded flags hold the previous result for each wheel.
    /// </summary>
    void doWheelPuffs()
    {
        bool FLresult = suspensionFL.getGrounded();
        bool FRresult = suspensionFR.getGrounded();
        bool RLresult = suspensionRL.getGrounded();
        bool RRresult = suspensionRR.getGrounded();

        if (FLresult && !_lastFLgrounded)
        {
            puffWheels(true, false, false, false, suspensionFL.myState);
        }

        if (FRresult && !_lastFRgrounded)
        {
            puffWheels(false, true, false, false, suspensionFR.myState);
        }

        if (RLresult && !_lastRLgrounded)
        {
            puffWheels(false, false, true, false, suspensionRL.myState);
        }

        if (RRresult && !_lastRRgrounded)
        {
            puffWheels(false, false, false, true, suspensionRR.myState);
        }

        _lastFLgrounded = FLresult;
        _lastFRgrounded = FRresult;
        _lastRLgrounded = RLresult;
        _lastRRgrounded = RRresult;
    }

    /// <summary>
    /// By default puffs appear at the wheel meshes at scale 1; with altPos they appear at each
    /// wheel's last ground hit point at inScale, which the skid effects use.
    /// </summary>
    private void puffWheels(bool fl = true, bool fr = true, bool rl = true, bool rr = true,
        Suspension.state inState = default(Suspension.state), bool altPos = false, float inScale = 1f)
    {
        if (!altPos)
        {
            if (fl) Puff.makePuff(suspensionFL.wheelMesh.transform.position, inState, 1f);
            if (fr) Puff.makePuff(suspensionFR.wheelMesh.transform.position, inState, 1f);
            if (rl) Puff.makePuff(suspensionRL.wheelMesh.transform.position, inState, 1f);
            if (rr) Puff.makePuff(suspensionRR.wheelMesh.transform.position, inState, 1f);
        }
        if (altPos)
        {
            if (fl) Puff.makePuff(suspensionFL.getLastHitPoint(), inState, inScale);
            if (fr) Puff.makePuff(suspensionFR.getLastHitPoint(), inState, inScale);
            if (rl) Puff.makePuff(suspensionRL.getLastHitPoint(), inState, inScale);
            if (rr) Puff.makePuff(suspensionRR.getLastHitPoint(), inState, inScale);
        }
    }

    /// <summary>
    /// The four wheel RPMs are summed and scaled by 0.001, then placed into the first gear band
    /// whose upper limit they are below. For example, a band from 0 to 2 with a value of 1 gives
    /// 0.5, remapped to 0.6, plus the band's start pitch, times its multiplier.
    /// </summary>
    void doEnginePitch()
    {
        if (Time.time > _startTime + 0.25f)
        {
            float myRPM = Mathf.Abs((suspensionFL.getRPM() + suspensionFR.getRPM() + suspensionRL.getRPM() + suspensionRR.getRPM()) * 0.001f);

            float rangeMin = 0f;
            float rangeMax = 4f; // max defaults at 4k
            float rangeMul = 1f;
            float rangeStartPitch = 0.5f;

            if (myRPM < myGears.gear1Max)
            {
                rangeMin = 0f;
                rangeMax = myGears.gear1Max;
                rangeMul = myGears.gear1Mul;
                rangeStartPitch = myGears.gear1StartPitch;
            }
            else if (myRPM < myGears.gear2Max)
            {
                rangeMin = myGears.gear1Max;
                rangeMax = myGears.gear2Max;
                rangeMul = myGears.gear2Mul;
                rangeStartPitch = myGears.gear2StartPitch;
            }
            else if (myRPM < myGears.gear3Max)
            {
                rangeMin = myGears.gear2Max;
                rangeMax = myGears.gear3Max;
                rangeMul = myGears.gear3Mul;
                rangeStartPitch = myGears.gear3StartPitch;
            }
            else if (myRPM < myGears.gear4Max)
            {
                rangeMin = myGears.gear3Max;
                rangeMax = myGears.gear4Max;
                rangeMul = myGears.gear4Mul;
                rangeStartPitch = myGears.gear4StartPitch;
            }
            else
            {
                rangeMin = myGears.gear4Max;
                rangeMax = myGears.gear5Max;
                rangeMul = myGears.gear5Mul;
                rangeStartPitch = myGears.gear5StartPitch;
            }

            // The band's upper limit is capped at clampVal, and the normalised value is capped at
            // 1 above but not below.
            if (rangeMax > myGears.clampVal)
            {
                rangeMax = myGears.clampVal;
            }

            float range = rangeMax - rangeMin;

            float normalizedRPM = (myRPM - rangeMin) / range;

            if (normalizedRPM > 1f)
            {
                normalizedRPM = 1f; 
            }

            // Maps the position within a band from 0 to 1 onto 0.2 to 1.0, so the pitch never
            // falls to the bare start pitch inside a band.
            normalizedRPM *= 0.8f;
            normalizedRPM += 0.2f;

            float outVal = normalizedRPM + rangeStartPitch;

            floatingRPMTarg = outVal * rangeMul;
            // The actual pitch moves toward the target by a fraction of the gap each step, at
            // floatingUpdateMultiplier per second, which smooths the jumps at gear boundaries.
            floatingRPMActual += (floatingRPMTarg - floatingRPMActual) * Time.deltaTime * myGears.floatingUpdateMultiplier;

            source_engine.pitch = floatingRPMActual * myGears.global_pitch_modifier;

            // Wind volume rises linearly from the activation speed to the maximum speed and is
            // clamped to 0 to 1 before scaling. For example, activation 10, maximum 30 and a speed
            // of 20 give 0.5.
            if (source_wind != null)
            {
				float windPercent = 0;
				float forwardSpeed = getForwardSpeed();
				if (forwardSpeed > myGears.windSpeedActivationSpeed) {
					windPercent = (getForwardSpeed() - myGears.windSpeedActivationSpeed) / (myGears.windSpeedMaxSpeed - myGears.windSpeedActivationSpeed);
				}
                if (windPercent < 0) windPercent = 0;
                if (windPercent > 1) windPercent = 1;
                windPercent *= myGears.windSpeedVolumeMultiplier;
                source_wind.volume = windPercent;
            }
        }
        else
        {
            // During the first 0.25 s the engine pitch is held at zero.
            source_engine.pitch = 0f;
        }
    }

    private Waypoint _lastWaypoint;
    private Waypoint _nextWaypoint;
    /// <summary>
    /// Setting a different waypoint moves the old next waypoint into _lastWaypoint, but only when
    /// both were already set. The first assignment makes both fields the same waypoint.
    /// </summary>
    public Waypoint nextWaypoint { 
        get { return _nextWaypoint; }
        set {
            if (_lastWaypoint != null && _nextWaypoint != null && (value == null || _nextWaypoint.m_Index != value.m_Index)) {
                _lastWaypoint = _nextWaypoint;
            }
            _nextWaypoint = value;

            if (_lastWaypoint == null)
                _lastWaypoint = _nextWaypoint;
        }
    }

    /// <summary>
    /// Wraps an index into the range 0 to highestWaypointIndex − 1, including negative input. For
    /// example, with highestWaypointIndex 40, an input of -2 gives 38.
    /// </summary>
    private int wrapWaypoint(int inPoint) {
        int returnVal = inPoint % WaypointManager.highestWaypointIndex;
        if (returnVal < 0){ returnVal += WaypointManager.highestWaypointIndex; }
        return returnVal;
    }

    /// <summary>
    /// Pickup this AI car is heading for. Its reservation lasts 0.25 s and is renewed every step
    /// the car still targets it, so other AI cars leave it alone.
    /// </summary>
    private CObject myReservedObject;
    void doControls()
    {
        // All input and avoidance flags are cleared first, so each branch below only needs to set
        // what it wants this step.
        accelDown = false;
        revDown = false;
        rotLeftDown = false;
        rotRightDown = false;
        handbrakeDown = false;

        _nav_vehicleOnLeft = false;
        _nav_vehicleOnRight = false;
        _nav_vehicleAheadLeft = false;
        _nav_vehicleAheadRight = false;
        _nav_vehicleBehindLeft = false;
        _nav_vehicleBehindRight = false;
        _nav_leftTurnIsForPickup = false;
        _nav_rightTurnIsForPickup = false;
        _nav_sideVehicleIsAhead = false;

        _nav_isAvoiding = false;

        float avoidanceAmount = m_AI_avoidance_check_forward_distance;
        Vector3 forwardDir = Vector3.zero;
        if (nextWaypoint != null)
        {
            forwardDir = nextWaypoint.transform.position - body.transform.position;
        }
        // The direction to the next waypoint is flattened onto the ground plane before the yaw
        // angle is taken, and both yaws are normalised to -180 to 180 before the difference is
        // taken.
        forwardDir.Scale(new Vector3(1, 0, 1));
        float desiredAng = fixAngle(Mathf.Atan2(forwardDir.x, forwardDir.z) * Mathf.Rad2Deg);
        float myAng = fixAngle(_thisTransform.eulerAngles.y);
        float deltaAng = fixAngle(desiredAng - myAng);
        _lastKnownDeltaAngle = deltaAng;

        // An AI car more than 120° off course, more than 2 units from its waypoint and on the
        // ground is turned around in place by doUnstick without teleporting.
        if (!isPlayerVehicle && Mathf.Abs(deltaAng) > 120f && forwardDir.sqrMagnitude > 4f && isGrounded) 
        {
            // unstick from direction!
            doUnstick();

            Debug.Log("WRONG WAY! " + myID);
        }
        
        // Other cars are classified in this car's local space: x is sideways, z is forward, and
        // only cars within 6 units of height count. With the default distance of 12, beside means
        // |z| < 8.4, ahead means z from 9.6 to 18, and behind means z from -7.2 to -18.
        if (!_ignoreOtherCars) {
            if (LevelDetails.self != null) {
                foreach (Motorcycle_Controller c in LevelDetails.self.spawnedCars) {
                    if (c != this && c != null && !c.isWaitingForRestore) {
                        Vector3 deltaPos = base.transform.InverseTransformPoint(c.transform.position);
                        if (Mathf.Abs(deltaPos.y) < 6f) {

                            if (Mathf.Abs(deltaPos.z) < avoidanceAmount * 0.7f) {
                                if (deltaPos.x > -m_AI_avoidance_check_side_distance
                                    && deltaPos.x <= 0f) { // on left (if negative) or directyl in front (positive)?
                                    _nav_vehicleOnLeft = true;						
									_nav_sideVehicleIsAhead = deltaPos.z > 0;
								}
                                if (deltaPos.x < m_AI_avoidance_check_side_distance
                                    && deltaPos.x > 0f) { // on left (if negative) or directyl in front (positive)?
                                    _nav_vehicleOnRight = true;
									_nav_sideVehicleIsAhead = deltaPos.z > 0;
								}
                            }
                            if (deltaPos.z > avoidanceAmount * 0.8f
                                && deltaPos.z < avoidanceAmount * 1.5f) { // we only want to avoid cars that are always nearby.
                                if (deltaPos.x > -m_AI_avoidance_check_side_distance
                                    && deltaPos.x <= 0f) {
                                    _nav_vehicleAheadLeft = true;
                                }
                                if (deltaPos.x > 0f
                                    && deltaPos.x < m_AI_avoidance_check_side_distance) {
                                    _nav_vehicleAheadRight = true;
                                }
                            }
                            if (deltaPos.z < -(avoidanceAmount * 0.6f)
                                && deltaPos.z > -(avoidanceAmount * 1.5f)) { // we only want to avoid cars that are always nearby.
                                if (deltaPos.x > -m_AI_avoidance_check_side_distance
                                    && deltaPos.x <= 0f) {
                                    _nav_vehicleBehindLeft = true;
                                }
                                if (deltaPos.x > 0f
                                    && deltaPos.x < m_AI_avoidance_check_side_distance) {
                                    _nav_vehicleBehindRight = true;
                                }
                            }
                        }
                    }
                }
            }
        }

		// With the AI off, only the local player reads input; a network car's flags stay cleared
		// here.
		if(!m_AIEnabled) {
            // passenger car controls
            if(isPlayerVehicle) {
                if (!didShowGo)
                {
                    didShowGo = true;
                }

				accelDown = ControlHandler.upDown;
				revDown = ControlHandler.downDown;
                rotLeftDown = ControlHandler.leftDown;
                rotRightDown = ControlHandler.rightDown;
                horzAmount = ControlHandler.horzAmount;
				
                // Mud forces the handbrake on for the player, and FixedUpdate applies rear braking
                // and lower stiffness from that flag.
                handbrakeDown = ControlHandler.specialBrake || _in_mud;
            }
        }
        else {

            // An AI car within 2 units of its waypoint (a squared distance of 4) moves on to the
            // next index.
            if (forwardDir.sqrMagnitude < 4f) {
                _has_reached_one_waypoint = true;
                findNextWaypoint();
            }

            // steering etc
            accelDown = true;
            bool commitToForwardDriving = false;

            horzAmount = 1f;
            // The AI holds the throttle and steers only when the heading error is larger than
            // m_AIMinimumSteeringAngle; inside that band it drives straight.
            if (deltaAng > m_AIMinimumSteeringAngle) {
                rotRightDown = true;
            }
            else if (deltaAng < -m_AIMinimumSteeringAngle) {
                rotLeftDown = true;
            }
            else {
                commitToForwardDriving = true;
            }

            // Pickups are sought only with an empty weapon slot. A pickup is usable when its
            // reservation has expired or belongs to this car.
            if (currentWeapon == WeaponType.weapon_none) {
                CObject detectedBonus = LevelDetails.findNearestPickup(this.gameObject, m_AI_bonus_check_radius);
                if (detectedBonus != null) {
                    if (detectedBonus.reservedTime < Time.time || detectedBonus == myReservedObject) {
                        Vector3 posInBonus = _thisTransform.InverseTransformPoint(detectedBonus.transform.position);
                        if (Mathf.Abs(posInBonus.y) < 6f && posInBonus.z > avoidanceAmount
                            && posInBonus.z < m_AI_bonus_check_radius) {
                            if (posInBonus.x < -1.4f
                                && posInBonus.x > -m_AI_bonus_check_side_distance) {
                                rotLeftDown = true;
                                _nav_leftTurnIsForPickup = true;
                            }
                            if (posInBonus.x > 1.4f
                                && posInBonus.x < m_AI_bonus_check_side_distance) {
                                rotRightDown = true;
                                _nav_rightTurnIsForPickup = true;
                            }
                            myReservedObject = detectedBonus;
                            myReservedObject.lastReservedBy = myID;
                            myReservedObject.reservedTime = Time.time + .25f;
                        }
                    }
                }
                // When the car stops targeting its reserved pickup, the reservation time is set to
                // 0 so other AI cars can claim it at once.
                if (myReservedObject != detectedBonus || myReservedObject == null || detectedBonus == null) {
                    if (myReservedObject != null) {
                        myReservedObject.reservedTime = 0f;
                    }
                }
            }

            // A car on both sides makes the AI stop steering and reverse instead of squeezing
            // through.
            if (_nav_vehicleOnLeft && _nav_vehicleOnRight) {
                rotRightDown = false;
                rotLeftDown = false;
                accelDown = false;
                revDown = true;
            }
            else if (_nav_vehicleAheadLeft) {
                if ((rotLeftDown == false)
                    || _nav_leftTurnIsForPickup) {
                    rotRightDown = true;
                    _nav_isAvoiding = true;
                }
                if (rotRightDown == false
                    || _nav_rightTurnIsForPickup) {
                    rotLeftDown = true;
                    _nav_isAvoiding = true;
                }
                rotLeftDown = false;
                accelDown = false;
                findNextWaypoint(false, true);
            }
            else if (_nav_vehicleAheadRight) {
                if (rotRightDown == false
                    || _nav_rightTurnIsForPickup) {
                    rotLeftDown = true;
                    _nav_isAvoiding = true;
                }
                if (rotLeftDown == false
                    || _nav_leftTurnIsForPickup) {
                    rotRightDown = true;
                    _nav_isAvoiding = true;
                }
                rotRightDown = false;
                accelDown = false;
                findNextWaypoint(false, true);
            }
            else if (_nav_vehicleOnLeft) {
                rotLeftDown = false;
				if(_nav_sideVehicleIsAhead) {
					accelDown = false;
				}
                findNextWaypoint(false, true);
            }
            else if (_nav_vehicleOnRight) {
				if(_nav_sideVehicleIsAhead) {
					accelDown = false;
				}
                rotRightDown = false;
                findNextWaypoint(false, true);
            }

            // The AI tries to fire every step; launchCurrentWeapon decides whether a target or the
            // hold time allows it.
            launchCurrentWeapon(true);

            // An airborne AI car does not steer.
            if (isGrounded == false)
            {
                rotRightDown = false;
                rotLeftDown = false;
            }
        }

        // While a spinout is active, yaw torque is added every step in the direction chosen when
        // the spinout began.
        if (_weaponSpinoutTime > Time.time)
        {
            if (_nextSpinoutLeft)
                body.AddTorque(Quaternion.identity * (body.transform.up * m_Steering_Spinout_Torque * 1f));
            else
                body.AddTorque(Quaternion.identity * (body.transform.up * m_Steering_Spinout_Torque * -1f));
        }

        if (_weaponSkidTime > Time.time)
        {
            handbrakeDown = true;
        }
    }

    void OnCollisionEnter(Collision coll)
    {
        // Only the player's car shakes the camera and makes a puff at the first contact point.
        if (isPlayerVehicle)
        {
            CameraFollow2D.shake(0.14f);
            CameraFollow2D.veins(0.14f);
            
            if(coll.contacts != null && coll.contacts.Length > 0)
            {
                Puff.makePuff(coll.contacts[0].point, Suspension.state.air);
            }
        }
    }

	void OnCollisionStay(Collision coll) {
		if(isPlayerVehicle) {
			if(coll.gameObject.tag != "Ground") {
				_numVehiclesTouchingUs++;
			}
		}
	}
	
    /// <summary>
    /// Leaving any non-Ground contact resets the touch count to zero, even if other contacts
    /// remain.
    /// </summary>
    void OnCollisionExit(Collision coll)
    {
        if (isPlayerVehicle)
        {
            if (coll.gameObject.tag != "Ground")
            {
                _numVehiclesTouchingUs = 0;
                if (_numVehiclesTouchingUs < 0) _numVehiclesTouchingUs = 0;
            }
        }
    }

    public bool isWaitingForRestore {
        get {
            return _isUnsticking;
        }
    }

    /// <summary>
    /// Searches below the body by m_UnstickHeight, so a car already hanging above a waypoint still
    /// finds the one beneath it.
    /// </summary>
    private Waypoint findUnclaimedWaypoint(int startIndex) {
        Waypoint found = WaypointManager.getClosestWaypoint(body.position - Vector3.up * m_UnstickHeight, 
            wrapWaypoint(startIndex), 0f, Waypoint.WaypointLocation.None);
        if (found == null) {
            Debug.Log("error getting waypoint with id " + startIndex);
        }

        // A missing waypoint, or one claimed by another restoring car, is skipped by stepping one
        // index back, recursively. If every waypoint is claimed, this never ends.
        if (found == null || found.m_isClaimed) {
            return findUnclaimedWaypoint(wrapWaypoint(startIndex - 1));
        }

        return found;
    }

    /// <summary>
    /// With the default false, the car is only turned to face along its last-to-next waypoint
    /// direction and its motion is stopped. With true, it is respawned hanging above a claimed
    /// waypoint three indices back.
    /// </summary>
    public void doUnstick(bool inGotoWaypoint = false)
    {
        if (Persistent.disableUnstick)
            return;

        // With no last waypoint yet, the closest waypoint of any index is used, through the
        // nextWaypoint setter that also fills _lastWaypoint.
        if (_lastWaypoint == null) {
            nextWaypoint = 
                WaypointManager.getClosestWaypoint(_thisTransform.position, -1, 0f, Waypoint.WaypointLocation.None);
        }

        if (_lastWaypoint != null)
        {
            _numOOBTriggers = 0;
            body.velocity = Vector3.zero;
            body.angularVelocity = Vector3.zero;
 
            if (inGotoWaypoint)
            {
                Puff.makePuffBus(_thisTransform.position, _thisTransform.rotation);
                // A random weapon still flickering is settled now, so its selection survives the
                // respawn.
                updateRandomWeapon(true);

                _mudCount = 0;

                // Freezing all constraints holds the car in the air until updateUnstick releases
                // it.
                _isUnsticking = true;
                _unstickDropTime = Time.time + 1f;
                body.constraints = RigidbodyConstraints.FreezeAll;

                // The restore point is three waypoints back. If wrapping moved it to a higher
                // index, the car is crossing back over the lap line, so a lap is taken off. For
                // example, with 40 waypoints and next index 1, the result is 38, which is greater
                // than 1.
                int offsetIndexForWaypointRestore = wrapWaypoint(m_nextWaypointIndex - 3);
                bool forceLapDecrement = offsetIndexForWaypointRestore > m_nextWaypointIndex;
                _unstickRestorationPoint = findUnclaimedWaypoint(offsetIndexForWaypointRestore);
                // The claim stops another respawning car from using the same waypoint until
                // updateUnstick releases it.
                _unstickRestorationPoint.m_isClaimed = true;
                
                Waypoint waypointAfterRestore = WaypointManager.getClosestWaypoint(body.position,
                    wrapWaypoint(_unstickRestorationPoint.m_Index + 1), 0f, Waypoint.WaypointLocation.None);
                if (waypointAfterRestore == null) {
                    Debug.Log(" Vehicle " + myID + " has claimed restoration point " +  _unstickRestorationPoint + " (" + _unstickRestorationPoint.m_Index);
                    Debug.LogError("Vehicle " + myID + " could not find a directionpoint for unsticking. Not cool man");

                    WaypointManager.debug();
                    waypointAfterRestore = _nextWaypoint;
                }

                // the next waypoint we use will be the next one along the loop, after this new nextWaypoint is restored to
                m_nextWaypointIndex = waypointAfterRestore.m_Index;
                _nextWaypoint = waypointAfterRestore;

                // make sure the last waypoint is set to the actual claimed restore point
                _lastWaypoint = _unstickRestorationPoint;

                // if we do a wrap unstick, we need to make sure to decrement our currentlap counter
                if (forceLapDecrement)
                {
                    currentLap--;
                }
                
               // The car is placed m_UnstickHeight above the restore point and turned horizontally
               // toward the following waypoint.
               body.transform.position = _unstickRestorationPoint.transform.position + Vector3.up * m_UnstickHeight;
                
               Vector3 lookTargetInArea = new Vector3(waypointAfterRestore.transform.position.x,
                            _unstickRestorationPoint.transform.position.y,
                            waypointAfterRestore.transform.position.z);
               _thisTransform.LookAt(lookTargetInArea);

                // Angles are saved for the sway in updateUnstick. Weapon models are hidden and the
                // hook is shown while the car hangs.
                _angles_placed_for_chain = body.transform.eulerAngles;
                _angle_of_chain = weapon_hook.transform.eulerAngles;
                hideWeaponDetails();
                weapon_detail_hookholder.gameObject.SetActive(true);
                weapon_hook.gameObject.SetActive(true);
                
                // turn off camera if boundry hit and in-cabin
                if (isPlayerVehicle && !m_finishedRace)
                {
                    if (_usingCabinView)
                        _return_to_cabin = true;

                    setCabin(false);
                }
            }
            else {
                // Both points are taken at the car's own height, and looking one unit past the
                // next waypoint along the segment direction turns the car without tilting it.
                Vector3 nextPoint = new Vector3(_nextWaypoint.transform.position.x, _thisTransform.position.y,
                    _nextWaypoint.transform.position.z);
                Vector3 lastPoint = new Vector3(_lastWaypoint.transform.position.x, _thisTransform.position.y,
                    _lastWaypoint.transform.position.z);
                Vector3 diff = (nextPoint - lastPoint).normalized;

                _thisTransform.LookAt(nextPoint + diff);
                Puff.makePuff(_thisTransform.position, Suspension.state.air);
            }
        }
        else {

            Debug.LogError("Vehicle " + this + " having trouble finding a single waypoint... ");
        }
    }

    /// <summary>
    /// Runs each physics step, but only after the one-second drop delay. Until release the car
    /// sways ±5° around its placed angles with the hook held level.
    /// </summary>
    private void updateUnstick()
    {
        if (_isUnsticking && Time.time > _unstickDropTime)
        {
            int nearbyVehicles = 0;
            // Release waits while any other car that is not hanging is within 34.4 units.
            foreach (Motorcycle_Controller car in LevelDetails.self.spawnedCars) {
				if(car != this) {
					if(car.isWaitingForRestore == false) {
						float dist = (car.transform.position - body.transform.position).magnitude;
						if(dist < 34.4f) {
							nearbyVehicles++;
						}
					}
				}
			}

                body.transform.eulerAngles = _angles_placed_for_chain + new Vector3( 
                                    Mathf.Cos(Time.time) * 5f,
                                    0,
                                    Mathf.Sin(Time.time) * 5f
                                );

                weapon_hook.transform.eulerAngles = _angle_of_chain;

                // On release, constraints are cleared so physics resumes, the claim is freed, the
                // held weapon's model is shown again with a forced setWeapon, and the player's
                // cabin view is restored if needed.
                if (nearbyVehicles == 0)
            {
                    // attempt to restore
                    body.constraints = RigidbodyConstraints.None;
                    _isUnsticking = false;

                    if (_unstickRestorationPoint != null)
                        _unstickRestorationPoint.m_isClaimed = false;

                    Puff.makePuff(_thisTransform.position, Suspension.state.air);

                hideWeaponDetails();
                if(currentWeapon != WeaponType.weapon_none) {
                    setWeapon(currentWeapon, true);
                }

                    if(isPlayerVehicle && _return_to_cabin)
                {
                        _return_to_cabin = false;
                        setCabin(true);
                    }
                }
        }
    }

    /// <summary>
    /// Runs once per car. With maxCompetitors 6, a position value of 2 adds (6 − 2) × 100 = 400
    /// laps.
    /// </summary>
    public void finishRace()
    {
        if (!m_finishedRace)
        {
            m_finishedRace = true;
            // Finished cars get a bonus of (maxCompetitors - position) × 100 laps. The frozen
            // standings then keep their order once positions stop being recalculated.
            currentLap += (RaceManager.maxCompetitors - RaceManager.getPositionForCompetitor(myID)) * 100; // add a few laps so after we finish (and the race manager stops updating the positions!) we remain listed in our position.

            // The player's car is handed to the AI. A position value below 3 starts the completion
            // flow and any other starts the failure flow, and FixedUpdate acts on the timeout set
            // here.
            if (isPlayerVehicle)
            {
                setCabin(false);
                m_AIEnabled = true;
                _raceFinishTimeoutTime = Time.time + m_raceFinishTimeoutDelay;
                MooHud.hideWeaponIcons();

                if (RaceManager.getPositionForCompetitor(myID) < 3)
                {
                    LevelManager.PreCompleted();
                }
                else
                {
                    LevelManager.PreFailed();
                }
            }
        }
    }

    /// <summary>
    /// Advances the index unless asked only to recalculate. Passing highestWaypointIndex wraps to 0
    /// and adds a lap, and reaching lap 5 finishes the race. The head start is added only to the
    /// lookup, not to the stored index.
    /// </summary>
    private void findNextWaypoint(bool isInitialising = false, bool inRecalcCurrentIndex = false, int inHeadStartAmount = 0) {
        if (!inRecalcCurrentIndex) {
            m_nextWaypointIndex++;
        }
        if (m_nextWaypointIndex > WaypointManager.highestWaypointIndex) {
            m_nextWaypointIndex = 0;

            if (!m_finishedRace) {
                currentLap++;

                if (currentLap == 5) {
                    finishRace();
                }
            }
        }

        float errorValue = m_SteeringErrorFactor;
        // Steering error is turned off for the first five waypoints of lap 0 and whenever a car is
        // beside or ahead.
        if (m_nextWaypointIndex < 5 && currentLap == 0) {
            errorValue = 0f;// if we're right at the start, let's not take the speedup so the AI can't get an unfair advantage.
        }
        if (_nav_vehicleOnLeft || _nav_vehicleOnRight || _nav_vehicleAheadLeft || _nav_vehicleAheadRight) {
            errorValue = 0f;
        }

        // A car on the left overrides one on the right, since the left check runs second.
        Waypoint.WaypointLocation location = Waypoint.WaypointLocation.None;
        if (_nav_vehicleAheadRight || _nav_vehicleOnRight || _nav_vehicleBehindRight) {
			location = Waypoint.WaypointLocation.Right;
		}
        if (_nav_vehicleAheadLeft || _nav_vehicleOnLeft || _nav_vehicleBehindLeft) {
			location = Waypoint.WaypointLocation.Left;
		}

        nextWaypoint =
                WaypointManager.getClosestWaypoint(body.transform.position,
                        m_nextWaypointIndex + inHeadStartAmount, errorValue, location);
		
        if (isInitialising) {
            _lastWaypoint = WaypointManager.getClosestWaypoint(body.transform.position, WaypointManager.highestWaypointIndex, 0f, Waypoint.WaypointLocation.None);
        }
    }

    /// <summary>
    /// Uses squared distances, so progress is not linear along a segment. Standing halfway gives 1
    /// − 0.25 = 0.75, and the value is clamped to 0 to 1.
    /// </summary>
    private float percentToNextWaypoint()
    {
        if (_nextWaypoint != null && _lastWaypoint != null)
        {
            // placed
            Vector3 targLengthVec = _nextWaypoint.transform.position - _lastWaypoint.transform.position;
            float segmentSqrLength = targLengthVec.sqrMagnitude;
            float sqrDistToNext = (_nextWaypoint.transform.position - gameObject.transform.position).sqrMagnitude;
            return (1f - Mathf.Clamp01(sqrDistToNext / segmentSqrLength));
        }

        return 0f;
    }

    /// <summary>
    /// For example, 40 waypoints per lap, lap 2, next index 7 and a progress of 0.75 give 87.75.
    /// This value is reported to RaceManager every step.
    /// </summary>
    private float waypointsTotal()
    {
        if (nextWaypoint != null)
        {

            float wpTotal = WaypointManager.highestWaypointIndex * currentLap;
            wpTotal += _nextWaypoint.m_Index;
            wpTotal += percentToNextWaypoint();
            return wpTotal;
        }

        return 0f;
    }

    #region weapon logic

    /// <summary>
    /// The setter takes a duration and the getter returns the absolute deadline, so reading and
    /// writing it back would extend the skid.
    /// </summary>
    public float weaponSkidTime
    {
        get
        {
            return _weaponSkidTime;
        }
        set
        {
            _weaponSkidTime = Time.time + value;
        }
    }

    /// <summary>
    /// A new spin direction is picked only when no spinout is running, so extending a running
    /// spinout keeps its direction.
    /// </summary>
    public float weaponSpinoutTime
    {
        get
        {
            return _weaponSpinoutTime;
        }
        set
        {
            if (_weaponSpinoutTime < Time.time)
            {
                _nextSpinoutLeft = Random.value > 0.5f;
            }

            _weaponSpinoutTime = Time.time + value;
        }
    }

    /// <summary>
    /// Starts the flicker only if none is running. The starting index is picked from 0 to 3 in
    /// equal quarters only when the current weapon is already weapon_random; otherwise the flicker
    /// continues from the previous selection.
    /// </summary>
    public void setRandomWeapon()
    {
        if (!_choosingWeapon)
        {
            _weapon_flicker_delay_current = m_weapon_flicker_delay_start;
            _weapon_flicker_end_time = Time.time + m_weapon_flicker_totalTime;
            _weapon_flicker_next_time = Time.time + _weapon_flicker_delay_current;
            _choosingWeapon = true;

            if (_currentWeapon == WeaponType.weapon_random)
            {
                float randVal = Random.value;
                if (randVal > 0.75f)
                {
                    _tempWeaponSelection = 0;
                }
                else if (randVal > 0.5f)
                {
                    _tempWeaponSelection = 1;
                }
                else if (randVal > 0.25f)
                {
                    _tempWeaponSelection = 2;
                }
                else
                {
                    _tempWeaponSelection = 3;
                }
            }
        }
    }

    // if forceCurrent is true, it will ignore flickering and set the weapon to be the current temp value
    private void updateRandomWeapon(bool forceCurrent = false)
    {
        // When the time runs out or is forced, the current candidate becomes the weapon.
        // _choosingWeapon is cleared first because setWeapon ignores calls during a flicker, and
        // without force setWeapon only fills an empty slot.
        if (_choosingWeapon)
        {
            if (Time.time > _weapon_flicker_end_time || forceCurrent)
            {
                _choosingWeapon = false;

                if (forceCurrent)
                {
                    _weapon_flicker_end_time = Time.time;
                }

                if (_tempWeaponSelection == 0)
                {
                    setWeapon(WeaponType.weapon_missile);
                }

                if (_tempWeaponSelection == 1)
                {
                    setWeapon(WeaponType.weapon_cannon);
                }

                if (_tempWeaponSelection == 2)
                {
                    setWeapon(WeaponType.weapon_stopsign);
                }

                if (_tempWeaponSelection == 3)
                {
                    setWeapon(WeaponType.weapon_oilslick);
                }

				if (_tempWeaponSelection == 4)
                {
                    setWeapon(WeaponType.weapon_boost);
                }
            }
            else if (Time.time > _weapon_flicker_next_time)
            {
                // Each step cycles through indices 0 to 4, so boost can come up during the flicker
                // even though the random start is only 0 to 3.
                _tempWeaponSelection++;
                if (_tempWeaponSelection >= 5)
                {
                    _tempWeaponSelection = 0;
                }

                // Weapon models stay hidden during the flicker; only the player's HUD icon and
                // tick sound show the candidate.
                weapon_detail_rocketlauncher.gameObject.SetActive(false);
                weapon_detail_cannon.gameObject.SetActive(false);
                weapon_detail_stopsign.gameObject.SetActive(false);
                weapon_detail_oilslick.gameObject.SetActive(false);

                switch (_tempWeaponSelection)
                {
                    case 0:
                        {
                            if (isPlayerVehicle && !m_finishedRace)
                            {
                                MooHud.showWeaponIcon(WeaponType.weapon_missile);
                            }
                        }
                        break;

                    case 1:
                        {
                            if (isPlayerVehicle && !m_finishedRace)
                            {
                                MooHud.showWeaponIcon(WeaponType.weapon_cannon);
                            }
                        }
                        break;

                    case 2:
                        {
                            if (isPlayerVehicle && !m_finishedRace)
                            {
                                MooHud.showWeaponIcon(WeaponType.weapon_stopsign);
                            }
                        }
                        break;

                    case 3:
                        {
                            if (isPlayerVehicle && !m_finishedRace)
                            {
                                MooHud.showWeaponIcon(WeaponType.weapon_oilslick);
                            }
                        }
                        break;

                    case 4:
                        {
                            if (isPlayerVehicle && !m_finishedRace)
                            {
                                MooHud.showWeaponIcon(WeaponType.weapon_boost);
                            }
                        }
                        break;
                }

                if(isPlayerVehicle && !m_finishedRace)
					SoundHandler.playClip(SoundHandler.self.clip_Cone, true, 0.5f);

                // Multiplying by 1.1 slows the flicker: 0.05 s, then 0.055 s, then 0.0605 s, and
                // so on.
                _weapon_flicker_delay_current *= 1.1f;

                _weapon_flicker_next_time = Time.time + _weapon_flicker_delay_current;
            }
        }
    }

    /// <summary>
    /// Each model is null-checked, and the player's HUD icon is cleared along with them.
    /// </summary>
    private void hideWeaponDetails()
    {
        if (weapon_detail_rocketlauncher != null)
        {
            weapon_detail_rocketlauncher.gameObject.SetActive(false);
        }
        if (weapon_detail_cannon != null)
        {
            weapon_detail_cannon.gameObject.SetActive(false);
        }

        if (weapon_detail_oilslick != null)
        {
            weapon_detail_oilslick.gameObject.SetActive(false);
        }
        if (weapon_detail_stopsign != null)
        {
            weapon_detail_stopsign.gameObject.SetActive(false);
        }
        if (weapon_detail_hookholder != null)
        {
            weapon_detail_hookholder.gameObject.SetActive(false);
        }
        if (weapon_hook != null)
        {
            weapon_hook.gameObject.SetActive(false);
        }

        if (isPlayerVehicle)
        {
            MooHud.showWeaponIcon(WeaponType.weapon_none);
        }
    }
	
	/// <summary>
	/// Ignored during a flicker. A new weapon is set only when clearing the slot, when the slot is
	/// empty, or when forced. weapon_random starts the flicker; any other type returns the old
	/// pooled object, hides the models and takes a new hidden pooled object.
	/// </summary>
	public void setWeapon(WeaponType inWeapon, bool force = false) {
        if (!_choosingWeapon) {
            if (inWeapon == WeaponType.weapon_none || currentWeapon == WeaponType.weapon_none || force) {
                if (inWeapon == WeaponType.weapon_random) {
                    setRandomWeapon();
                }
                else {
                    if (_currentWeaponObject != null) {
                        PoolManager.unMake(_currentWeaponObject.gameObject);
                    }

                    hideWeaponDetails();

                    _currentWeaponObject = null;
                    _currentWeapon = inWeapon;

                    // Missile and cannon objects stay active with their renderer off, while
                    // stopsign and oilslick objects are deactivated; the car shows its own model
                    // of each.
                    if (_currentWeapon == WeaponType.weapon_missile) {
                        _currentWeaponObject = PoolManager.make("weapon_missile").GetComponent<Weapon>();
                        _currentWeaponObject.renderer.enabled = false;
                        weapon_detail_rocketlauncher.gameObject.SetActive(true);
                        if (isPlayerVehicle && !m_finishedRace)
                        {
                            MooHud.showWeaponIcon(WeaponType.weapon_missile);
                        }

                        Puff.makeManyPuffs(weapon_spawn_point.transform.position);
                    }

                    if (_currentWeapon == WeaponType.weapon_cannon) {
                        _currentWeaponObject = PoolManager.make("weapon_cannon").GetComponent<Weapon>();
                        _currentWeaponObject.renderer.enabled = false;
                        weapon_detail_cannon.gameObject.SetActive(true);
                        if (isPlayerVehicle && !m_finishedRace)
                        {
                            MooHud.showWeaponIcon(WeaponType.weapon_cannon);
                        }

                        Puff.makeManyPuffs(weapon_spawn_point.transform.position);
                    }

                    if (_currentWeapon == WeaponType.weapon_stopsign) {
                        _currentWeaponObject = PoolManager.make("weapon_stopsign").GetComponent<Weapon>();
                        _currentWeaponObject.gameObject.SetActive(false);
                        weapon_detail_stopsign.gameObject.SetActive(true);

                        if (isPlayerVehicle && !m_finishedRace) {
                            MooHud.showWeaponIcon(WeaponType.weapon_stopsign);
                        }

                        Puff.makeManyPuffs(weapon_detail_stopsign.transform.position);
                    }

                    if (_currentWeapon == WeaponType.weapon_oilslick) {
                        _currentWeaponObject = PoolManager.make("weapon_oilslick").GetComponent<Weapon>();
                        _currentWeaponObject.gameObject.SetActive(false);
                        weapon_detail_oilslick.gameObject.SetActive(true);

                        if (isPlayerVehicle && !m_finishedRace) {
                            MooHud.showWeaponIcon(WeaponType.weapon_oilslick);
                        }

                        Puff.makeManyPuffs(weapon_detail_oilslick.transform.position);
                    }

					if (_currentWeapon == WeaponType.weapon_boost) {
                        _currentWeaponObject = null;

                        if (isPlayerVehicle && !m_finishedRace) {
							
							MooHud.showWeaponIcon(WeaponType.weapon_boost);
                        }
                    }
					                    
                    // The held object is parented to the front spawn point and faced along the
                    // car, so deploy starts it from the car.
                    if (_currentWeaponObject != null) {
                        _currentWeaponObject.transform.parent = weapon_spawn_point.transform;
                        _currentWeaponObject.transform.localPosition = Vector3.zero;
                        _currentWeaponObject.transform.forward = body.transform.forward;

                        // The instruction is shown once per car instance, and the flag is also
                        // written to PlayerPrefs.
                        if (isPlayerVehicle && !didShowWeaponMessage)
                        {
                            didShowWeaponMessage = true;
                            PlayerPrefs.SetInt("didShowWeaponMessage", 1);
                            Instructor.setText("Tap or shake to deploy weapon!");
                        }
                    }

                    // The acquisition time starts the AI hold timer for every weapon that was
                    // actually set, including boost.
                    if (_currentWeaponObject != null || _currentWeapon == WeaponType.weapon_boost) {
                        _timeWeaponWasAcquired = Time.time;

                        if (isPlayerVehicle && !m_finishedRace){
                            SoundHandler.playClip(SoundHandler.self.clip_ButtonPress);

						}
                    }
                }
            }
        }
    }

    public WeaponType currentWeapon {
        get {
            return _currentWeapon;
        }
    }

    /// <summary>
    /// Weapons that are dropped look for targets behind the car and projectiles look ahead. AI cars
    /// widen the cone angle and use range by 1.4 and shorten the find range by 0.8; for an AI
    /// missile that gives 63°, 16 and 140.
    /// </summary>
    public void launchCurrentWeapon(bool isAI = false, bool isNetwork = false, Motorcycle_Controller networkTargetOverride = null, int networkWeaponsOwnIDOverride = 0)
    {
        if (_currentWeapon != WeaponType.weapon_none && _currentWeapon != WeaponType.weapon_random)
        {
            if(isAI == false || (isAI == true && launchFrameCount % 1 == 0)) {
                float findAngle = 45f;
                float findRange = 20f;
                float useRange = 100f;
				
                if (currentWeapon == WeaponType.weapon_cannon)
                {
                    findAngle = 44f;
                    findRange = 14f;
                    useRange = 60f;
                }
                if (currentWeapon == WeaponType.weapon_oilslick || currentWeapon ==
                        WeaponType.weapon_stopsign || currentWeapon == WeaponType.weapon_boost) {
                    findAngle = 20f;
                    findRange = 30f;
                    useRange = 54f;
                }

                if (!isPlayerVehicle) {
                    findAngle *= 1.4f;
                    findRange *= 0.8f;
                    useRange *= 1.4f;
                }

                // Local launches fill the static TargetLocator.most_central_target through the
                // cone check, while network launches copy the target passed in, so the deploy
                // below reads that shared value either way.
                if (!isNetwork) {
                    if (currentWeapon == WeaponType.weapon_stopsign || currentWeapon == WeaponType.weapon_oilslick
						|| currentWeapon == WeaponType.weapon_boost) {
                        TargetLocator.checkConeOfInfluence(this.gameObject, _thisTransform.forward * -1f, findAngle, findRange, useRange);
                    }
                    else if (currentWeapon == WeaponType.weapon_missile || currentWeapon == WeaponType.weapon_cannon) {
                        TargetLocator.checkConeOfInfluence(this.gameObject, _thisTransform.forward, findAngle, findRange, useRange);
                    }
                }
                else{
					TargetLocator.most_central_target = networkTargetOverride;
				}

                bool fireCondition = false;

                // An AI car fires only with a target or after holding the weapon too long; the
                // player fires whenever this is called.
                if (isAI) {

					if (isAI && TargetLocator.most_central_target != null) {
						fireCondition = true;
					} else if (isAI && Time.time > _timeWeaponWasAcquired + m_AI_maximum_weapon_hold_time) {
						fireCondition = true;
					}
                }
                else {
                    fireCondition = true;
                }
                if (TargetLocator.most_central_target == null) {
                    Debug.Log("NO target found");
                }

                if (fireCondition) {
                    if (currentWeapon == WeaponType.weapon_stopsign || currentWeapon == WeaponType.weapon_oilslick) {

						if(isPlayerVehicle && !m_finishedRace) {
							if(currentWeapon == WeaponType.weapon_stopsign) {
								source_weapon.clip = SoundHandler.self.clip_StopSign;
								source_weapon.Play();
							}
							else {
								source_weapon.clip = SoundHandler.self.clip_Oil;
								source_weapon.Play();
							}
						}
					}
					
				
					if (currentWeapon == WeaponType.weapon_missile || currentWeapon == WeaponType.weapon_cannon) {
						if(isPlayerVehicle && !m_finishedRace) {
							if(currentWeapon == WeaponType.weapon_missile) {
								source_weapon.clip = SoundHandler.self.clip_missile_long;
								source_weapon.Play();
							}
							else {
								source_weapon.clip = SoundHandler.self.clip_Cannon;
								source_weapon.Play();
							}
						}
					}
					
					if(currentWeapon == WeaponType.weapon_boost && !m_finishedRace) {
						if(isPlayerVehicle) {
							CameraFollow2D.shake(1.4f, 0.5f, false);
							CameraFollow2D.veins(2.0f);
							SoundHandler.playClip(SoundHandler.self.clip_Rocket);
						}
						if(m_AI_near_player) {
							Puff.makeManyPuffs(transform.position);
						}
						
						// Boost has no weapon object; firing it only sets a 1.4 s boost.
						boostTime = 1.4f;
					}
					
                    // Deploying hands the object to the weapon with the owner id and target, and
                    // the slot is then cleared through setWeapon.
                    if (_currentWeaponObject != null) {
                        _currentWeaponObject.setID(networkWeaponsOwnIDOverride);
                        _currentWeaponObject.deploy(TargetLocator.most_central_target, this, true);
                        _currentWeaponObject = null;
                    }

                    setWeapon(WeaponType.weapon_none);
                }
            }
        }
    }
    #endregion

    #region boost
    /// <summary>
    /// Takes a duration. The boost emitter is shown when any player car exists, and FixedUpdate
    /// hides it after the deadline.
    /// </summary>
    public float boostTime
    {
        set
        {
            _boostTime = Time.time + value;
            if (self != null)
            {
                emitter_boost.gameObject.SetActive(true);
            }
        }
    }
	
	public void inNoFlyZone() {
		
	}
    #endregion

    static public void resetGameFlags()
    {
    }

    /// <summary>
    /// For example, 500 during a boost becomes 600; an AI car behind the player with upgrade
    /// modifier 1 gets 660, then times the AI override.
    /// </summary>
    public float calculatedMaxTorque {
        get {
            float result = m_EngineTorqueMax;
            if (_boostTime > Time.time)
            {
                result += 100; // booster active
            }
            result *= _elastic_AI_multiplier * _UpgradeTorqueModifier;
            if (!isPlayerVehicle) result *= Persistent.AI_SPEED_OVERRIDE_MULTIPLIER;
            return result;
        }
    }
    /// <summary>
    /// The boost bonus of 10 is added after elasticity and upgrades but before the AI override. For
    /// example, 8 × 1.1 × 1 + 10 = 18.8.
    /// </summary>
    public float calculatedMaxSpeed {
        get {
            float result = (m_EngineSpeedMax * _elastic_AI_multiplier * _UpgradeSpeedModifier) +
                    (_boostTime > Time.time ? 10 : 0);
            if (!isPlayerVehicle) result *= Persistent.AI_SPEED_OVERRIDE_MULTIPLIER;
            return result;
        }
    }

    /// <summary>
    /// Ratio of the smoothed torque to the current maximum torque; it is negative while reversing.
    /// </summary>
    public float enginePercent {
        get {
            return followSpeed / (calculatedMaxTorque);
        }
    }

    public Rigidbody body {
        get {
            return rigidbody;
        }
    }
    
    private bool _in_tunnel {
        get {
            return _tunnelCount > 0;
        }
    }
	
	public bool _in_mud {
		get {
			return _mudCount > 0;
		}
	}
	public bool _in_hoop {
		get {
			return _hoopCount > 0;
		}
	}
    
	public bool _in_gravity {
        get {
			return _gravityCount > 0;
		}
	}
	
    /// <summary>
    /// Only the player's car reacts to triggers; AI cars advance waypoints by distance in
    /// doControls instead.
    /// </summary>
    void OnTriggerEnter(Collider obj) {
        if(isPlayerVehicle)
            ProcessTriggers(obj);
    }

    public bool inStairs {
        get {
            return _stairCount > 0;
        }
    }

    /// <summary>
    /// Reports the player's car's stair state, and false when no player car exists.
    /// </summary>
    public static bool staticInStairs {
        get {
            if (playerCar != null)
            {
                return playerCar.inStairs;
            }
            return false;
        }
    }

    void ProcessTriggers(Collider obj, bool stay = false)
    {
        if (isPlayerVehicle)
        {
            // Repeated out-of-bounds touches do not push the timer back; only the first touch
            // while idle starts it.
            if (obj.gameObject.tag == "OOBTrigger")
            {
                if (_OOBCounter == -1f)
                {
                    _OOBCounter = Time.time + 1f;
                }
            }

            if (!stay && obj.tag == "StairTrigger")
            {
                _stairCount++;
            }

            // Coins count only in an active, unfinished scavenge or gather game. Clearing
            // m_isCollectable stops a second count, and the coin id is queued as a byte and
            // reported with this player's owner id, followed by a two-second boost.
            if ((obj.tag == "Coin1" || obj.tag == "Coin5"))
            {
                if ((Game_Scavenge.active && !Game_Scavenge.finished) || (Game_Gather.active && !Game_Gather.finished))
                {
                    CNetworkCoin networkCoin = obj.gameObject.GetComponent<CNetworkCoin>();
                    if (networkCoin.m_isCollectable == true)
                    {
                        networkCoin.m_isCollectable = false;
                        pendingCoinID.Add((byte)networkCoin.networkID);
                        SoundHandler.playClip(SoundHandler.self.clip_typewriter);
                        if (Game_Scavenge.active || Game_Gather.active)
                        {
                            if (Game_Scavenge.active)
                                Game_Scavenge.collectedCoin(networkCoin.networkID, myPhotonView.ownerId, true);
                            else
                                Game_Gather.collectedCoin(networkCoin.networkID, myPhotonView.ownerId, true);
                            int total = Game_Scavenge.active ? Game_Scavenge.getPlayerScore(myPhotonView.ownerId) : Game_Gather.getPlayerScore(myPhotonView.ownerId);
                            if (networkCoin.networkValue == 5)
                            {
                                NetplayChat.sendChatMessage("[LOCAL]Collected " + TT.green("+" + networkCoin.networkValue.ToString() + "!") + 
                                    " Total: " + total);
                            }
                            else
                            {
                                NetplayChat.sendChatMessage("[LOCAL]Collected " + TT.yellow("+" + networkCoin.networkValue.ToString() + "!") +
                                    " Total: " + total);
                            }
                            float fTime = 2.0f;
                            boostTime = fTime;
                            CameraFollow2D.shake(fTime, 0.5f, false);
                            Puff.makeManyPuffs(transform.position);
                        }
                    }
                }
            }

            // Force-based triggers read their strength from the collider object's name, which must
            // parse as a number or float.Parse throws.
            if (obj.tag == "FlyTriggerForward")
            {
                float nameValue = float.Parse(obj.name);
                body.AddForce(obj.transform.forward * nameValue);
                Debug.Log("AM STICKING!");
            }
            // Side pushes apply only while all four wheels are off the ground; with the default
            // setting the force is 10 × 6000 = 60000.
            if ((obj.tag == "FlyTriggerRight") && isAllUnGrounded)
            {
                body.AddForce(obj.transform.right * 1f * flyTriggerForceHorz * 6000f);
            }
            if ((obj.tag == "FlyTriggerLeft") && isAllUnGrounded)
            {
                body.AddForce(obj.transform.right * -1f * flyTriggerForceHorz * 6000f);
            }
            // Raises speed to the value in the name while keeping direction; a car at rest stays
            // at rest because the normalised zero vector is zero.
            if (obj.tag == "MinVeloTrigger")
            {
                float nameValue = float.Parse(obj.name);
                float veloMag = body.velocity.magnitude;
                if (veloMag < nameValue)
                {
                    body.velocity = body.velocity.normalized * (nameValue);
                }


            }
            // Reverses velocity on entry. If the reversed speed is below the named value, it is
            // raised to that value with the vertical part removed.
            if (obj.tag == "NegateVeloTrigger" && !stay)
            {
                body.velocity *= -1;


                float nameValue = float.Parse(obj.name);
                float veloMag = body.velocity.magnitude;
                if (veloMag < nameValue)
                {
                    Vector3 newVelocity = body.velocity.normalized * (nameValue);
                    body.velocity = new Vector3(newVelocity.x, 0, newVelocity.z);
                }
            }
            // Launches the car along the trigger's forward axis at the named speed and removes any
            // spin.
            if (obj.tag == "CannonTrigger" && !stay)
            {
                float nameValue = float.Parse(obj.name);
                body.velocity = obj.transform.forward * nameValue;
                body.angularVelocity = Vector3.zero;
            }
            // Keeps the current speed but points it along the trigger's forward axis.
            if (obj.tag == "RedirectTrigger" && !stay)
            {
                float veloMag = body.velocity.magnitude;
                body.velocity = obj.transform.forward * veloMag;
            }
            // Tunnel and gravity zones move the chase camera only outside cabin view and set a
            // flag so OnTriggerExit can restore it.
            if (!stay && obj.tag == "TunnelTrigger")
            {
                _tunnelCount++;
                if (isPlayerVehicle && !_usingCabinView && !m_finishedRace)
                {
                    _must_return_camera_after_tunnel = true;
                    CameraFollow2D.self.camPosTarget = camTargPosTunnel.transform;
                }
            }
            if(!stay && obj.tag == "GravityTrigger")
            {
                _gravityCount++;
                if (isPlayerVehicle && !_usingCabinView && !m_finishedRace)
                {
                    _must_return_camera_after_gravity = true;
                    CameraFollow2D.self.camPosTarget = camTargPosUpsideDown.transform;
                }
            }
            if (!stay && obj.tag == "LoopTrigger")
            {
                _hoopCount++;
            }

			if (!stay && obj.tag == "MUD")
            {
                _mudCount++;
            }

            // The player moves on only through the waypoint trigger whose index matches the next
            // index, so triggers skipped or passed out of order are ignored.
            if (obj.gameObject.name.IndexOf("waypointholder_") == 0)
            {
                WaypointTrigger wp = obj.gameObject.GetComponent<WaypointTrigger>();
                if (wp != null && wp.m_Index == m_nextWaypointIndex)
                {
                    _has_reached_one_waypoint = true;
                    findNextWaypoint();
                }
            }
        }
    }

    void OnTriggerExit(Collider obj) {
        if (isPlayerVehicle) {
            if (obj.gameObject.tag == "OOBTrigger") {
                _numOOBTriggers--;
            }
            if (obj.tag == "TunnelTrigger") {
                _tunnelCount--;
                // Each zone counter is clamped at zero, so an exit without a matching enter cannot
                // make it negative.
                if (_tunnelCount <= 0) {
                    _tunnelCount = 0;
                }

				// The chase camera goes back to its normal target only when the last tunnel has
				// been left and this trigger had moved it.
				if(_in_tunnel == false && isPlayerVehicle && _must_return_camera_after_tunnel && !m_finishedRace)
				{
					_must_return_camera_after_tunnel = false;
                    CameraFollow2D.self.camPosTarget = camTargPos.transform;
				}
            }
			if (obj.tag == "LoopTrigger") {
                _hoopCount--;
                if (_hoopCount <= 0) {
                    _hoopCount = 0;
                }
            }
			
			if (obj.tag == "MUD")
            {
                _mudCount--;
                if (_mudCount <= 0)
                {
                    _mudCount = 0;
                }
            }
			
			if(obj.tag == "GravityTrigger") {
				_gravityCount--;
				if(_gravityCount <= 0) {
					_gravityCount = 0;
                }

                if (!_in_gravity && isPlayerVehicle && _must_return_camera_after_gravity && !m_finishedRace)
                {
                    _must_return_camera_after_gravity = false;
                    CameraFollow2D.self.camPosTarget = camTargPos.transform;
                }
			}
            if (obj.tag == "StairTrigger")
            {
                _stairCount--;
                if (_stairCount <= 0)
                {
                    _stairCount = 0;
                }
            }
        }
    }

    /// <summary>
    /// Downforce starts after the first 0.25 s, is skipped when fully airborne, and needs m_sticky.
    /// </summary>
    void applyTractionControl()
    {
        if (Time.time > _startTime + 0.25f)
        {
            if (isAllUnGrounded)
                return; // don't apply if all wheels are off ground - we're flying!
            if (m_sticky)
            {
                stickSuspension(suspensionFL);
                stickSuspension(suspensionFR);
                stickSuspension(suspensionRL);
                stickSuspension(suspensionRR);
            }
        }
    }

    /// <summary>
    /// A grounded wheel is pushed along its own down axis at the contact point with 1.4474 × 9.8 ≈
    /// 14.2 by default, or about 709 inside a gravity zone. An airborne wheel is pushed straight
    /// down at its last hit point.
    /// </summary>
    void stickSuspension(Suspension inSuspensionOver)
    {
        if(inSuspensionOver != null) {
            float stickMultiplier = 1f;
            if(_in_gravity) {
                stickMultiplier = 50;
            }
            if (inSuspensionOver.getGrounded()) {
                body.AddForceAtPosition((inSuspensionOver.transform.up * -1f * m_stickFactorGround * 9.8f) * stickMultiplier,
                    inSuspensionOver.getLastHitPoint());
            }
            else {
                body.AddForceAtPosition((Vector3.up * -1f * m_stickyFactorAir * 9.8f), inSuspensionOver.getLastHitPoint());
            }
        }
    }
	
    /// <summary>
    /// Player only. It uses the local z rate from getLocalRotationSpeed and must run before
    /// FixedUpdate sends the slide targets to the suspensions.
    /// </summary>
    void applySkidCorrection()
    {
        if (!m_useSkidCorrection) return;
        if (isPlayerVehicle)
        {
            float axis = getLocalRotationSpeed().z;
			float axisAbs = Mathf.Abs(axis);

            	if(axisAbs > m_SkidCorrectionTriggerVal) {
				if(axisAbs > m_SkidCorrectionShakeVal) {
					CameraFollow2D.shake(0.2444f, 0.7444f, true);
				}
					
				float power = axisAbs * m_SkidCorrectionMultiplier;
				if(power > m_SkidCorrectionCap) power = m_SkidCorrectionCap;
				slideFactorFLtarg -= power;
				slideFactorFRtarg -= power;
				slideFactorRLtarg -= power;
				slideFactorRRtarg -= power;
			}
        }
    }

    /// <summary>
    /// Each step, a roll or pitch beyond its threshold adds angular velocity against the sign of
    /// that angle. Because the angles come from localEulerAngles, they are measured relative to the
    /// parent.
    /// </summary>
    void applyAirCorrection()
    {
        if (m_AirCorrectEnabled && isGrounded == false) // kick in only when we're fully airborne.
        {
            float zAngle = getRollDegrees();

            if (Mathf.Abs(zAngle) > m_AirCorrectZThresh)
            {
				body.angularVelocity += Quaternion.identity * (body.transform.forward * Mathf.Sign(zAngle) * -1f * m_AirCorrectZForce);
			}

			float xAngle = getPitchDegrees();
			
            if (Mathf.Abs(xAngle) > m_airCorrectXThresh) {
                body.angularVelocity += Quaternion.identity * (body.transform.right * Mathf.Sign(xAngle) * -1f * m_AirCorrectXForce);
			}
        }
    }

    /// <summary>
    /// The first matching case wins: boost 28, airborne 24, touching another object 10, otherwise
    /// 0, and 0 after finishing.
    /// </summary>
    void applyCameraZoom()
    {
        if (isPlayerVehicle)
        {
            if (!m_finishedRace)
            {
                if (_boostTime > Time.time)
                {
                    CameraFollow2D.FOVModifier = 28;
                }
                else if (!isGrounded)
                {
                    CameraFollow2D.FOVModifier = 24;
                }
                else if(_numVehiclesTouchingUs > 0)
                {
                    CameraFollow2D.FOVModifier = 10;
                }
                else
                {
                    CameraFollow2D.FOVModifier = 0;
                }
            }
            else
            {
                CameraFollow2D.FOVModifier = 0;
            }
        }
    }

    /// <summary>
    /// The player's car triggers the position recalculation for everyone. An AI car with a smaller
    /// position value than competitor 0 is slowed and one with a larger value is sped up; equal
    /// positions and AI-disabled cars stay at 1.
    /// </summary>
    void calculatePositionAndElasticity()
    {
        if (!isPlayerVehicle)
        {
            if (playerCar != null)
            {
                float sqrDistance = (playerCar.transform.position - _thisTransform.position).sqrMagnitude;
                m_AI_near_player = sqrDistance < m_AI_player_distance_threshold * m_AI_player_distance_threshold;
            }
        }
        else
        {
            m_AI_near_player = true;
        }

        _elastic_AI_multiplier = 1f;

        if (isPlayerVehicle)
        {
            RaceManager.recalculatePositions();
        }
        else
        {
            if (m_AIEnabled)
            {
                int myPos = RaceManager.getPositionForCompetitor(myID);
                int plyrPos = RaceManager.getPositionForCompetitor(0);
                if (myPos < plyrPos)
                {
                    _elastic_AI_multiplier = 1f - m_AI_elasticity_Slowdown;
                }
                if (myPos > plyrPos)
                {
                    _elastic_AI_multiplier = 1f + m_AI_elasticity_Speedup;
                }
            }
        }
    }

    /// <summary>
    /// Velocity in the car's local space; z is forward speed and is negative when moving backward.
    /// </summary>
    public float getForwardSpeed()
    {
        return transform.InverseTransformDirection(body.velocity).z; // forward speed === whatever direction your car pointed to
    }

    public float getSideSpeed()
    {
        return transform.InverseTransformDirection(body.velocity).x; // side ===  only exists because of skid
    }

    private bool _siren_playing;
    private bool _siren_enabled;
    public bool siren_enabled {
        get {
            return _siren_enabled;
        }
        set {
            _siren_enabled = value;
        }
    }

    /// <summary>
    /// The player's flag mirrors ControlHandler each step. Audio and siren lights change only on a
    /// state change, and nothing changes at all without a siren audio source.
    /// </summary>
    public void updateSiren()
    {
		if(isPlayerVehicle) {
			_siren_enabled = ControlHandler.siren_enabled;
		}
		
        if (source_siren != null)
        {
            if (_siren_playing != siren_enabled)
            {
                Debug.Log("state change");
                _siren_playing = siren_enabled;

                if (siren_enabled)
                {
                    source_siren.Play();
                }

                if (!siren_enabled)
                {
                    source_siren.Stop();
                }
                
                if(mySiren != null) {
                    mySiren.enabled = siren_enabled;
					mySiren.setLightState(siren_enabled);
                }
            }
        }
    }

    /// <summary>
    /// Order matters: controls set the flags used by steering and speed, the helpers adjust slide
    /// and brake values before they are sent to the suspensions, and progress is reported last.
    /// </summary>
    void FixedUpdate()
    {
        //
        // controls
        //
        doControls();
        calculatePositionAndElasticity();

        // Brake and slide targets are rebuilt from defaults every step, so effects such as the
        // handbrake last only while their flag is set.
        brakeFactorFR = 0f;
        brakeFactorFL = 0f;
        brakeFactorRR = 0f;
        brakeFactorRL = 0f;
        slideFactorFRtarg = m_SkidDefaultStiffness;
        slideFactorFLtarg = m_SkidDefaultStiffness;
        slideFactorRLtarg = m_SkidDefaultStiffness;
        slideFactorRRtarg = m_SkidDefaultStiffness;

        //
        // do steering
        //
        float speedDot = getForwardSpeed();

        float steerMul = m_SteeringMaxAngle;

        // alter turning amount based on speed
        float turnFloor = (1f - Mathf.Abs(Mathf.Clamp01(speedDot / (calculatedMaxSpeed))) * m_SteeringLimitAtSpeedFactor);
        steerMul *= turnFloor;

        // Unless avoiding, AI steering is scaled by heading error over 30°, so a 15° error allows
        // half. Every car keeps at least 2°.
        if (m_AIEnabled)
        {
            if(!_nav_isAvoiding)
                steerMul *= Mathf.Clamp01(Mathf.Abs(_lastKnownDeltaAngle) / 30f); // only allow full steering if we're trying to steer at all
        }

        if(steerMul < 2) { steerMul = 2; }

        if (rotRightDown)
        {
            targSteer = steerMul * horzAmount;
        }
        else if (rotLeftDown)
        {
            targSteer = -steerMul * horzAmount;
        }
        else
        {
            targSteer = 0f;
        }

        // While steering, followSteer closes a sixth of the gap per step (the default
        // m_SteeringSpeed); when centring, it closes the gap divided by 1.3. The player then snaps
        // straight to the target.
        followSteer += (targSteer - followSteer) / (targSteer != 0 ? m_SteeringSpeed : 1.3f);

		if(isPlayerVehicle) {
			followSteer = targSteer;
		}

        steering_wheel.transform.localEulerAngles = new Vector3(
                                            steering_wheel.transform.localEulerAngles.x, 
                                            steering_wheel.transform.localEulerAngles.y, 
                                            -followSteer);
        //
        // do speed
        //
        if (accelDown)
        {
            // Torque doubles when the requested direction opposes the current motion, so changing
            // direction is quicker than accelerating.
            float torqueMultiplier = speedDot < 0? 2: 1;
            targSpeed = calculatedMaxTorque * torqueMultiplier;
        }
        else if (revDown)
        {
            float torqueMultiplier = speedDot > 0? 2: 1;
            targSpeed = -calculatedMaxTorque * torqueMultiplier;
        }
        else
        {
            targSpeed = 0;
        }

        float momentumScale = 7f;
        // Motor torque closes a seventh of the gap to the target each step.
        followSpeed += (targSpeed - followSpeed) / (momentumScale);

        // Above the speed cap, the motors receive the negated forward speed instead of the
        // smoothed torque, which pushes against the overspeed.
        bool outtaMaxSpeed = speedDot > calculatedMaxSpeed;

        if (!outtaMaxSpeed)
        {
            suspensionRL.setMotorTorque(followSpeed);
            suspensionRR.setMotorTorque(followSpeed);
            suspensionFL.setMotorTorque(followSpeed);
            suspensionFR.setMotorTorque(followSpeed);
        }
        else
        {
            float speedMod = -followSpeed * (speedDot / calculatedMaxSpeed);
            speedMod = -speedDot;
            suspensionRL.setMotorTorque(speedMod);
            suspensionRR.setMotorTorque(speedMod);
            suspensionFL.setMotorTorque(speedMod);
            suspensionFR.setMotorTorque(speedMod);
        }

        // Only the front wheels steer.
        suspensionFL.setSteerAngle(followSteer);
        suspensionFR.setSteerAngle(followSteer);
        suspensionRL.setSteerAngle(0f);
        suspensionRR.setSteerAngle(0f);

        // add skid (new centre of mass)

        Vector3 vels = _thisTransform.InverseTransformDirection(body.velocity);

        // A skid needs forward motion, sideways speed above its cutoff, and steering toward the
        // side of the slide. Since the cutoff is 0.25 and the value saturates at 0.1, a skid gives
        // a target of 1, which removes 2 from the front slide targets and 4 from the rear.
        if (m_SkidEnabled && vels.z > 0)
        {
			// skid = ONLY via side skids.
			Vector3 velocity = _thisTransform.InverseTransformDirection(body.velocity);
			_skidTarg = 0f;
			if (velocity.z > m_SkidSpeedCuttof) {
				float sideVel = vels.x;
				if (Mathf.Abs(sideVel) > m_SkidSidewaysCutoff) {
					if ((sideVel > 0f && rotRightDown) ||
						 (sideVel < 0f && rotLeftDown)) {
						_skidTarg = Mathf.Clamp01(Mathf.Abs(vels.x) / 0.1f);
					}
				}
			}

            _skidFollow = _skidTarg * 2f;
            slideFactorFLtarg -= _skidFollow;
            slideFactorFRtarg -= _skidFollow;
            slideFactorRLtarg -= _skidFollow * 2f;
            slideFactorRRtarg -= _skidFollow * 2f;
        }

        if (rigidbody.centerOfMass.y != m_CenterOfMassVertical || 
            rigidbody.centerOfMass.z != m_CenterOfMassForward) {
            rigidbody.centerOfMass = Vector3.up * m_CenterOfMassVertical + Vector3.forward * m_CenterOfMassForward;
        }

        // Reverse while still rolling forward counts as braking. Braking is stronger at the rear,
        // with 666 against 444.
        if (revDown && vels.z > 0f) {
            brakeDown = true;
        }
        else {
            brakeDown = false;
        }

        if (brakeDown) {
            brakeFactorFL += 444f;
            brakeFactorFR += 444f;
            brakeFactorRL += 666f;
            brakeFactorRR += 666f;
        }

        // The handbrake adds rear brake torque and lowers every slide target by 0.98.
        if (handbrakeDown) {
			brakeFactorRL += 30f;
			brakeFactorRR += 30f;
            slideFactorFLtarg -= .98f;
            slideFactorFRtarg -= .98f;
            slideFactorRLtarg -= .98f;
            slideFactorRRtarg -= .98f;
        }

        applyTractionControl();
        applyAirCorrection();
        applySkidCorrection();
        applyCameraZoom();
        updateUnstick();
        applySkidSounds();
        updateSiren();


        suspensionFL.setBrakeTorque(brakeFactorFL);
        suspensionFR.setBrakeTorque(brakeFactorFR);
        suspensionRL.setBrakeTorque(brakeFactorRL);
        suspensionRR.setBrakeTorque(brakeFactorRR);

        // The actual factors ease toward the targets through flump, while the suspensions receive
        // the target values directly.
        slideFactorFL = flump(slideFactorFLtarg, slideFactorFL);
        slideFactorFR = flump(slideFactorFRtarg, slideFactorFR);
        slideFactorRL = flump(slideFactorRLtarg, slideFactorRL);
        slideFactorRR = flump(slideFactorRRtarg, slideFactorRR);

		suspensionFL.setSidewaysStiffness(slideFactorFLtarg, true);
		suspensionFR.setSidewaysStiffness(slideFactorFRtarg, true);
		suspensionRL.setSidewaysStiffness(slideFactorRLtarg, false);
		suspensionRR.setSidewaysStiffness(slideFactorRRtarg, false);
		
        updateBrakeLights(false, false);
        
        // Hides the boost particles once the boost deadline has passed.
        if(_boostTime < Time.time && emitter_boost.gameObject.activeSelf) {
            emitter_boost.gameObject.SetActive(false);
        }

        doEnginePitch();

        doWheelPuffs();

        checkIfStuck();
		


        RaceManager.registerDistanceForCompetitor(myID, waypointsTotal());

        _fixedFrameCount++;
        
        #region text debug drawers

        string slide = string.Empty;

        // Refreshed on every fifth physics step when enabled; it reads _lastWaypoint, which
        // findNextWaypoint sets in Start.
        if (debugDrawText && debugText != null && debugText.gameObject.activeSelf && _fixedFrameCount % 5 == 0) {
            debugText.text = "ID: " + myID + " CH " + myCharacter + "\nLap: " + currentLap + "\nWP " +
                m_nextWaypointIndex + " " + _lastWaypoint.m_Index + " " + WaypointManager.highestWaypointIndex + 
                 "\nTarg: " + slide;
        }
        #endregion

        #region rattle n roll

        // A landing is when the car is grounded now but was not on the previous step, ignoring the
        // first 1.24 s after spawn.
        if (isPlayerVehicle && isGrounded && !lastGrounded && Time.time > _startTime + 1.24f)
        {
            // A landing while boosting shakes harder.
            if(_boostTime > Time.time) {
                CameraFollow2D.shake(1.24f, 1.4f);
                CameraFollow2D.veins(1.4f);
            }
            else {
                CameraFollow2D.shake(1.24f, 1.0f);
                CameraFollow2D.veins(0.14f);
            }
        }

		// Once the player's finish delay runs out, the level completes for a position value below
		// 3 and crashes otherwise, unless finishes are suppressed.
		if(Persistent.suppressRaceFinish == false && _raceFinishTimeoutTime > -1)
		{
			if(Time.time > _raceFinishTimeoutTime) {
				_raceFinishTimeoutTime = -1;
				if(RaceManager.getPositionForCompetitor(this.myID) < 3) {
					LevelManager.LevelComplete();
				}
				else {
					LevelManager.LevelCrash();
				}
			}
		}
        
        // Must come after the landing check above, which compares against the previous step's
        // value.
        lastGrounded = isGrounded;

        #endregion
    }

    /// <summary>
    /// forceOff wins over forceOn. The lights are only switched when their state actually changes.
    /// </summary>
    public void updateBrakeLights(bool forceOn = false, bool forceOff = false)
    {
        bool onFinalState = forceOn || areBrakeLightsOn();
        if (forceOff)
        {
            onFinalState = false;
        }

        if (brakeLight1.activeSelf != onFinalState)
        {
            brakeLight1.SetActive(onFinalState);
        }
        if (brakeLight2.activeSelf != onFinalState)
        {
            brakeLight2.SetActive(onFinalState);
        }
    }

    public bool areBrakeLightsOn()
    {
        return brakeDown || handbrakeDown || revDown;
    }

    /// <summary>
    /// Formats a flag as "T " or ". ".
    /// </summary>
    private string rb(bool inVal)
    {
        return inVal ? "T " : ". ";
    }

    /// <summary>
    /// Both skid properties report false while no wheel touches the ground.
    /// </summary>
    public bool isSkidding {
        get {
            if (!isGrounded)
                return false;
            return suspensionFL.isSkidding() || suspensionFR.isSkidding() || suspensionRL.isSkidding() || suspensionRR.isSkidding();
        }
    }

    public bool isSkiddingWithSound {
        get {
            if (!isGrounded)
                return false;
            return suspensionFL.isSkiddingWithSound() || 
                   suspensionFR.isSkiddingWithSound() ||
                   suspensionRL.isSkiddingWithSound() || 
                   suspensionRR.isSkiddingWithSound();
        }
    }

    // called from fixedUpdate
    public void applySkidSounds()
    {        
        // get your state at bottom and control the mesh system particles accordingly	

        Suspension.state finalState = suspensionFL.myState;

        // The surface is read from the front-left wheel only, and particles and sound apply only
        // on ground, mud, road or water.
        bool isSkiddingAndShowingParticle = isSkiddingWithSound &&
            (finalState == Suspension.state.ground ||
                    finalState == Suspension.state.mud ||
                    finalState == Suspension.state.road ||
                    finalState == Suspension.state.water);

        // Sources are switched only when skidding starts or stops or the surface changes, so a
        // skid sound already playing is not restarted every step.
        bool shouldChangeSound = isSkiddingAndShowingParticle && !lastSkidding
            || !isSkiddingAndShowingParticle && lastSkidding || !(lastState == finalState);

        if (shouldChangeSound) {
            if (isSkiddingAndShowingParticle) {
                if (finalState == Suspension.state.mud) {
                    if (source_skid != null) { source_skid.Stop(); }
                    if (source_skid_mud != null) { source_skid_mud.Play(); }
                    if (source_skid_water != null) { source_skid_water.Stop(); }
                    
                }
                if (finalState == Suspension.state.water) {
                    if (source_skid != null) { source_skid.Stop(); }
                    if (source_skid_mud != null) { source_skid_mud.Stop();}
                    if (source_skid_water != null) { source_skid_water.Play(); }
                }
                if (finalState == Suspension.state.ground || finalState == Suspension.state.road) {
                    if (source_skid != null) { source_skid.Play(); }
                    if (source_skid_mud != null) { source_skid_mud.Stop(); }
                    if (source_skid_water != null) { source_skid_water.Stop(); }
                }                
            }
            else {
                skidVolumeTarg = 0f;
            }
        }

        if (isSkiddingAndShowingParticle) {
            // While skidding, the volume target follows sideways speed; for example, 0.5 sideways
            // gives 0.5 × 8 = 4.
            skidVolumeTarg = Mathf.Abs(getSideSpeed()) * skidVolumeMultiplier;
        }

        // Skid puffs appear on every sixth call, sized by the square of the current skid volume.
        bool isPuffCall = skidCallCount % 6 == 0;

        float skidPuffSize = skidVolumeActual * skidVolumeActual;
        if (suspensionFL.isSkiddingWithSound() && isPuffCall) {
            puffWheels(true, false, false, false, suspensionFL.myState, true, skidPuffSize);
        }
        if (suspensionFR.isSkiddingWithSound() && isPuffCall) {
            puffWheels(false, true, false, false, suspensionFR.myState, true, skidPuffSize);
        }
        if (suspensionRL.isSkiddingWithSound() && isPuffCall) {
            puffWheels(false, false, true, false, suspensionRL.myState, true, skidPuffSize);
        }
        if (suspensionRR.isSkiddingWithSound() && isPuffCall) {
            puffWheels(false, false, false, true, suspensionRR.myState, true, skidPuffSize);
        }

        skidCallCount++;

        // Volume moves toward the target at skidVolumeSpeed per second of fixed time; each source
        // then scales it.
        skidVolumeActual += (skidVolumeTarg - skidVolumeActual) * Time.fixedDeltaTime * skidVolumeSpeed;
		
		if (source_skid != null) { source_skid.volume = skidVolumeActual * 0.6f; }
		if (source_skid_mud != null) { source_skid_mud.volume = skidVolumeActual; }
		if (source_skid_water != null) { source_skid_water.volume = skidVolumeActual * 0.24f; }

        lastSkidding = isSkiddingAndShowingParticle;
        lastState = finalState;
    }

    private void checkIfStuck()
    {
        // The head start is consumed here on the first physics step rather than in Start.
        if (headStartAmount > 0)
        {
            findNextWaypoint(true, true, headStartAmount);
            doUnstick(true);
            headStartAmount = 0;
        }

        if (_in_mud) { return; } // stop if we're in mud

        // True when the camera target point lies below the car's origin; it lets the stuck check
        // run for the player as well.
        bool inVoidArea = camTargPos.transform.position.y < _thisTransform.position.y;

        // Every m_UnstickTime seconds the position is compared with the last sample, and moving
        // less than 2 units respawns the car. An AI car is only judged when it held the throttle
        // for the whole interval, while the player is always judged.
        if (m_AIEnabled || inVoidArea) {

            if (m_UnstickEnabled) {
				if (_isUnsticking == false) {
					if(Time.time > _nextUnstuckUpdateTime) {
						if(_accelWasReleased == false || isPlayerVehicle) {
							float dist = (_unstuckPos - rigidbody.transform.position).magnitude;
							if(dist < 2f) {
								Debug.Log("Unsticking stuck vehicle: " + this + " id " + myID);
								doUnstick(true);
							}
						}
						_unstuckPos = rigidbody.transform.position;
						_accelWasReleased = false;
						_nextUnstuckUpdateTime = Time.time + m_UnstickTime;
					}
					else {
						if(accelDown == false) {
							_accelWasReleased = true;
						}
					}
				}
			}
        }

        // Outside the height range from -10 to 188 the car is respawned every step until it is
        // back in range.
        if (rigidbody.transform.position.y < -10f || rigidbody.transform.position.y > 188f) {
            if (!Persistent.disableUnstick) {
                Debug.Log("Restoring due to position: yVal is " + rigidbody.transform.position.y + " ID " + myID);
            }
            doUnstick(true);
        }
    }

    private bool lastGrounded;

    private bool _lastFLgrounded;
    private bool _lastFRgrounded;
    private bool _lastRLgrounded;
    private bool _lastRRgrounded;
    private int skidCallCount;
    private Suspension.state lastState;
    private bool lastSkidding;

    /// <summary>
    /// Whether none of the suspension's colliders are touching the terrain.
    /// </summary>
    public bool isAllUnGrounded {
        get {
            return (suspensionFL.getGrounded() == false &&
                suspensionFR.getGrounded() == false &&
                suspensionRL.getGrounded() == false &&
                suspensionRR.getGrounded() == false);
        }
    }

    /// <summary>
    /// Whether all of the suspension's colliders are touching the terrain.
    /// </summary>
    public bool isAllGrounded {
        get {
            return (suspensionFL.getGrounded() == true &&
                suspensionFR.getGrounded() == true &&
                suspensionRL.getGrounded() == true &&
                suspensionRR.getGrounded() == true);
        }
    }

    /// <summary>
    /// True when at least one wheel touches the ground; isAllGrounded needs all four.
    /// </summary>
    public bool isGrounded {
        get {
            return (suspensionFL.getGrounded() == true ||
                suspensionFR.getGrounded() == true ||
                suspensionRL.getGrounded() == true ||
                suspensionRR.getGrounded() == true);
        }
    }
    /// <summary>
    /// Whether any wheel is on lava.
    /// </summary>
    public bool isOnLava {
        get {
            return suspensionFL.getLavad() || suspensionFR.getLavad() ||
                suspensionRL.getLavad() || suspensionRR.getLavad();
        }
    }

    /// <summary>
    /// Brings an angle into -180 to 180. For example, 350 gives -10, -190 gives 170, and 720 ends
    /// at 0.
    /// </summary>
    float fixAngle(float inAngle)
    {
        while (inAngle > 360f) {
            inAngle -= 360f;
        }
        while (inAngle < 0f)
        {
            inAngle += 360f;
        }
        if (inAngle > 180f)
        {
            inAngle -=  360f;
        }
        return inAngle;
    }

    /// <summary>
    /// These read Euler-style angles in radians from the rigidbody rotation quaternion with atan2
    /// and asin.
    /// </summary>
    float getPitch()
    {
        Quaternion q = rigidbody.rotation;
        return Mathf.Atan2(2f * (q.y * q.z + q.w * q.x), q.w * q.w - q.x * q.x - q.y * q.y + q.z * q.z);
    }

    float getYaw()
    {
        Quaternion q = rigidbody.rotation;
        return Mathf.Asin(-2f * (q.x * q.z - q.w * q.y));
    }

    float getRoll()
    {
        Quaternion q = rigidbody.rotation;
        return Mathf.Atan2(2f * (q.x * q.y + q.w * q.z), q.w * q.w + q.x * q.x - q.y * q.y - q.z * q.z);
    }

    /// <summary>
    /// Eases toward the target: a tenth of the gap when rising and half of it when falling. For
    /// example, from 0 toward 1 gives 0.1, and from 1 toward 0 gives 0.5.
    /// </summary>
    public float flump(float targ, float actual)
    {
        float returnVal = actual;
        if (targ >= actual)
        {
            returnVal += (((targ - actual) / 10f));
        }
        else
        {
            returnVal += ((targ - actual) / 2f);
        }
        return returnVal;
    }

    public float getSidewaysSlip() {
        return suspensionFL.getSidewaysSlip();
    }

    public void setLocalRotationSpeed(Vector3 inVec) {
        rigidbody.angularVelocity = inVec;
    }

    /// <summary>
    /// Angular velocity in local space; its z part is the roll rate that applySkidCorrection reads.
    /// </summary>
    public Vector3 getLocalRotationSpeed() {
        return rigidbody.transform.InverseTransformDirection(rigidbody.angularVelocity);
    }

    /// <summary>
    /// Normalises the local z angle to -180 to 180; for example, 350 becomes -10. getPitchDegrees
    /// does the same for x.
    /// </summary>
    public float getRollDegrees() {
        float degrees = rigidbody.transform.localEulerAngles.z;
        while (degrees < 0) { degrees += 360; }
        while (degrees >= 360) { degrees -= 360; }
        if (degrees > 180)
        {
            degrees -= 360;
        }
        return degrees;
    }

    public float getPitchDegrees() {
        float degrees = rigidbody.transform.localEulerAngles.x;
        while (degrees < 0) { degrees += 360; }
        while (degrees >= 360) { degrees -= 360; }
        if (degrees > 180) { degrees -= 360; }
        return degrees;
    }

    /// <summary>
    /// Rolls by the difference between the current and wanted angle; for example, a roll of 10 with
    /// a target of 0 adds -10.
    /// </summary>
    public void setRollDegrees(float inDegrees) {
        addRollDegrees(-getRollDegrees() + inDegrees);
    }

    /// <summary>
    /// Multiplying on the right applies the roll about the car's own forward axis, and the result
    /// is written to the transform rather than through the rigidbody.
    /// </summary>
    public void addRollDegrees(float inDegrees) {
        Quaternion rot1 = Quaternion.AngleAxis(inDegrees, Vector3.forward);
        Quaternion current = rigidbody.rotation;
        rigidbody.transform.eulerAngles = (current * rot1).eulerAngles;
    }

    public void killVelocity() {
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
    }

    private bool allowTextureChange;

    /// <summary>
    /// Does nothing while allowTextureChange is false. Otherwise the id is turned into a material
    /// through AirportManager and TextureCache.
    /// </summary>
    public void setTexture(int inTexture)
    {
        if (!allowTextureChange)
            return;
        Material inMaterial = TextureCache.getTexture(AirportManager.airplaneFromId(inTexture).myTextureString);
        setTexture(inMaterial);
    }

    public void setTexture(Material inTexture)
    {
        if (!allowTextureChange)
            return;
        setMaterialsOnSubTransforms(transform, inTexture, bodyMatIndex);
    }

    /// <summary>
    /// Only MeshRenderers with "body" in their name, in any case, are changed: one slot is replaced
    /// when there are several materials, or the single material otherwise. Every child is visited
    /// whether or not it matched.
    /// </summary>
    private static void setMaterialsOnSubTransforms(Transform inTransform, Material inMaterial, int inIndex) {
        if (inTransform.renderer != null) {
			if(inTransform.renderer.GetType() == typeof(MeshRenderer) && inTransform.name.ToLower().IndexOf("body") > -1) {
				if(inTransform.renderer.sharedMaterials.Length > 1) {
					// sharedMaterials returns a copy, so the changed copy is set back.
					Material[] mats = inTransform.renderer.sharedMaterials;
					mats[inIndex] = inMaterial;
					inTransform.renderer.sharedMaterials = mats;
				}
				else {
					inTransform.renderer.sharedMaterial = inMaterial;
				}
			}
        }
        foreach (Transform childTransform in inTransform) {
            setMaterialsOnSubTransforms(childTransform, inMaterial, inIndex);
        }
    }

    /// <summary>
    /// A squared speed above 40000 is 200 units per second, and a squared angular speed above 10000
    /// is 100 radians per second. Each call scales the value by 0.95.
    /// </summary>
    void dumpPeakVelocity() {
        if (rigidbody.velocity.sqrMagnitude > 40000f) {
			if(isPlayerVehicle) {
				Debug.LogError("Please ensure a train did this (VEL): " + rigidbody.velocity.magnitude);
			}
            rigidbody.velocity = rigidbody.velocity * 0.95f;
        }

        if (rigidbody.angularVelocity.sqrMagnitude > 10000f) {
			if(isPlayerVehicle) {
				Debug.LogError("Please ensure a train did this (ANG): " + rigidbody.angularVelocity.magnitude);
			}
            rigidbody.angularVelocity = rigidbody.angularVelocity * 0.95f;
        }
    }
}
