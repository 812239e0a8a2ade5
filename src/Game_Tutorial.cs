/// <summary>
/// The tutorial mode. force_brake lets the brake button work even while the Instructor is busy.
/// </summary>
public class Game_Tutorial
{
	public static bool force_brake;
	
	public static void fixedTick()
	{
	}
	
	public static void cleanup()
	{
		force_brake = false;
	}
}
