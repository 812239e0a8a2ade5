using UnityEngine;

/// <summary>
/// A track waypoint: the trigger marker with its route index, plus the claim that a restoring car
/// puts on it. Side copies (Left/Right) are made by WaypointManager beside the centre one.
/// </summary>
public class Waypoint : WaypointTrigger
{
	public enum WaypointLocation
	{
		None,
		Left,
		Right
	}
	
	[HideInInspector]
	public bool m_isClaimed;
	[HideInInspector]
	public WaypointLocation m_location = WaypointLocation.None;
	internal Waypoint m_left;
	internal Waypoint m_right;
}
