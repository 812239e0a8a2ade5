using UnityEngine;


public class SidePortal : MonoBehaviour {

	public Vector3 offsetVector = Vector3.up;
	public bool matchX = false;
	public bool matchY = false;
	public bool matchZ = false;

	private Vector3 pv = Vector3.zero;
	
	private bool doUpdate = false;
	
	Transform pt = null;
	Transform mt = null;
	
	/// <summary>
	/// When not playing, doUpdate keeps its last value, so Update may still move the object.
	/// </summary>
	void FixedUpdate () {
		if(LevelManager.playing && Motorcycle_Controller.playerCar != null)
		{
			if(mt == null)
				mt = transform;

			pt = Motorcycle_Controller.playerCar.transform;
			pv = pt.position;
			
			// matchX is gated on X distance but copies the player's Z in Update, and matchZ the
			// reverse; the 50-unit limit applies per axis.
			float distX = Mathf.Abs(pv.x - mt.position.x);
			float distZ = Mathf.Abs(pv.z - mt.position.z);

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
		
		Vector3 pos = mt.position;
		if(matchX)
			pos.z = pt.position.z + offsetVector.z;
		if(matchY)
			pos.y = pt.position.y + offsetVector.y;
		if(matchZ)
			pos.x = pt.position.x + offsetVector.x;
			
		transform.position = pos;

	}
}
