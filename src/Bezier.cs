/// <summary>
/// The Bezier quads of a level. No level in the game makes one, so there are none to destroy.
/// </summary>
public class Bezier
{
	public static void clearBeziers()
	{
	}
}
