/*
 * Resetting runs the base reset, then destroys this object's game object.
 */
using UnityEngine;

public class CDestroy : CObject
{
	public override void ResetObject()
	{
		base.ResetObject();
		GameObject.Destroy(this.gameObject);
	}
}
