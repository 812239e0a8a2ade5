/// <summary>
/// The hoops game mode. No level in the game turns it on, so there is nothing to tick.
/// </summary>
public class Game_Hoopy
{
	public static void fixedTick()
	{
	}
}
