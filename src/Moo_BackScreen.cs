/*
 * Exit-confirmation menu with three advert buttons. After each popUp, the first safeUpdate
 * refreshes all three adverts once, and later updates only tick them. "yes" quits the application
 * and "no" hides the screen, and each logs an analytics event with the play count.
 */
using UnityEngine;

public class Moo_BackScreen : MooMenu {
	
	public MooAdvertButton btn1;
	public MooAdvertButton btn2;
	public MooAdvertButton btn3;
	
	bool allAdvertsDone = false;
	
	public override void safeStart(){
		
	}
	
	
	
	
	public override void safeUpdate(){
		if(!allAdvertsDone){
			
			btn1.updateAdvert(true);
			btn2.updateAdvert(true);
			btn3.updateAdvert(true);
			
			allAdvertsDone = true;
		}else{
			
			btn1.FixedUpdate();
			btn2.FixedUpdate();
			btn3.FixedUpdate();
			
		}
	}
	
	public override void popUp(){
		base.popUp();
		
		if(IAS_Manager.Instance != null){
			IAS_Manager.Instance.ResetBackscreenBanners();
		}
		
		// Clearing the flag makes the next safeUpdate refresh the adverts again.
		allAdvertsDone = false;
	}
	
	public override void buttonPressed(string inString){
		base.buttonPressed(inString);
		
		if(inString == "yes"){
			GoogleAnalytics.LogEvent("User exited from back screen. Gameplays: " + LevelManager.numPlays);
			Application.Quit();
		}
		
		if(inString == "no"){
			GoogleAnalytics.LogEvent("User returned to game from backscreen. Gameplays: " + LevelManager.numPlays);
			Persistent.hideBackScreen();
		}
	}
}
