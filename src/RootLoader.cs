using UnityEngine;

/// <summary>
/// In the editor a level can be opened on its own; the root scene holds everything the game
/// needs. Here it is the only scene, so it is always loaded.
/// </summary>
public class RootLoader
{
	public static void checkLoaded()
	{
		Debug.Log("RootLoader: root scene loaded");
	}
}
