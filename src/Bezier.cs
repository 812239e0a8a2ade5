using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The Bezier quads made for a level, destroyed when it is cleared.
/// </summary>
public class Bezier
{
	public static List<GameObject> quads = new List<GameObject>();
	
	public static void clearBeziers()
	{
		foreach (GameObject quad in quads)
		{
			if (quad != null)
				Object.Destroy(quad);
		}
		quads.Clear();
	}
}
