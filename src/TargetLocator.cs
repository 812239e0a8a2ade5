using UnityEngine;

/// <summary>
/// Finds the weapon target: the spawned car nearest the centre of a cone from the launcher.
/// </summary>
public class TargetLocator
{
	public static Motorcycle_Controller most_central_target;
	
	/// <summary>
	/// Looks for cars within inUseRange whose direction from inSource is at most inAngle degrees
	/// from inDirection, and keeps the one with the smallest angle (null if none).
	/// </summary>
	public static void checkConeOfInfluence(GameObject inSource, Vector3 inDirection, float inAngle, float inLockRange, float inUseRange)
	{
		most_central_target = null;
		if (LevelDetails.self == null)
			return;
		
		float bestAngle = inAngle;
		Vector3 dir = inDirection.normalized;
		foreach (Motorcycle_Controller car in LevelDetails.self.spawnedCars)
		{
			if (car == null || car.gameObject == inSource)
				continue;
			Vector3 delta = car.transform.position - inSource.transform.position;
			float distance = delta.magnitude;
			if (distance > inUseRange || distance == 0)
				continue;
			float angle = Mathf.Acos(Mathf.Clamp(Vector3.Dot(dir, delta / distance), -1f, 1f)) * Mathf.Rad2Deg;
			if (angle <= bestAngle)
			{
				bestAngle = angle;
				most_central_target = car;
			}
		}
	}
	
	public static void cleanup()
	{
		most_central_target = null;
	}
}
