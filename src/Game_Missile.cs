/// <summary>
/// The missile/radar game mode. No level in the game turns it on, so there is nothing to tick.
/// </summary>
public class Game_Missile
{
	public static bool active;
	
	public static void fixedTick()
	{
	}
	
	public static void cleanup()
	{
		active = false;
	}
}
