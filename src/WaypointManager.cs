using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The current level's waypoint loop. Indices run 0..highestWaypointIndex inclusive.
/// </summary>
public class WaypointManager
{
	public static int highestWaypointIndex = 0;
	
	/// <summary>
	/// How far the Left and Right copies sit from the centre waypoint.
	/// </summary>
	public static float sideOffset = 3f;
	
	private static List<Waypoint> _waypoints = new List<Waypoint>();
	
	public static void setWaypoints(List<Waypoint> inWaypoints)
	{
		clearWaypoints();
		_waypoints.AddRange(inWaypoints);
		foreach (Waypoint w in _waypoints)
		{
			if (w.m_Index > highestWaypointIndex)
				highestWaypointIndex = w.m_Index;
		}
	}
	
	public static void clearWaypoints()
	{
		_waypoints.Clear();
		highestWaypointIndex = 0;
	}
	
	public static void unClaimWaypoints()
	{
		foreach (Waypoint w in _waypoints)
		{
			if (w != null)
				w.m_isClaimed = false;
		}
	}
	
	/// <summary>
	/// The waypoint with that index (wrapped) nearest to inPosition; index -1 takes the nearest of
	/// any index. inError is the chance that a centre request is sent to a random side instead.
	/// </summary>
	public static Waypoint getClosestWaypoint(Vector3 inPosition, int inIndex, float inError, Waypoint.WaypointLocation inSide)
	{
		int index = inIndex;
		if (inIndex != -1)
			index = wrap(inIndex);
		
		Waypoint closest = null;
		float best = float.MaxValue;
		foreach (Waypoint w in _waypoints)
		{
			if (w == null || (inIndex != -1 && w.m_Index != index))
				continue;
			float d = (w.transform.position - inPosition).sqrMagnitude;
			if (d < best)
			{
				best = d;
				closest = w;
			}
		}
		if (closest == null)
			return null;
		
		if (inSide == Waypoint.WaypointLocation.None && inError > 0 && Random.value < inError)
			inSide = Random.value < 0.5f ? Waypoint.WaypointLocation.Left : Waypoint.WaypointLocation.Right;
		
		if (inSide == Waypoint.WaypointLocation.Left)
		{
			if (closest.m_left == null)
				closest.m_left = makeSide(closest, inSide, -sideOffset);
			return closest.m_left;
		}
		if (inSide == Waypoint.WaypointLocation.Right)
		{
			if (closest.m_right == null)
				closest.m_right = makeSide(closest, inSide, sideOffset);
			return closest.m_right;
		}
		return closest;
	}
	
	private static int wrap(int inIndex)
	{
		int count = highestWaypointIndex + 1;
		int r = inIndex % count;
		if (r < 0)
			r += count;
		return r;
	}
	
	/// <summary>
	/// A copy of the centre waypoint moved sideways, across the direction to the next index.
	/// </summary>
	private static Waypoint makeSide(Waypoint inCentre, Waypoint.WaypointLocation inSide, float inOffset)
	{
		Vector3 dir = Vector3.forward;
		Waypoint next = getClosestWaypoint(inCentre.transform.position, wrap(inCentre.m_Index + 1), 0f, Waypoint.WaypointLocation.None);
		if (next != null && next != inCentre)
			dir = next.transform.position - inCentre.transform.position;
		Vector3 right = new Vector3(dir.z, 0, -dir.x).normalized;
		
		GameObject go = new GameObject(inSide + "_of_" + inCentre.name);
		go.transform.parent = inCentre.transform;
		go.transform.position = inCentre.transform.position + right * inOffset;
		Waypoint side = go.AddComponent<Waypoint>();
		side.m_Index = inCentre.m_Index;
		side.m_location = inSide;
		return side;
	}
	
	public static void debug()
	{
		Debug.Log("WaypointManager: " + _waypoints.Count + " waypoints, highest index " + highestWaypointIndex);
		foreach (Waypoint w in _waypoints)
		{
			if (w != null)
				Debug.Log("  " + w.name + " index " + w.m_Index + " claimed " + w.m_isClaimed);
		}
	}
}
