/*
 * Menu opened by the name moo_levelpassed_last, with no input handling of its own; button presses
 * go to the base menu.
 */
using UnityEngine;

public class Moo_LevelPassed_Last : MooMenu {
	
	public static void show(){
		MooManager.show("moo_levelpassed_last");
	}
	
	public override void safeUpdate(){
	}

	public override void buttonPressed(string inString){
		base.buttonPressed(inString);
	}
}
