/*
 * Title menu. show plays an interstitial, clears the level and opens the menu, and popUp toggles
 * the warning and wiped panels from static flags. Its buttons route to level select, tilt
 * settings, vs mode, netplay and the shop. The two play buttons set Persistent.upstairs and go
 * offline, and then gogogo chooses between loading level 0 and the control setup screen. isShowing
 * tracks whether the menu is up between popUp and popDown.
 */
using UnityEngine;

public class Moo_Intro : MooMenu {
	
	public GameObject followObj;
	public GameObject lookObj;
	
	public static bool isShowing;
	
	public override void safeStart(){
		
		// Testing builds reset the rate-screen flag, the medal and the best score on every start.
		if(Persistent.testing){
			
			
			PlayerPrefs.SetInt("shownRateScreen",0);
			PlayerPrefs.SetInt("medal",0);
			PlayerPrefs.SetFloat("best",0);
			
			
			PlayerPrefs.Save();
			
		}
	}
	
	public override void safeUpdate(){
		// In the editor, joystick buttons 0-5 and number keys 1-6 both send the global_car1 to
		// global_car6 controls for as long as they are held.
		if(Persistent.inEditor){
			if(Input.GetKey(KeyCode.JoystickButton0)){ ControlHandler.buttonPressed("global_car1"); }
			if(Input.GetKey(KeyCode.JoystickButton1)){ ControlHandler.buttonPressed("global_car2"); }
			if(Input.GetKey(KeyCode.JoystickButton2)){ ControlHandler.buttonPressed("global_car3"); }
			if(Input.GetKey(KeyCode.JoystickButton3)){ ControlHandler.buttonPressed("global_car4"); }
			if(Input.GetKey(KeyCode.JoystickButton4)){ ControlHandler.buttonPressed("global_car5"); }
			if(Input.GetKey(KeyCode.JoystickButton5)){ ControlHandler.buttonPressed("global_car6"); }
			
			if(Input.GetKey(KeyCode.Alpha1)){ ControlHandler.buttonPressed("global_car1"); }
			if(Input.GetKey(KeyCode.Alpha2)){ ControlHandler.buttonPressed("global_car2"); }
			if(Input.GetKey(KeyCode.Alpha3)){ ControlHandler.buttonPressed("global_car3"); }
			if(Input.GetKey(KeyCode.Alpha4)){ ControlHandler.buttonPressed("global_car4"); }
			if(Input.GetKey(KeyCode.Alpha5)){ ControlHandler.buttonPressed("global_car5"); }
			if(Input.GetKey(KeyCode.Alpha6)){ ControlHandler.buttonPressed("global_car6"); }
		}
		
		Persistent.checkEscapeKeyForExitScreen();
	}
	
	private void gogogo(){
		
		
		
		// Once asked_for_controls_new is above 0, play loads level 0 directly, but holding
		// LeftShift in the editor opens the control selection instead.
		if(PlayerPrefs.GetInt("asked_for_controls_new",0) > 0){
			
			if(!Persistent.inEditor || (Persistent.inEditor && !Input.GetKey(KeyCode.LeftShift))){
				
				LevelManager.LoadLevel(0);
				
			}else{
				Moo_TiltSelect.show();
			}
			
		}else{
			Moo_TiltSelect.show();
		}
	}
	
	public static void show(){
		
		AdHandler.showInterstitial(true);
		
		LevelManager.ClearLevel(false);	
		MooManager.show("moo_intro");	
	}
	
	public static bool showWarning = false;
	
	public GameObject warningObject;
	
	public static bool showWiped;
	
	public override void popUp(){
		
		base.popUp();
		
		isShowing = true;
		
		// The static flags are read at each popUp, so they must be set before the menu is shown.
		warningObject.SetActive(showWarning);
		wipedObject.SetActive(showWiped);
	}
	
	public GameObject wipedObject;
	
	public override void didPopUp(){
		base.didPopUp();
	}
	
	public override void popDown(bool forced){
		base.popDown(forced);
		
		isShowing = false;
	}
	
	
	public override void buttonPressed(string inString){
		base.buttonPressed(inString);
		if(inString == "jeep"){
			Moo_LevelSelectSimple.attemptJeep(false);
		}
		
		if(inString == "sandbox"){
			Moo_LevelSelectSimple.attemptSandbox(false);
		}
		
		if(inString == "options"){
			Moo_TiltSelect.show();
		}
		
		if(inString == "vs"){
			Moo_VSelect.show();
		}
		
		if(inString == "playOnline"){
			
				NetplayManager.onlineMode = true;
				Moo_Netplay.show();
			
		}

		if(inString == "playYay"){
			
				NetplayManager.onlineMode = false;
				LevelManager.LoadLevel(0);
			
		}
		
		if(inString == "play"){
			
			Persistent.upstairs = true;

			NetplayManager.onlineMode = false;
			
			
			gogogo();
			
		}
		
		if(inString == "playdown"){

			Persistent.upstairs = false;

			NetplayManager.onlineMode = false;
			
				
			gogogo();

		}
		
		if(inString == "shop"){
			MooManager.show("moo_shop");
		}
		
		
	}
}
