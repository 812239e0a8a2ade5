/// <summary>
/// The radar's dynamic target markers. No level in the game places one, so there are none to remove.
/// </summary>
public class MeshRadar
{
	public static void clearTargets()
	{
	}
}
