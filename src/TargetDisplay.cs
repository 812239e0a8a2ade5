/// <summary>
/// The on-screen target indicator. No scene in the game shows one, so there is nothing to clear.
/// </summary>
public class TargetDisplay
{
	public static void cleanup()
	{
	}
}
