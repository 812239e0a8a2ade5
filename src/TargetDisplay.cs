using UnityEngine;

/// <summary>
/// The on-screen target indicator; nothing is marked once the level is cleared.
/// </summary>
public class TargetDisplay
{
	public static Motorcycle_Controller shownTarget;
	
	public static void cleanup()
	{
		shownTarget = null;
	}
}
