/*
 * A weapon pickup. A car with no weapon that enters the trigger receives this pickup's weapon. The
 * pickup then hides and turns regenerating, and Tick shows it again once m_resetTime seconds have
 * passed. The player car hears a ding. Near the player, a debris copy using the cached materials
 * is launched away from the car.
 */
using UnityEngine;

public class CPowerup : CObject
{
    public Motorcycle_Controller.WeaponType m_weaponType;
	
	private float _regeneratingTime;
	
	public float m_resetTime = 5.0f;
	
	void OnTriggerEnter(Collider inObj)
	{
		// Cars that already hold a weapon pass through without collecting it.
		if(m_state == PickupState.state_ready && CarFromCollider(inObj) && _lastCar.currentWeapon == Motorcycle_Controller.WeaponType.weapon_none)
		{			
			_lastCar.setWeapon(m_weaponType, false);
			
			m_state = PickupState.state_regenerating;
			
			showMesh(false);
			
			if(_lastCar.isPlayerVehicle)
			{
				SoundHandler.playClip(SoundHandler.self.clip_Ding, true, 1);
			}
			
			_regeneratingTime = Time.time + m_resetTime;
			
			Puff.makeManyPuffs(transform.position);
			
			if(isNearPlayer())
			{
				// The push points away from the car's collider. Its horizontal part is scaled by
				// 44, and it is lifted by 8.42.
				Vector3 pushDirection = (transform.position-inObj.transform.position).normalized;
				pushDirection.Scale (new Vector3(44, 0, 44));
				pushDirection += Vector3.up * 8.42f;
				
				Vector3 spin = new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value) * 10;
				
				Puff.makeCar(transform.position, pushDirection, spin, _cachedMats);
			}
		}
	}
	
	public override void Activate()
	{
		if(! m_active)
		{
			// The puff plays only when switching from inactive, checked before the base sets
			// m_active.
			Puff.makePuff(transform.position, Suspension.state.air, 1f);
			
		}
		base.Activate();
	}
	
	public override void Tick()
	{
		base.Tick();
	
		
		if(m_state == PickupState.state_regenerating)
		{
			if(Time.time > _regeneratingTime)
			{
				m_state = PickupState.state_ready;
				
				showMesh(true);
			}
		}
	}
	
	public override void ResetObject()
	{
		base.ResetObject();
		m_state = PickupState.state_ready;
		showMesh(true);
		_regeneratingTime = 0;
	}
}
