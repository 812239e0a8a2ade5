/// <summary>
/// Pseudo singleton for a level's day/night setting. No level in the game has one, so there is nothing to clear.
/// </summary>
public class DayNightManager
{
	public static void cleanup()
	{
	}
}
