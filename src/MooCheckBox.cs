/*
 * A button that toggles its state and its two meshes. Its string gets "_on" or "_off" appended,
 * then goes to ControlHandler or up to the nearest menu.
 */
using UnityEngine;

public class MooCheckBox : MooButton
{
	public bool myState = false;

	public GameObject mesh_on;
	public GameObject mesh_off;
	
	
	public override void performClick()
	{
		setState(!myState);
		
		string sentString = myString + (myState ? "_on" : "_off");
		
		if (myString.IndexOf("global_")==0)
		{
			SoundHandler.playClip(SoundHandler.self.clip_Cone, true);
			ControlHandler.buttonPressed(sentString);
		}
		else
		{
			SoundHandler.playClip(SoundHandler.self.clip_Cone, true);
			sendUpwards(this.gameObject, sentString, -666);
		}
	}
	
	public void setState(bool inState)
	{
		// Both mesh objects must be assigned, and exactly one is active at a time.
		myState = inState;
		mesh_on.SetActive (myState);
		mesh_off.SetActive(!myState);
	}
}
