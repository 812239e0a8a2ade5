using UnityEngine;

/// <summary>
/// On-screen stick: posx and posy run from -1 to 1, fingerDown while a finger holds it. The host
/// (or the touch layer) sets these fields.
/// </summary>
public class UIJoystick : MonoBehaviour
{
	public float posx = 0;
	public float posy = 0;
	public bool fingerDown = false;

	/// <summary>
	/// Pushes the stick fully up, as a held throttle key does. The stick moves at once here, so
	/// instant or not is the same.
	/// </summary>
	public void pushup(bool instant)
	{
		posy = 1;
	}

	public void reset()
	{
		posx = 0;
		posy = 0;
		fingerDown = false;
	}
}
