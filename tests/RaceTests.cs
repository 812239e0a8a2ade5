using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Laps to the finish, the win and fail screens, levelMax, retries.
public class RaceTests : GameTest
{
	// Levels above 0 have no way in from the player; the game's own load is used.
	static void Load(int level)
	{
		LevelManager.LoadLevel(level);
		Run("frames 55");
		Assert.True(LevelManager.playing);
	}

	// One lap is waypoints 0..3 in order, driven by the player or by a rival (car1..car5).
	static void Laps(int laps, string car = "")
	{
		for (int i = 0; i < laps * 4; i++)
			Run("touch waypointholder_" + i % 4 + " " + car);
	}

	[Fact]
	public void FiveLapsFinishTheLevelRaiseLevelMaxAndTheWinScreenSparklesItsStar()
	{
		Load(1);
		Laps(5);
		Assert.True(LevelManager.playing);
		Run("frames 125");
		Assert.Equal("moo_levelpassed", Menu);
		Assert.Equal(2, PlayerPrefs.GetInt("levelMax", 0));
		Run("frames 30");
		Assert.NotNull(GameObject.Find("sparkle_star"));
		Run("tap global_exit");
		Assert.Equal("moo_intro", Menu);
	}

	[Fact]
	public void OnlyWaypointsInOrderCountAndTheFifthLapFinishes()
	{
		PlayLevel();
		Motorcycle_Controller car = Motorcycle_Controller.playerCar;
		// 1 before 0, then 0, then 2 and 3 before 1: only 0 counts.
		Run("touch waypointholder_1", "touch waypointholder_0", "touch waypointholder_2", "touch waypointholder_3");
		Run("touch waypointholder_1", "touch waypointholder_2");
		Assert.Equal(0, car.currentLap);
		Run("touch waypointholder_3");
		Assert.Equal(1, car.currentLap);
		Laps(3);
		Run("touch waypointholder_0", "touch waypointholder_1", "touch waypointholder_2");
		Assert.Equal(4, car.currentLap);
		Assert.True(car.goodToGo);
		Run("touch waypointholder_3");
		Assert.False(car.goodToGo);
	}

	// Three rivals finish first, so the player comes 4th: a crash, counted; the fifth in a row
	// offers the control screen, and "no" restarts the level with the rivals back at the start.
	[Fact]
	public void ThreeRivalsFinishingFirstCrashTheRaceAndRetryPutsThemBackAtTheStart()
	{
		Load(1);
		Assert.Equal(6, LevelDetails.self.spawnedCars.Count);
		Persistent.self.totalCrashesWithoutVictory = 4;
		foreach (string rival in new[] { "car1", "car2", "car3" })
			Laps(5, rival);
		Laps(5);
		Run("frames 125");
		Assert.Equal("moo_levelfailed", Menu);
		Assert.Equal(3, RaceManager.getPositionForCompetitor(0));
		Assert.Equal(Moo_LevelFailed.reasonStringDefault, ((Moo_LevelFailed)MooManager.self.currentMenu).reasonText.text);
		Assert.Equal(0, PlayerPrefs.GetInt("levelMax", 0));
		Assert.Equal(5, Persistent.self.totalCrashesWithoutVictory);
		Run("key R");
		Assert.Equal("moo_messagebox", Menu);
		Run("tap no");
		Assert.Equal("moo_loading", Menu);
		Run("frames 55");
		Assert.True(LevelManager.playing);
		Assert.Equal(1, LevelManager.currentLevelID);
		Assert.Equal(0, Persistent.self.totalCrashesWithoutVictory);
		foreach (Motorcycle_Controller car in LevelDetails.self.spawnedCars)
		{
			Assert.Equal(0, car.currentLap);
			Assert.Equal(car.start_position, car.transform.position);
		}
	}

	// A rival hanging for its restore waits while the player is near, and drops once it has gone.
	[Fact]
	public void HangingRivalWaitsWhileThePlayerIsNear()
	{
		PlayLevel();
		Motorcycle_Controller rival = LevelDetails.self.spawnedCars.Find(c => c.myID == 1);
		foreach (Motorcycle_Controller c in LevelDetails.self.spawnedCars)
			if (c != rival && c != Motorcycle_Controller.playerCar)
			{
				c.enabled = false;
				c.transform.position = new Vector3(0, 0, 1000);
			}
		// The scene's Persistent turns restores off; this race has them on.
		Persistent.self.mDisableUnstick = false;
		rival.doUnstick(true);
		Motorcycle_Controller.playerCar.transform.position = rival.transform.position;
		Run("frames 60");
		Assert.True(rival.isWaitingForRestore);
		Motorcycle_Controller.playerCar.transform.position = new Vector3(0, 0, -1000);
		Run("frames 2");
		Assert.False(rival.isWaitingForRestore);
	}

	[Fact]
	public void HiddenRivalsAreNotSpawned()
	{
		RaceManager.hideAI(true);
		PlayLevel();
		Assert.Single(LevelDetails.self.spawnedCars);
	}

	[Theory]
	[InlineData(3, 1, 3)]
	[InlineData(0, 0, 0)]
	[InlineData(44, 44, 44)]
	public void LevelCompleteRaisesLevelMaxPastTheLevelOnlyOutsideFreePlayAndBelow44(int levelMax, int level, int after)
	{
		PlayerPrefs.SetInt("levelMax", levelMax);
		Load(Math.Min(level, 1));
		// No level above 40 exists, so the cap is met only through the level's ID.
		LevelManager.currentLevelID = level;
		Laps(5);
		Run("frames 125");
		Assert.Equal("moo_levelpassed", Menu);
		Assert.Equal(after, PlayerPrefs.GetInt("levelMax", 0));
	}

	[Fact]
	public void EveryThirdRestartOffersAnInterstitial()
	{
		PlayLevel();
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		int[] offers = new int[3];
		try
		{
			for (int i = 0; i < 3; i++)
			{
				Run("tap global_restart", "frames 55");
				offers[i] = Regex.Matches(log.ToString(), "Ads: no interstitial ready").Count;
			}
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.Equal(new[] { 0, 0, 1 }, offers);
		Assert.True(LevelManager.playing);
	}
}
