using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The radar's dynamic target markers, removed when a level is cleared.
/// </summary>
public class MeshRadar
{
	public static List<GameObject> targets = new List<GameObject>();
	
	public static void clearTargets()
	{
		foreach (GameObject marker in targets)
		{
			if (marker != null)
				Object.Destroy(marker);
		}
		targets.Clear();
	}
}
