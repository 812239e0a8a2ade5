/// <summary>
/// Boats of the scenery. No level in the game has one, so the per-frame update has nothing to do.
/// </summary>
public class BoatScript
{
	public static void staticUpdate()
	{
	}
	
	public static void cleanup()
	{
	}
}
