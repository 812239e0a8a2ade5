using UnityEngine;

/// <summary>
/// The recover button's bounce for a vehicle, an upward kick that lifts the car off the ground.
/// </summary>
public class CarDamage : MonoBehaviour
{
	public float bounceSpeed = 6f;
	
	/// <summary>
	/// Called by Motorcycle_Controller.Start once the car is set up; no vehicle keeps damage to show.
	/// </summary>
	public void lateStart(bool inDamaged)
	{
	}
	
	public void DoTempBounce()
	{
		if (rigidbody != null)
			rigidbody.velocity += Vector3.up * bounceSpeed;
	}
}
