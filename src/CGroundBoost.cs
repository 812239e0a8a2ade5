/*
 * A trigger pickup with two modes. As a cone, a car that touches it near the player knocks off a
 * spinning debris cone, and the pickup rearms after 8 seconds. Otherwise it gives the car a boost
 * time and rearms after 0.05 seconds. Both paths set the state to regenerating. Tick returns the
 * state to ready once Time.time passes the stored deadline, so Tick must keep being called for the
 * pickup to rearm.
 */
using UnityEngine;

public class CGroundBoost : CObject
{
	public float boostTime = 2.0f;
	public float boostMultiplier = 1.0f;
	public bool isCone;
	
	private float _regeneratingTime;
	
	public AudioSource mySource;
	
	/// <summary>
	/// Returns a value between -0.5 and 0.5, used for the spin on each axis.
	/// </summary>
	float centredRandom()
	{
		return 0.5f - Random.value;
	}
	/// <summary>
	/// Returns a value between 0.5 and 1, so the push is never scaled below half.
	/// </summary>
	float upperHalfRandom()
	{
		return 0.5f + Random.value * 0.5f;
	}
	
	void OnTriggerEnter(Collider inObj)
	{
        if(isCone)
		{
			if(m_state == PickupState.state_ready && isNearPlayer() && CarFromCollider(inObj))
			{
				_regeneratingTime = Time.time + 8;
				
				if(mySource != null)
					mySource.Play();
				
				// The sign of x in the car's local space tells which side of the car the cone sits
				// on.
				Vector3 localPos = _lastCar.transform.InverseTransformPoint(transform.position);
				

                
				
				Vector3 pushDirection = _lastCar.transform.right*0.5f;
				
				bool isLeft = localPos.x < 0;
				
				if(isLeft)
					pushDirection *= -1;
				
				// Keeps only the horizontal push, scaled to between 0.21 and 0.42 of the sideways
				// vector on each axis.
				pushDirection.Scale(new Vector3(0.42f * upperHalfRandom(), 0, 0.42f * upperHalfRandom()));
				
				pushDirection += Vector3.up * 0.1f;
				
				Vector3 spin = new Vector3(centredRandom(), centredRandom(), centredRandom()) * 40;
				
				Puff.makeCone(transform.position, pushDirection, spin);
				
				m_state = PickupState.state_regenerating;
				showMesh(true);
			}
		}
		else
		{
			if(m_state == PickupState.state_ready && CarFromCollider(inObj))
			{
				// The short deadline lets the next car collect the boost almost at once.
				_regeneratingTime = Time.time + 0.05f;
				
				_lastCar.boostTime = boostTime;
				
				Debug.Log("lastcar is " + _lastCar);
				
				
				// Sound and puffs play only near the player, but the boost is given to any car.
				if(isNearPlayer())
				{
					if(mySource != null)
						mySource.Play();
					
					Puff.makeManyPuffs(transform.position);
				}
				
				m_state = PickupState.state_regenerating;
			}
		}
	}
	
	public override void Tick()
	{
		base.Tick();
		
		if(m_state == PickupState.state_regenerating)
		{
			if(Time.time > _regeneratingTime)
			{
				m_state = PickupState.state_ready;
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
