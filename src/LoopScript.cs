/// <summary>
/// Loop-the-loop bookkeeping for a level: whether every loop was driven.
/// </summary>
public class LoopScript
{
	public static bool did_get_all_loops;
	
	public static void reset()
	{
		did_get_all_loops = false;
	}
}
