/*
 * Pre-level briefing menu. show skips straight to loading when Persistent.testing is set. popUp
 * fills in the brief and animates a stamp. Any button other than "back", or Return or Space, shows
 * an interstitial if one is ready and loads the level.
 */
using UnityEngine;


public class Moo_Brief : MooMenu {
	
	
	public static bool shownOneBrief = false;
	
	public override void safeUpdate(){
		if(Input.GetKeyDown(KeyCode.Return)){
			buttonPressed("play");
		}
		
		if(Input.GetKeyDown(KeyCode.Space)){
			buttonPressed("play");
		}
	}
	
	public static void show(){
		
		if(Persistent.testing){
			LevelManager.loadFromBrief();
		}else{
			MooManager.show("moo_brief");
		}
		
	}
	
	public override void buttonPressed(string inString){
		base.buttonPressed(inString);
		
		if(inString == "back"){
			Moo_LevelSelectSimple.show(false, false);
			
			
			
			
			
		}else{
			
			AdHandler.showInterstitialIfReady();
			LevelManager.loadFromBrief();
		}
	
	}
	
	public Material previewMaterial;
	
	public GameObject stamp;
	
	bool gotStampInitial = false;
	Vector3 stampInitialScale = Vector3.zero;
	public override void popUp(){
		
		// The stamp's authored scale is captured only on the first popUp, so later animations
		// start from it and not from a leftover tweened scale.
		if(!gotStampInitial){
			gotStampInitial = true;
			stampInitialScale = stamp.transform.localScale;
		}
		
		stamp.transform.localScale = stampInitialScale * 4;
		
		// Tweens from 400 to 100 and scales by outParam * 0.01, so the stamp shrinks from 4x to 1x
		// its initial scale.
		Tweenie.makeTweenie().tween(400,100, delegate(float outParam){
			stamp.transform.localScale = stampInitialScale * outParam * 0.01f; 
		},false, 4, string.Empty, true).setInstant(true);
		
		MooHud.hideEverything(true);
		
		BriefReader.self = GetComponent<BriefReader>();
		BriefReader.setValuesForLevel(LevelManager.briefCache + 1);
		
		BriefReader.self.gameObject.SetActive(true);
		
		if(!shownOneBrief){
			shownOneBrief = true;
		}
		
		
		base.popUp();
	}
	
	public override void didPopUp(){
		base.didPopUp();
		if(BriefReader.self != null){
			BriefReader.self.gameObject.SetActive(true);
		}
	}
}
