using System.Collections.Generic;

/// <summary>
/// Catalog of the vehicles (airplanes), airports and upgrades; their constructors register them.
/// </summary>
public class AirportManager
{
	public static List<Airplane> airplanes = new List<Airplane>();
	public static List<Airport> airports = new List<Airport>();
	public static List<Upgrade> upgrades = new List<Upgrade>();
	
	public static void registerAirplane(Airplane inAirplane)
	{
		airplanes.Add(inAirplane);
	}
	
	public static void registerAirport(Airport inAirport)
	{
		airports.Add(inAirport);
	}
	
	public static void registerUpgrade(Upgrade inUpgrade)
	{
		upgrades.Add(inUpgrade);
	}
	
	/// <summary>
	/// Null when no vehicle has that ID.
	/// </summary>
	public static Airplane airplaneFromId(int inID)
	{
		foreach (Airplane plane in airplanes)
		{
			if (plane.ID == inID)
				return plane;
		}
		return null;
	}
	
	public static void reset()
	{
		airplanes.Clear();
		airports.Clear();
		upgrades.Clear();
	}
}
