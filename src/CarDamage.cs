using UnityEngine;

/// <summary>
/// A vehicle's damage state (cleared when the level is loaded again) and the recover button's
/// bounce, an upward kick that lifts the car off the ground.
/// </summary>
public class CarDamage : MonoBehaviour
{
	public float bounceSpeed = 6f;
	[HideInInspector]
	public bool damaged;
	
	/// <summary>
	/// Called by Motorcycle_Controller.Start once the car is set up.
	/// </summary>
	public void lateStart(bool inDamaged)
	{
		damaged = inDamaged;
	}
	
	public void DoTempBounce()
	{
		if (rigidbody != null)
			rigidbody.velocity += Vector3.up * bounceSpeed;
	}
}
