/*
 * A base class for track objects that register with LevelDetails on Start, can be switched on and
 * off as a whole, and carry a ready or regenerating state. Setting m_state marks the sub-object
 * dirty, and Update then shows the sub-object only while the state is ready and the mesh is
 * visible or always enabled. CarFromCollider resolves a trigger collider to its car and stores it
 * in _lastCar, which subclasses use in the same call. Optional bobbing and swaying animate around
 * the start pose captured in Start.
 */
using UnityEngine;

public class CObject : MonoBehaviour
{
	public bool isWorldPersistent;
	public enum PickupState : int
	{
		state_ready = 0,
		state_regenerating = 1,
		state_fan_spinning = 2,
	};
	
	public PickupState m_state
	{
		get{return _state;}
		// Every write, even of the same value, flags the sub-object for a visibility refresh in
		// Update.
		set{_state = value; _subObjectDirty = true;}
	}
	
	public GameObject m_SubObject;
	private bool _subObjectDirty = false;
	
	[HideInInspector]
	public bool m_active = true;
	[HideInInspector]
	public bool m_meshVisible = true;
	
	public bool m_isCollectable = false;
	public bool m_alwaysEnabled = false;
	
	
	[HideInInspector]
	public int lastReservedBy = -1;
		
	public bool m_spins;
	public bool m_sins;
	public bool m_mustDestroyOnClear;
	
	public virtual void Start()
	{
		if(isWorldPersistent)
			LevelDetails.RegisterPersistentObject(this);
		else
			LevelDetails.RegisterObject(this);
		
		_startPos = gameObject.transform.position;
		_startRotation = gameObject.transform.localEulerAngles;
		
		_state = m_state;
		
		if(m_SubObject != null && m_SubObject.renderer != null)
		{
			// The renderer materials are kept so subclasses can pass them to debris copies of this
			// object.
			_cachedMats = m_SubObject.renderer.sharedMaterials;
		}
	}
    
	private float spinVal = 0;
	
	public virtual void Update()
	{
		if(m_spins)
		{
			spinVal += Time.deltaTime;
			// The height uses the absolute sine, so the object bounces between its start height
			// and 0.25 above it, while the yaw swings up to 50 degrees either way at a slower
			// rate.
			gameObject.transform.localPosition = _startPos + new Vector3(0, Mathf.Abs(Mathf.Sin(spinVal * 4.1f)) * .25f, 0);
			gameObject.transform.localEulerAngles = _startRotation + new Vector3(0, (Mathf.Sin(spinVal * 2.4486f)) * 50, 0);	
		}
		
		// This runs only once a state or mesh change has set the dirty flag.
		if(_subObjectDirty && m_SubObject != null)
			m_SubObject.SetActive((m_meshVisible || m_alwaysEnabled) && _state == CObject.PickupState.state_ready);
	}
	
	protected Material[] _cachedMats;
	protected Motorcycle_Controller _lastCar;
	
	
	
	protected Vector3 _startPos = Vector3.zero;
	protected Vector3 _startRotation = Vector3.zero;
	[HideInInspector]
	public float reservedTime;
	
	
	protected virtual bool CarFromCollider(Collider inObj)
	{
		// Cleared first, so a failed match leaves no car from an earlier trigger.
		_lastCar = null;
		
		
		
        // A collider counts as a car only if it is tagged collider_InterCar and its direct parent
        // has a Motorcycle_Controller.
        if(inObj.gameObject.tag == "collider_InterCar")
        {
			if(inObj.transform.parent != null)
            {
				
				Motorcycle_Controller carC = inObj.transform.parent.GetComponent<Motorcycle_Controller>();
				
				if(carC != null)
				{
					_lastCar = carC;
					return true;
				}
			}
        }
		
	
        
		
		return false;
	}
	
	
    public virtual void ResetObject()
	{
		reservedTime = 0;
	}
	
	
	public virtual void Tick()
	{
	
		
	}
	
	public virtual void Activate()
	{
		// Only a real change from inactive to active turns the game object on and calls
		// DidActivate.
		if(! m_active)
		{
			m_active = true;
			gameObject.SetActive(true);
			
			DidActivate();
		}
	}
	
	public virtual void DidActivate()
	{
		
	}
	public virtual void Deactivate()
	{
		// Objects that are always enabled ignore deactivation.
		if(m_active && !m_alwaysEnabled)
		{
			m_active = false;
			gameObject.SetActive(false);
			
			DidDeactivate();
		}
	}
	
	public virtual void DidDeactivate()
	{
		
	}
	
	
	private PickupState _state;
	
	
	public virtual void showMesh(bool inVal)
	{
		m_meshVisible = inVal;
		if(renderer != null)
		{
			// The renderer stays on for always-enabled objects even when hidden. The dirty flag is
			// set only when a renderer exists.
			renderer.enabled = inVal || m_alwaysEnabled;
			
			_subObjectDirty = true;
		}
	}
	protected bool isNearPlayer()
	{
		return s_isNearPlayer(transform);
	}
	
	
	/// <summary>
	/// This is compared against a squared distance, so the real cutoff is 40 world units.
	/// </summary>
	private static float _nearPlayerCutoff = 1600.0f;
	
	
	
	/// <summary>
	/// Returns true only while a level is playing and the player car is within the cutoff. Returns
	/// false for a null transform.
	/// </summary>
	public static bool s_isNearPlayer(Transform inTransform)
	{
		if(inTransform != null)
		{
			if(LevelManager.playing)
			{
				if(Motorcycle_Controller.playerCar != null)
				{
					float sqrDistance = (inTransform.position - Motorcycle_Controller.playerCar.transform.position).sqrMagnitude;
					
					if(sqrDistance < _nearPlayerCutoff)
						return true;
				}
			}
		}
		return false;
	}
}
