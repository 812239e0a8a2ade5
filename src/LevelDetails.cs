using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level prefab's own component. It spawns the player's vehicle at startPoint (offline, the
/// computer rivals beside it), hands the level's waypoints to WaypointManager, and keeps, ticks
/// and resets the registered CObjects.
/// </summary>
public class LevelDetails : MonoBehaviour
{
	public static LevelDetails self;
	
	/// <summary>
	/// Objects beyond this distance from the player car have their mesh hidden.
	/// </summary>
	public static float CObjectDistance = 120;
	
	private static List<CObject> _objects = new List<CObject>();
	private static List<CObject> _persistentObjects = new List<CObject>();
	
	public Transform startPoint;
	
	[HideInInspector]
	public List<Motorcycle_Controller> spawnedCars = new List<Motorcycle_Controller>();
	
	void Awake()
	{
		self = this;
	}
	
	/// <summary>
	/// The level exists once it starts, so loading is complete.
	/// </summary>
	void Start()
	{
		LevelManager.LoadingComplete();
	}
	
	public static void init()
	{
		if (self == null)
		{
			Debug.LogError("LevelDetails.init: no level loaded");
			return;
		}
		
		List<Waypoint> waypoints = new List<Waypoint>();
		foreach (Waypoint w in self.GetComponentsInChildren<Waypoint>())
		{
			if (w.m_location == Waypoint.WaypointLocation.None)
				waypoints.Add(w);
		}
		WaypointManager.setWaypoints(waypoints);
		
		self.spawnCar(0);
		if (!NetplayManager.onlineMode && !RaceManager.aiHidden)
		{
			for (int i = 1; i < RaceManager.maxCompetitors; i++)
				self.spawnCar(i);
		}
	}
	
	/// <summary>
	/// Online, the car is made through Photon so this client owns its view. Each rival starts
	/// its own car's width further right of the start and drives itself.
	/// </summary>
	private void spawnCar(int inCompetitor)
	{
		Airplane plane = AirportManager.airplaneFromId(RaceManager.getCharacterForCompetitor(inCompetitor));
		if (plane == null)
		{
			Debug.LogError("LevelDetails: no vehicle for competitor " + inCompetitor);
			return;
		}
		
		Transform start = startPoint != null ? startPoint : transform;
		Vector3 position = start.position + start.right * 3f * inCompetitor;
		GameObject car;
		if (NetplayManager.onlineMode && PhotonNetwork.inRoom)
			car = PhotonNetwork.Instantiate(plane.resString, position, start.rotation, 0);
		else
			car = (GameObject)Object.Instantiate(Resources.Load(plane.resString, typeof(GameObject)), position, start.rotation);
		
		Motorcycle_Controller controller = car.GetComponent<Motorcycle_Controller>();
		controller.myID = inCompetitor;
		controller.m_AIEnabled = inCompetitor != 0;
		controller.start_position = position;
		spawnedCars.Add(controller);
	}
	
	public static void RegisterObject(CObject inObject)
	{
		if (!_objects.Contains(inObject))
			_objects.Add(inObject);
	}
	
	public static void RegisterPersistentObject(CObject inObject)
	{
		if (!_persistentObjects.Contains(inObject))
			_persistentObjects.Add(inObject);
	}
	
	/// <summary>
	/// Only ready objects are shown or hidden by distance, so a pickup waiting to regenerate stays
	/// hidden.
	/// </summary>
	void FixedUpdate()
	{
		tickObjects(_objects);
		tickObjects(_persistentObjects);
	}
	
	private static void tickObjects(List<CObject> inList)
	{
		inList.RemoveAll(o => o == null);
		Motorcycle_Controller player = Motorcycle_Controller.playerCar;
		float cutoff = CObjectDistance * CObjectDistance;
		foreach (CObject o in inList.ToArray())
		{
			if (o == null)
				continue;
			if (player != null && o.m_state == CObject.PickupState.state_ready)
			{
				bool near = (o.transform.position - player.transform.position).sqrMagnitude < cutoff;
				if (near != o.m_meshVisible)
					o.showMesh(near);
			}
			o.Tick();
		}
	}
	
	/// <summary>
	/// Puts every registered object back: active again and reset. CDestroy objects remove
	/// themselves here.
	/// </summary>
	public static void ResetObjects()
	{
		resetList(_objects);
		resetList(_persistentObjects);
	}
	
	private static void resetList(List<CObject> inList)
	{
		foreach (CObject o in inList.ToArray())
		{
			if (o == null)
				continue;
			o.Activate();
			o.ResetObject();
		}
		inList.RemoveAll(o => o == null);
	}
	
	/// <summary>
	/// Removes the spawned cars and the level's objects; world persistent objects stay registered.
	/// </summary>
	public static void DeleteLevelAndObjects()
	{
		if (self != null)
		{
			foreach (Motorcycle_Controller car in self.spawnedCars)
			{
				if (car != null)
					Object.DestroyImmediate(car.gameObject);
			}
			self.spawnedCars.Clear();
		}
		
		foreach (CObject o in _objects)
		{
			if (o != null && o.m_mustDestroyOnClear)
				Object.Destroy(o.gameObject);
		}
		_objects.Clear();
	}
	
	/// <summary>
	/// The nearest ready weapon pickup within inRadius of inObject, or null.
	/// </summary>
	public static CObject findNearestPickup(GameObject inObject, float inRadius)
	{
		CObject nearest = null;
		float best = inRadius * inRadius;
		foreach (CObject o in _objects)
		{
			if (o == null || !(o is CPowerup) || !o.m_active || o.m_state != CObject.PickupState.state_ready)
				continue;
			float sqrDistance = (o.transform.position - inObject.transform.position).sqrMagnitude;
			if (sqrDistance < best)
			{
				best = sqrDistance;
				nearest = o;
			}
		}
		return nearest;
	}
}
