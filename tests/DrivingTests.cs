/*
 * Checks the player's car, weapons and level objects by driving a level the way a player would.
 * Each test starts a level through GameTest's commands, acts by holding keys, tapping buttons,
 * touching named objects or running frames, then asserts on the car, its wheels, the HUD and scene
 * objects. Play caches the player's car once the level is playing, and Hold and Release bracket a
 * key press so that assertions can sit between them. Timings are counted in frames, so the frame
 * counts set the windows in which each effect is checked.
 */
using UnityEngine;
using Xunit;

// Driving controls, weapons and level objects.
public class DrivingTests : GameTest
{
	/// <summary>
	/// Set only by Play; tests that start through PlayLevel or raw commands leave it unset and read
	/// Motorcycle_Controller.playerCar or ControlHandler instead.
	/// </summary>
	Motorcycle_Controller car;

	void Play()
	{
		PlayLevel();
		// Read only after PlayLevel has asserted that the level is playing, so this is the car of
		// the current level.
		car = Motorcycle_Controller.playerCar;
	}

	// Holds a key for some frames; the caller checks, then Release lets go.
	static void Hold(KeyCode key, int frames)
	{
		// The key stays down when this returns; Release must follow, or the key is still held in
		// later steps.
		EngineHost.SetKey(key, true);
		Run("frames " + frames);
	}

	static void Release(KeyCode key)
	{
		// The one frame lets the game see the release before the next Hold or check.
		EngineHost.SetKey(key, false);
		Run("frames 1");
	}

	static T Find<T>(string name) where T : Component
	{
		// Only active objects can be found by name, so the named object must be in the scene and
		// active, or the lookup fails.
		return GameObject.Find(name).GetComponent<T>();
	}

	[Fact]
	public void KeysSetTorqueSteeringBrakesAndPitchOnTheWheelsAndTheCameraFollows()
	{
		Play();
		Assert.Same(car.transform, CameraFollow2D.self.camLookTarget);
		Assert.False(CameraFollow2D.self.menumode);

		// Twenty frames give the throttle time to build motor torque above 100 and engine pitch
		// above 0.3.
		Hold(KeyCode.UpArrow, 20);
		Assert.True(car.suspensionFL.getMotorTorque() > 100f);
		Assert.True(car.suspensionRR.getMotorTorque() > 100f);
		Assert.True(car.source_engine.pitch > 0.3f);
		Release(KeyCode.UpArrow);

		Hold(KeyCode.D, 3);
		Assert.True(car.suspensionFL.getSteerAngle() > 0f);
		Assert.True(car.suspensionFR.getSteerAngle() > 0f);
		// The rear wheels do not steer, so only the front steer angles change under D.
		Assert.Equal(0f, car.suspensionRL.getSteerAngle());
		Release(KeyCode.D);

		Hold(KeyCode.Space, 3);
		Assert.True(car.suspensionRL.getBrakeTorque() > 0f);
		Assert.True(car.suspensionRR.getBrakeTorque() > 0f);
		Release(KeyCode.Space);
	}

	[Theory]
	[InlineData("tilt", true)]
	[InlineData("touch", false)]
	public void TiltSteersOnlyWhenTiltWasChosen(string scheme, bool steers)
	{
		// The 55 frames let the level load, as PlayLevel does. A positive tilt then steers like D
		// under the tilt scheme and is ignored under touch.
		Run("tap play", "tap " + scheme, "frames 55", "tilt 0.5 0", "frames 2");
		Assert.Equal(steers, Motorcycle_Controller.playerCar.suspensionFL.getSteerAngle() > 0f);
	}

	// Switching tilt from the pause menu in a level hides or shows the steering buttons at once.
	[Fact]
	public void TiltFromThePauseMenuRefreshesTheSteeringButtons()
	{
		PlayLevel();
		// The first tap turns tilt on and hides the left button, and the second turns it off and
		// shows the button again.
		Run("tap global_options", "tap tilt");
		Assert.False(ControlHandler.self.btnLeft.gameObject.activeSelf);
		Run("tap tilt");
		Assert.True(ControlHandler.self.btnLeft.gameObject.activeSelf);
	}

	// In analogue mode the sticks come back with the other controls after a restart hid them.
	[Fact]
	public void AnalogueSticksComeBackAfterARestart()
	{
		// Set before Play so that the level is built with the analogue controls.
		Persistent.analogue = true;
		Play();
		Run("tap global_restart", "frames 55");
		Assert.True(ControlHandler.self.joystick.enabled);
		Assert.True(ControlHandler.self.throttleStick.enabled);
	}

