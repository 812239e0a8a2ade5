/*
 * Stores this scene camera and its parent's UIRoot in statics, and logs an error when a second
 * instance starts.
 */
using UnityEngine;

public class MooCam : MonoBehaviour
{
	public static Camera cam = null;
	public static UIRoot root = null;
	
	public static MooCam self = null;
	
	void Start()
	{
		if (self != null)
			Debug.LogError("More than one MooCam in scene");
		
		self = this;
		cam = GetComponent<Camera>();
		root = transform.parent.GetComponent<UIRoot>();
	}
	
	void Update()
	{
	}
}
