using UnityEngine;

/// <summary>
/// Touch state of a button object. The host presses it: after click(), clicked() answers true once
/// in that frame (the click is spent by the read or at the frame's end), and hold stays set while a
/// finger is on it (anyFingersOver).
/// </summary>
public class MooClick : MonoBehaviour
{
	public bool hold = false;

	bool wasClicked = false;

	public void click()
	{
		if (isActiveAndEnabled)
			wasClicked = true;
	}

	public bool clicked()
	{
		bool c = wasClicked;
		wasClicked = false;
		return c;
	}

	/// <summary>
	/// Fingers and the mouse both arrive through hold here, so includeMouse changes nothing.
	/// </summary>
	public bool anyFingersOver(bool includeMouse = true)
	{
		return hold && isActiveAndEnabled;
	}

	void LateUpdate()
	{
		wasClicked = false;
	}
}
