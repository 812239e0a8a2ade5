/*
 * Hides this object's renderer when anything enters its trigger, plays two smash clips, puffs
 * smoke at the player's position if there is one, and shows the renderer again about eight seconds
 * later.
 */
using UnityEngine;

public class BillboardTrigger : MonoBehaviour
{
    float returnTime = -1.0f;
    
    void OnTriggerEnter(Collider coll)
    {
        returnTime = Time.time+8.0f;
        
        if( Motorcycle_Controller.playerCar != null )
        {
        	Puff.makeManyPuffs(Motorcycle_Controller.playerCar.transform.position);
        }
        SoundHandler.playClip(SoundHandler.self.clip_Smashed_1,true,1.0f);
        SoundHandler.playClip(SoundHandler.self.clip_Smashed_2,true,1.0f);
        renderer.enabled = false;
    }
    
    void FixedUpdate()
    {
        if (returnTime > -1 && Time.time > returnTime)
        {
            // Resetting to -1 stops this check until the next hit.
            returnTime = -1;
            renderer.enabled = true;
        }
    }
}
