/*
 * Drags this object along with the player vehicle during play. FixedUpdate sets doUpdate when a
 * matched axis puts the player within 50 units on X or Z, and Update then moves the object onto
 * the player's coordinates plus offsetVector.
 */
using UnityEngine;


public class SidePortal : MonoBehaviour {

	public Vector3 offsetVector = Vector3.up;
	public bool matchX = false;
	public bool matchY = false;
	public bool matchZ = false;

	private Vector3 playerPos = Vector3.zero;
	
	private bool doUpdate = false;
	
	Transform playerTransform = null;
	Transform myTransform = null;
	
	void FixedUpdate () {
		if(LevelManager.playing && Motorcycle_Controller.playerCar != null)
		{
			if(myTransform == null)
				myTransform = transform;

			playerTransform = Motorcycle_Controller.playerCar.transform;
			playerPos = playerTransform.position;
			
			float distX = Mathf.Abs(playerPos.x - myTransform.position.x);
			float distZ = Mathf.Abs(playerPos.z - myTransform.position.z);

			doUpdate = false;
			
			if(matchX && distX < 50f)
				doUpdate = true;
			if(matchZ && distZ < 50f)
				doUpdate = true;
		}
			
	}
	
	void Update () {
		if(!doUpdate)
			return;
		
		Vector3 pos = myTransform.position;
		// Axes cross over: matchX copies the player's z and matchZ copies x, and matchY on its own
		// never sets doUpdate.
		if(matchX)
			pos.z = playerTransform.position.z + offsetVector.z;
		if(matchY)
			pos.y = playerTransform.position.y + offsetVector.y;
		if(matchZ)
			pos.x = playerTransform.position.x + offsetVector.x;
			
		transform.position = pos;

	}
}
