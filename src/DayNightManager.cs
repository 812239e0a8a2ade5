/// <summary>
/// Pseudo singleton for a level's day/night setting; cleared with the level.
/// </summary>
public class DayNightManager
{
	public static DayNightManager self;
	
	public static void cleanup()
	{
		self = null;
	}
}
