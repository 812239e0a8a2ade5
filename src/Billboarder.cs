using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns its object to face the main camera; StaticUpdate turns every billboard once per frame.
/// </summary>
public class Billboarder : MonoBehaviour
{
	private static List<Billboarder> _all = new List<Billboarder>();
	
	void Awake()
	{
		_all.Add(this);
	}
	
	public static void StaticUpdate()
	{
		_all.RemoveAll(b => b == null);
		if (CameraFollow2D.self == null)
			return;
		Quaternion rotation = CameraFollow2D.self.transform.rotation;
		foreach (Billboarder b in _all)
		{
			if (b.isActiveAndEnabled)
				b.transform.rotation = rotation;
		}
	}
}