	// A slipping wheel off the ground draws no skid mark.
	[Fact]
	public void WheelInTheAirDrawsNoSkidMark()
	{
		Play();
		car.suspensionRL.slipValue = 10f;
		Run("frames 2");
		Assert.True(car.suspensionRL.isSkidding());
		Assert.False(car.suspensionRL.skidz.enabled);
	}

	[Fact]
	public void OnScreenButtonsDriveSwitchCabinViewSirenAndRecover()
	{
		Play();
		Run("tap btnUp 10");
		Assert.True(car.suspensionFL.getMotorTorque() > 100f);

		Run("tap camButton");
		Assert.True(car.getCabin());
		Assert.True(CameraFollow2D.doFixedCam);
		Run("tap camButton");
		Assert.False(car.getCabin());

		// Tapping siren_on turns the siren off and swaps in the siren_off button, and tapping
		// siren_off turns it back on.
		Run("tap btnSiren_on");
		Assert.False(ControlHandler.siren_enabled);
		Assert.True(ControlHandler.self.btnSiren_off.gameObject.activeSelf);
		Run("tap btnSiren_off");
		Assert.True(ControlHandler.siren_enabled);

		// The car is rolled onto its side, and recover must bring the roll back to 0, checked to 3
		// decimal places.
		car.transform.eulerAngles = new Vector3(0, 0, 90);
		Run("tap global_recover");
		Assert.Equal(0f, car.transform.eulerAngles.z, 3);
	}

	[Fact]
	public void MissilePickupShowsItsIconAndFiringLaunchesItUntilItGoesBackToThePool()
	{
		Play();
		Run("touch pickup_missile");
		Assert.Equal(Motorcycle_Controller.WeaponType.weapon_missile, car.currentWeapon);
		Assert.True(MooHud.self.icon_missile.activeSelf);
		// A car holding a weapon passes through another pickup.
		Run("touch pickup_cannon");
		Assert.Equal(Motorcycle_Controller.WeaponType.weapon_missile, car.currentWeapon);
		Assert.Equal(CObject.PickupState.state_ready, Find<CPowerup>("pickup_cannon").m_state);

		// A shake fires it, as the fire button does.
		GameObject missile = GameObject.Find("weapon_missile");
		// Tilting to 3 and back to 0 within two commands counts as a shake.
		Run("tilt 3 0", "tilt 0 0");
		Assert.Equal(Motorcycle_Controller.WeaponType.weapon_none, car.currentWeapon);
		Assert.False(MooHud.self.icon_missile.activeSelf);
		Assert.Null(missile.transform.parent);
		Assert.False(missile.GetComponent<Rigidbody>().isKinematic);
		// After 230 frames the missile has expired and has gone back to the pool inactive.
		Run("frames 230");
		Assert.False(missile.activeSelf);

		// The pickup is back after 5 s and the next missile is the pooled one.
		Run("frames 30", "touch pickup_missile");
		Assert.Same(missile, GameObject.Find("weapon_missile"));

		// Aimed at the rival ahead, it spins out the rival it strikes on the way.
		Motorcycle_Controller ahead = LevelDetails.self.spawnedCars[1], struck = LevelDetails.self.spawnedCars[2];
		// The rival placed 10 units ahead is the aim, while the touch makes the missile meet the
		// other rival on the way. Only the struck car gets a spin-out time in the future.
		ahead.transform.position = car.transform.position + car.transform.forward * 10;
		Run("key Space", "touch weapon_missile car" + struck.myID);
		Assert.False(missile.activeSelf);
		Assert.True(struck.weaponSpinoutTime > Time.time);
		Assert.True(ahead.weaponSpinoutTime < Time.time);
	}

	// The cannon flies straight at its own speed; boost raises the torque.
	[Theory]
	[InlineData("cannon")]
	[InlineData("boost")]
	public void EachPickupGivesItsWeaponAndIconAndFiringDeploysIt(string weapon)
	{
		Play();
		float torque = car.calculatedMaxTorque;
		// The icon field is read by reflection, as icon_cannon or icon_boost on MooHud.
		GameObject icon = (GameObject)typeof(MooHud).GetField("icon_" + weapon).GetValue(MooHud.self);
		Run("touch pickup_" + weapon);
		Assert.Equal("weapon_" + weapon, car.currentWeapon.ToString());
		Assert.True(icon.activeSelf);
		Run("key Space");
		Assert.Equal(Motorcycle_Controller.WeaponType.weapon_none, car.currentWeapon);
		Assert.False(icon.activeSelf);
		if (weapon == "boost")
			Assert.Equal(torque + 100f, car.calculatedMaxTorque);
		else
			Assert.Equal(74f, GameObject.Find("weapon_cannon").rigidbody.velocity.magnitude, 3);
	}

