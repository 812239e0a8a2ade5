using UnityEngine;
using Xunit;

public class BootTest : GameTest
{
	[Fact]
	public void BootShowsTheTitleAfterFirstRunSettingsAndVehicles()
	{
		Assert.Equal("moo_intro", Menu);
		Assert.Equal(1, PlayerPrefs.GetInt("settings_exist", 0));
		Assert.Equal(7, AirportManager.airplanes.Count);
	}
}
