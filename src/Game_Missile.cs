/// <summary>
/// The missile/radar game mode. No level in the game turns it on, so there is nothing to tick or clean up.
/// </summary>
public class Game_Missile
{
	public static void fixedTick()
	{
	}
	
	public static void cleanup()
	{
	}
}
