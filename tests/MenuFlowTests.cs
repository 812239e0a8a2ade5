/*
 * Drives the game's menus with the player's commands from GameTest's fresh start, and checks which
 * menu is shown, what PlayerPrefs and the level state hold, and how Time.timeScale eases. Tests
 * that need something unlocked set levelMax in PlayerPrefs before tapping, and ShowLevelSelect
 * opens the level select directly. Frame counts are exact thresholds: the checks just before and
 * just after a count pin down the frame on which the game changes state. One test restarts from a
 * temporary prefs file to check what carries over to a new start.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Title, first play, level select, brief, pause, toast and the back screen.
public class MenuFlowTests : GameTest
{
	// Level select with levelMax low is met only after a crash, which the player can't cause; the
	// game's own entry shows it.
	static void ShowLevelSelect()
	{
		Moo_LevelSelectSimple.show();
		Run("frames 1");
	}

	[Fact]
	public void BootShowsTheTitleAfterFirstRunSettingsAndVehicles()
	{
		// A start with no prefs file has already written settings_exist and filled the airplane
		// list by the time the title is up.
		Assert.Equal("moo_intro", Menu);
		Assert.Equal(1, PlayerPrefs.GetInt("settings_exist", 0));
		Assert.Equal(7, AirportManager.airplanes.Count);
	}

	[Fact]
	public void FirstPlayAsksForControlsThenLoadsLevelZeroAndLaterPlaySkipsTheQuestion()
	{
		Run("tap play");
		Assert.Equal("moo_tiltselect", Menu);
		Run("tap tilt");
		Assert.True(ControlHandler.tilt_enabled);
		Assert.Equal("moo_loading", Menu);
		Run("frames 55");
		Assert.True(LevelManager.playing);
		Assert.Equal(0, LevelManager.currentLevelID);
		// With no vehicle chosen, the first spawned car is the clone of okMainBOOTY_snubby_p.
		Assert.Equal("okMainBOOTY_snubby_p(Clone)", LevelDetails.self.spawnedCars[0].name);
		Assert.True(MooHud.self.radar_quad.activeSelf);

		// A control scheme was picked above, so going back to the title and tapping playdown goes
		// straight to loading with no second question.
		Run("tap global_exit", "tap playdown");
		Assert.Equal("moo_loading", Menu);
		Assert.False(Persistent.upstairs);
	}

	[Fact]
	public void LoadingScreenMakesTheLevelExactly51FixedStepsAfterItIsUp()
	{
		// After 50 frames the loading screen is still up and no level is made (currentLevelID
		// stays -1). One more frame makes level 0.
		Run("tap play", "tap touch", "frames 50");
		Assert.Equal("moo_loading", Menu);
		Assert.Equal(-1, LevelManager.currentLevelID);
		Run("frames 1");
		Assert.Equal(0, LevelManager.currentLevelID);
		Assert.True(LevelManager.playing);
	}

	[Fact]
	public void ChosenVehicleSpawnsAndIsStillChosenOnTheNextStart()
	{
		// Both Start(prefs) calls use the same temporary file, so the car found after the second
		// start must have been saved there by the first run.
		string prefs = Path.GetTempFileName();
		try
		{
			Start(prefs);
			Run("tap vs", "tap global_car3", "frames 55");
			Assert.Equal("okMainBOOTY_single_p(Clone)", LevelDetails.self.spawnedCars[0].name);
			Start(prefs);
			PlayLevel();
			Assert.Equal("okMainBOOTY_single_p(Clone)", LevelDetails.self.spawnedCars[0].name);
		}
		finally
		{
			File.Delete(prefs);
		}
	}

	[Fact]
	public void LevelSelectSlidesToTheOtherWorldAndBackReturnsToTheTitle()
	{
		// With levelMax 11 the jeep opens its brief (see the theory below), and back from the
		// brief lands on level select.
		PlayerPrefs.SetInt("levelMax", 11);
		Run("tap jeep", "tap back");
		Assert.Equal("moo_levelselectsimple", Menu);
		Transform panel = ((Moo_LevelSelectSimple)MooManager.self.currentMenu).midThing.transform;

		Run("tap goright 5");
		// The panel first slides out to the left past -100. After the second tap and 12 frames it
		// comes in from the right past 100, and 30 frames later it rests at 0 with world 1 chosen.
		Assert.True(panel.localPosition.x < -100f);
		Run("tap goright", "frames 12");
		Assert.True(panel.localPosition.x > 100f);
		Run("frames 30");
		Assert.Equal(1, LevelManager.currentWorld);
		Assert.Equal(0f, panel.localPosition.x);

		Run("tap goleft 45");
		Assert.Equal(0, LevelManager.currentWorld);
		Run("tap back");
		Assert.Equal("moo_intro", Menu);
	}

	[Theory]
	[InlineData("moo_intro", "jeep", 10, "moo_messagebox", "Beat level 10 to unlock the jeep!")]
	[InlineData("moo_levelselectsimple", "jeep", 10, "moo_messagebox", "Beat level 10 to unlock the jeep!")]
	[InlineData("moo_intro", "jeep", 11, "moo_brief", null)]
	[InlineData("moo_intro", "sandbox", 5, "moo_messagebox", "Beat level 5 to unlock free play!")]
	[InlineData("moo_levelselectsimple", "freeplay", 5, "moo_messagebox", "Beat level 5 to unlock free play!")]
	[InlineData("moo_levelselectsimple", "freeplay", 6, "moo_vselect", null)]
	public void JeepAndFreePlayUnlockAboveTheirLevelMaxElseOkReturnsToTheAsker(string from, string button, int levelMax, string shown, string message)
	{
		// Unlocking is strictly above the threshold: levelMax 10 keeps the jeep locked and 11
		// opens its brief, and free play needs 6 because 5 still gives the message. ok then
		// returns to whichever menu asked.
		PlayerPrefs.SetInt("levelMax", levelMax);
		if (from == "moo_levelselectsimple")
			ShowLevelSelect();
		Run("tap " + button);
		Assert.Equal(shown, Menu);
		if (message == null)
			return;
		Assert.Equal(message, ((Moo_MessageBox)MooManager.self.currentMenu).bodyMesh.text);
		Run("tap ok");
		Assert.Equal(from, Menu);
	}

	// Debug buttons are off, so the debug button is gone and its string is refused like any unknown one.
	[Fact]
	public void DebugIsRefusedWithoutDebugButtonsAndResetWipesThePrefsAndQuits()
	{
		ShowLevelSelect();
		// Commands.Run is called directly here because Run would fail the test on a "command
		// failed" reply.
		Assert.StartsWith("command failed: no shown button carries debug", Commands.Run("tap debug"));
		Run("tap jeep");
		Assert.Equal("moo_messagebox", Menu);
		// ok returns to the level select, where reset is then tapped.
		Run("tap ok", "tap reset");
		Assert.True(EngineHost.quitRequested);
		// After reset, settings_exist reads back as its default 0, which shows the prefs were
		// wiped.
		Assert.Equal(0, PlayerPrefs.GetInt("settings_exist", 0));
	}

	[Fact]
	public void JeepBriefLoadsItsLevelOnReturn()
	{
		PlayerPrefs.SetInt("levelMax", 11);
		Run("tap jeep");
		Assert.Equal("moo_brief", Menu);
		Run("key Return");
		Assert.Equal("moo_loading", Menu);
		Run("frames 55");
		Assert.True(LevelManager.playing);
		Assert.Equal(0, LevelManager.currentLevelID);
	}

	[Fact]
	public void PauseMenuEasesTimeToZeroAndBackAndHalfPauseEasesToPointFour()
	{
		PlayLevel();
		Run("tap global_options");
		Assert.Equal("moo_pause", Menu);
		// Easing starts at once: timeScale is already 0.95 right after pause and 0.05 right after
		// resume, and 60 frames take it all the way to 0 or 1.
		Assert.Equal(0.95f, Time.timeScale, 3);
		Run("frames 60");
		Assert.Equal(0f, Time.timeScale);
		Assert.False(Motorcycle_Controller.playerCar.goodToGo);

		Run("tap resume");
		Assert.Equal(0.05f, Time.timeScale, 3);
		Run("frames 60");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Motorcycle_Controller.playerCar.goodToGo);

		// Nothing in the game calls halfPause; its target is checked through the same easing.
		Persistent.halfPause();
		Run("frames 80");
		Assert.Equal(0.4f, Time.timeScale);
	}

	[Fact]
	public void ToastShowsFor80FixedSteps()
	{
		PlayLevel();
		// The toast is still up after 79 frames and gone after the 80th.
		Run("tap camButton", "frames 79");
		Assert.True(Persistent.self.toastie.gameObject.activeSelf);
		Assert.Equal("Driver view activated!", Persistent.lastToastText);
		Run("frames 1");
		Assert.False(Persistent.self.toastie.gameObject.activeSelf);
	}

	[Fact]
	public void EscapeReleaseOpensTheBackScreenThenIsIgnoredTenCallsAndYesQuits()
	{
		Run("key Escape");
		Assert.Equal("moo_backscreen", Menu);
		// "no" runs the title's check once; the 10th and 11th calls after opening see the press and release.
		Run("tap no", "frames 8", "key Escape");
		Assert.Equal("moo_intro", Menu);
		Run("key Escape");
		Assert.Equal("moo_backscreen", Menu);
		Run("tap no", "frames 9", "key Escape");
		Assert.Equal("moo_backscreen", Menu);
		Run("tap yes");
		Assert.True(EngineHost.quitRequested);
	}

	[Theory]
	[InlineData(false, 1f)]
	[InlineData(true, 0f)]
	public void BackScreenPausesTheCarStopsTimeOnlineAndNoResumes(bool online, float timeScale)
	{
		if (online)
			Run("tap playOnline", "frames 30", "tap btn_newroomscavenge", "frames 100");
		else
			PlayLevel();
		// Online, the back screen stops time (timeScale 0), while offline timeScale stays 1. In
		// both cases the player's car is held until no and 5 frames close every menu.
		Assert.Equal(online, NetplayManager.inMultiplayerGame);
		Run("key Escape");
		Assert.Equal("moo_backscreen", Menu);
		Assert.Equal(timeScale, Time.timeScale);
		Assert.False(Motorcycle_Controller.playerCar.goodToGo);
		Run("tap no", "frames 5");
		Assert.Null(Menu);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Motorcycle_Controller.playerCar.goodToGo);
	}
}
