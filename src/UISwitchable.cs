using UnityEngine;

/// <summary>
/// A control that swaps sides for left-handed play: unswitched mirrors its x position.
/// </summary>
public class UISwitchable : MonoBehaviour
{
	public bool isSwitched = true;

	public void setSwitched(bool inSwitched)
	{
		if (inSwitched != isSwitched)
		{
			Vector3 p = transform.localPosition;
			p.x = -p.x;
			transform.localPosition = p;
		}
		isSwitched = inSwitched;
	}
}
