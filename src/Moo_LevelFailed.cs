/*
 * Level-failed menu. popUp logs the level, hides the bottom controls and shows reasonString. The R
 * key or the retry button restarts the level.
 */
using UnityEngine;

public class Moo_LevelFailed : MooMenu {
	
	public static string reasonString = "You crashed the aircraft!";
	public static string reasonStringDefault = "You crashed the aircraft!";
	public static void show(){
		
		MooManager.show("moo_levelfailed");
	}
	
	public MooSubText reasonText;
	
	
	public override void safeUpdate(){
		if(Input.GetKeyDown(KeyCode.R)){
			buttonPressed("retry");
		}
	}
	
	
	public override void popUp(){
		GoogleAnalytics.LogEvent("Level Failed: " + LevelManager.currentLevelID);
		
		ControlHandler.hideBottomControls();
		
		reasonText.text = reasonString;

		base.popUp();
	}

	public override void buttonPressed(string inString){
		base.buttonPressed(inString);

		if(inString == "exit"){
			Moo_LevelSelectSimple.show(false, false);
		}
		
		if(inString == "retry"){
			
			// On exactly the fifth crash without a win, below level 10, retry first asks about
			// changing controls. "No" resets the counter and restarts, and "Yes" opens the tilt
			// selection. Any other count restarts at once.
			if(Persistent.self.totalCrashesWithoutVictory == 5 && LevelManager.currentLevelID < 10){
				MooManager.self.messageBoxYesNo("Oh no!", "You've crashed a few times; would you like to change your controls?", delegate() {
					// Code for "No".
					Persistent.self.totalCrashesWithoutVictory = 0;
					LevelManager.restartLevel();
				}, delegate() {
					// Code for "Yes".
					Moo_TiltSelect.show();
				});
			}else{
				LevelManager.restartLevel();
			}
		}
		if(inString == "shop"){
			MooManager.show("moo_shop");
		}
	}
	
}
