using UnityEngine;

public class backGroundScript : MonoBehaviour {

	//false for first scene
	private static bool created = false;

	/// <summary>
	/// The first instance survives scene loads; any later copy destroys itself, so only one is
	/// kept.
	/// </summary>
	void Awake (){
		// Makes the object not be destroyed automatically when loading a new scene.
		if(!created)
		{
			GameObject.DontDestroyOnLoad (gameObject);
			created = true;
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