	// A dropped stop sign stops the car that meets it, an oil slick makes it skid; then each goes
	// back to the pool.
	[Theory]
	[InlineData("stopsign")]
	[InlineData("oilslick")]
	public void DroppedHazardStopsOrSkidsTheCarThatMeetsItThenGoesBackToThePool(string weapon)
	{
		Play();
		// The 15 frames after firing let the hazard leave the car, so it has no parent.
		Run("touch pickup_" + weapon, "key Space", "frames 15");
		GameObject hazard = GameObject.Find("weapon_" + weapon);
		Assert.Null(hazard.transform.parent);
		// The car is given forward speed so that the stop sign's zeroing of velocity shows.
		car.rigidbody.velocity = new Vector3(0, 0, 20);
		Run("touch weapon_" + weapon);
		Assert.False(hazard.activeSelf);
		if (weapon == "stopsign")
			Assert.Equal(Vector3.zero, car.rigidbody.velocity);
		else
		{
			// The oil keeps the rear brake applied at 200 frames and has released it by 230.
			Run("frames 200");
			Assert.True(car.suspensionRL.getBrakeTorque() > 0f);
			Run("frames 30");
			Assert.Equal(0f, car.suspensionRL.getBrakeTorque());
		}
	}

	[Fact]
	public void LevelObjectsReactToTheCarAndComeBackOnRestart()
	{
		Play();
		float torque = car.calculatedMaxTorque;
		Run("touch boost_pad");
		Assert.Equal(torque + 100f, car.calculatedMaxTorque);
		Run("touch cone");
		Assert.Equal(CObject.PickupState.state_regenerating, Find<CGroundBoost>("cone").m_state);
		Assert.NotNull(GameObject.Find("puff_cone"));
		Run("touch billboard");
		Assert.False(Find<Renderer>("billboard").enabled);
		Assert.Equal(new Vector3(0, 1000, 0), Find<Rigidbody>("doom_machine").angularVelocity);
		// The side portal follows the car along z.
		Assert.Equal(car.transform.position.z, GameObject.Find("side_portal").transform.position.z);
		Assert.NotEqual(0f, GameObject.Find("sin_bounce").transform.position.y);

		Run("tap global_restart", "frames 55");
		Assert.True(LevelManager.playing);
		Assert.Equal(CObject.PickupState.state_ready, Find<CGroundBoost>("cone").m_state);
		Assert.True(Find<Renderer>("billboard").enabled);
	}

	[Fact]
	public void BoostLastsTwoSecondsConeAndBillboardComeBackAfterEight()
	{
		Play();
		float torque = car.calculatedMaxTorque;
		// The checks bound the timings: the boost ends between 95 and 105 frames after the pad,
		// and the cone and billboard come back between 390 and 400.
		Run("touch boost_pad", "touch cone", "touch billboard", "frames 95");
		Assert.Equal(torque + 100f, car.calculatedMaxTorque);
		Run("frames 10");
		Assert.Equal(torque, car.calculatedMaxTorque);
		Run("frames 285");
		Assert.Equal(CObject.PickupState.state_regenerating, Find<CGroundBoost>("cone").m_state);
		Assert.False(Find<Renderer>("billboard").enabled);
		Run("frames 10");
		Assert.Equal(CObject.PickupState.state_ready, Find<CGroundBoost>("cone").m_state);
		Assert.True(Find<Renderer>("billboard").enabled);
	}

	// A boost fired after a boost pad shakes the camera only while it lasts.
	[Fact]
	public void FiredBoostShakesTheCameraOnlyWhileItLasts()
	{
		Play();
		// The boost is fired right after the pad's boost, and 100 frames later the shake has
		// ended, so one more frame moves the camera by less than 0.01.
		Run("touch boost_pad", "touch pickup_boost", "key Space", "frames 100");
		Vector3 cam = CameraFollow2D.self.transform.position;
		Run("frames 1");
		Assert.True((CameraFollow2D.self.transform.position - cam).magnitude < 0.01f);
	}

	[Fact]
	public void RegisteredObjectsHideTheirMeshBeyondTheDrawDistance()
	{
		Play();
		Renderer cone = Find<Renderer>("cone");
		// The cone's draw distance lies between the car standing at z 100 and at z 60.
		car.transform.position = new Vector3(0, 1, 100);
		Run("frames 1");
		Assert.False(cone.enabled);
		car.transform.position = new Vector3(0, 1, 60);
		Run("frames 1");
		Assert.True(cone.enabled);
	}
}
