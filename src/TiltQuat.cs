using UnityEngine;

/// <summary>
/// The device's tilt: xPos leans left/right, yPos forward/back, from the accelerometer.
/// </summary>
public class TiltQuat : MonoBehaviour
{
	public static TiltQuat self;

	void Awake()
	{
		self = this;
	}

	public float xPos
	{
		get { return Input.acceleration.x; }
	}

	public float yPos
	{
		get { return Input.acceleration.y; }
	}
}
