using UnityEngine;

/// <summary>
/// Shake detector: wasShaken is true for a frame in which the device accelerates past 2 g.
/// </summary>
public class MooJoystick : MonoBehaviour
{
	public bool wasShaken = false;

	void Update()
	{
		wasShaken = Input.acceleration.sqrMagnitude > 4f;
	}
}
