using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Jobs 8-9: laps to the finish, the win and fail screens, levelMax, retries.
public class RaceTests : GameTest
{
	// Levels above 0 have no way in from the player; the game's own load is used.
	static void Load(int level)
	{
		LevelManager.LoadLevel(level);
		Run("frames 55");
		Assert.True(LevelManager.playing);
	}

	// One lap is waypoints 0..3 in order.
	static void Laps(int laps)
	{
		for (int i = 0; i < laps * 4; i++)
			Run("touch waypointholder_" + i % 4);
	}

	// Rivals that reported being far ahead of the player.
	static void RivalsAhead(int count)
	{
		for (int i = 1; i <= count; i++)
			RaceManager.registerDistanceForCompetitor(i, 100000f);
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

	[Theory]
	[InlineData(2, "moo_levelpassed")]
	[InlineData(3, "moo_levelfailed")]
	public void FinishingThirdOrWorseCrashes(int rivalsAhead, string shown)
	{
		Load(1);
		RivalsAhead(rivalsAhead);
		Laps(5);
		Run("frames 125");
		Assert.Equal(shown, Menu);
	}

	[Fact]
	public void CrashShowsItsReasonAndRetryRestartsTheLevel()
	{
		Load(1);
		RivalsAhead(3);
		Laps(5);
		Run("frames 125");
		Assert.Equal("moo_levelfailed", Menu);
		Assert.Equal(Moo_LevelFailed.reasonStringDefault, ((Moo_LevelFailed)MooManager.self.currentMenu).reasonText.text);
		Assert.Equal(0, PlayerPrefs.GetInt("levelMax", 0));
		Run("key R");
		Assert.Equal("moo_loading", Menu);
		Run("frames 55");
		Assert.True(LevelManager.playing);
		Assert.Equal(1, LevelManager.currentLevelID);
		Assert.Equal(0, Motorcycle_Controller.playerCar.currentLap);
	}

	[Theory]
	[InlineData(1, 1, 2)]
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
