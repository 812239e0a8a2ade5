/*
 * Each frame copies another object's local height onto this object, and its local rotation too
 * when doRotation is set, while keeping this object's own local X and Z.
 */
using UnityEngine;

public class CopyWheels : MonoBehaviour {
	public GameObject targetObject;
	public bool doRotation;

	// Update is called once per frame
	void Update () {
		if(targetObject != null)
		{
			transform.localPosition = new Vector3(transform.localPosition.x, targetObject.transform.localPosition.y, transform.localPosition.z);
			if(doRotation)
				transform.localEulerAngles = targetObject.transform.localEulerAngles;
		}
	}
}
