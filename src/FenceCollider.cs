/*
 * Lets a fence piece be knocked loose once. A Motorcycle-layer hit with squared relative speed
 * above sqrVel frees its rigidbody constraints and, for the player's bike, plays a random smash
 * clip.
 */
using UnityEngine;

public class FenceCollider : MonoBehaviour {

	private bool bumbled = false;
	public float sqrVel = 30;
	void OnCollisionEnter(Collision c)
	{
		if(!bumbled)
		{
			if(c.gameObject != null && c.gameObject.layer != LayerMask.NameToLayer("Motorcycle"))
			{
				return;
			}
			if(c.relativeVelocity.sqrMagnitude > sqrVel)
			{
				bumbled = true;
				
				rigidbody.constraints = RigidbodyConstraints.None;
				
				Motorcycle_Controller moto = c.gameObject.GetComponent<Motorcycle_Controller>();
				
				if(moto != null && moto.isPlayerVehicle)
				{
					if(Random.value > 0.5f)
					{
						SoundHandler.playClip(SoundHandler.self.clip_Smashed_1,true,1);
					}
					else
					{
						SoundHandler.playClip(SoundHandler.self.clip_Smashed_2,true,1);
					}
				}
			}
			// Any Motorcycle-layer hit removes this component, so a slow first hit leaves the
			// fence fixed for good.
			Destroy(this);
		}
	}
}
