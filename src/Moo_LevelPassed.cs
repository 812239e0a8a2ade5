/*
 * Results screen after a multiplayer round. popUp ranks players from whichever of Game_Scavenge or
 * Game_Gather is active and shows the local player's place and the top three with score and time.
 * It also records completion in PlayerPrefs and resets the star animation. safeUpdate launches the
 * star tweens on a timer, and the bounce callbacks sparkle or shrink each star. safeFixedUpdate
 * counts down to the next game, shows an interstitial and then presses "nextlevel". The shared
 * isShowing flag gates the callbacks and lets popDown clear the current menu only once.
 */
using UnityEngine;
using System.Collections.Generic;

public class Moo_LevelPassed : MooMenu {

	public static bool isShowing = false;
	
	public static void show(){
		MooManager.show("moo_levelpassed");
	}
	
	public override void safeUpdate(){
		// Stars animate only outside freeplay, or in any mode when online.
		if(!LevelManager.isFreeplay || NetplayManager.onlineMode){
				
			if(alwaysDoStars){
				// Stars launch one by one at 0, 0.8 and 1.4 seconds after popUp, and each did flag
				// makes a launch run only once per popUp.
				if(!didStar1 && Time.time > poppedUpTime){
					didStar1 = true;
					
					movingStar1.SetActive(star1Enabled);
					
					// The x tween carries the bounce callback and the y tween runs alongside it,
					// moving the star from its raised start to its target.
					Tweenie.makeTweenie().tweenSprite(movingStar1.transform.localPosition.x, targetStar1.transform.localPosition.x, movingStar1, true, true, 4, true).bounceBack = bounceStar1;
					Tweenie.makeTweenie().tweenSprite(movingStar1.transform.localPosition.y, targetStar1.transform.localPosition.y, movingStar1, false, true, 4, true);
				}
				
				if(!didStar2 && Time.time > poppedUpTime + 0.8f){
					didStar2 = true;
					
					movingStar2.SetActive(star2Enabled);
					
					Tweenie.makeTweenie().tweenSprite(movingStar2.transform.localPosition.x, targetStar2.transform.localPosition.x, movingStar2, true, true, 4, true).bounceBack = bounceStar2;
					Tweenie.makeTweenie().tweenSprite(movingStar2.transform.localPosition.y, targetStar2.transform.localPosition.y, movingStar2, false, true, 4, true);
				}
				
				if(!didStar3 && Time.time > poppedUpTime + 1.4f){
					didStar3 = true;
					
					movingStar3.SetActive(star3Enabled);
					
					Tweenie.makeTweenie().tweenSprite(movingStar3.transform.localPosition.x, targetStar3.transform.localPosition.x, movingStar3, true, true, 4, true).bounceBack = bounceStar3;
					Tweenie.makeTweenie().tweenSprite(movingStar3.transform.localPosition.y, targetStar3.transform.localPosition.y, movingStar3, false, true, 4, true);
				}
				
			}
		}
	}
	
	bool alwaysDoStars = true;
	
	public void bounceStar1(){
		// Bounce callbacks return at once when the screen has gone, so no sparkle or sound plays
		// then.
		if(!isShowing){ return; }
		
		// An enabled star leaves a pooled sparkle at its target and plays the cone clip, while a
		// disabled one shrinks to zero and plays the smashed clip.
		if(star1Enabled){
			sparkle1 = bounceToStar(targetStar1);
			SoundHandler.playClip(SoundHandler.self.clip_Cone, true, 1);
		}else{
			Tweenie.makeTweenie().scaleTweenSprite(movingStar1.transform.localScale.x, 0, movingStar1);
			SoundHandler.playClip(SoundHandler.self.clip_Smashed_1, true, 1);
		}
	}
	
	public void bounceStar2(){
		if(!isShowing){ return; }
		
		if(star2Enabled){
			sparkle2 = bounceToStar(targetStar2);
			SoundHandler.playClip(SoundHandler.self.clip_Cone, true, 1);
		}else{
			Tweenie.makeTweenie().scaleTweenSprite(movingStar2.transform.localScale.x, 0, movingStar2);
			SoundHandler.playClip(SoundHandler.self.clip_Smashed_1, true, 1);
		}
	}
	
	public void bounceStar3(){
		
		if(!isShowing){ return; }
		
		if(star3Enabled){
			sparkle3 = bounceToStar(targetStar3);
			SoundHandler.playClip(SoundHandler.self.clip_Cone, true, 1);
		}else{
			Tweenie.makeTweenie().scaleTweenSprite(movingStar3.transform.localScale.x, 0, movingStar3);	
			SoundHandler.playClip(SoundHandler.self.clip_Smashed_1, true, 1);
		}
	}
	
	/// <summary>
	/// Takes a sparkle_star from the pool and places it on the target. The caller keeps it in the
	/// matching sparkle field.
	/// </summary>
	public GameObject bounceToStar(GameObject inObj){
		GameObject sparkle = PoolManager.make("sparkle_star");
		sparkle.transform.position = inObj.transform.position;
		
		return sparkle;
	}
	
	public GameObject sparkle1;
	public GameObject sparkle2;
	public GameObject sparkle3;
	
	public GameObject movingStar1;
	public GameObject movingStar2;
	public GameObject movingStar3;
	
	
	public GameObject targetStar1;
	public GameObject targetStar2;
	public GameObject targetStar3;
	
	bool didStar1 = false;
	bool didStar2 = false;
	bool didStar3 = false;
	
	/// <summary>
	/// Time.time of the last popUp, from which the star launches are timed.
	/// </summary>
	float poppedUpTime = 0;
	
	bool star1Enabled = false;
	bool star2Enabled = false;
	bool star3Enabled = false;
	
	/// <summary>
	/// Star scale is captured on the first popUp. Later popUps restore star 1 to it and stars 2 and
	/// 3 to 80%, undoing any shrink to zero.
	/// </summary>
	bool gotOriginalScale = false;
	float originalScale = 1;
	
	public MooSubText nextLevelIn;
	
	public MooSubText txt_position;
	
	public MooSubText txt_name_1;
	public MooSubText txt_name_2;
	public MooSubText txt_name_3;
	
	private int num_levels_completed;
	
	public float countdownTime = 15f;
	public float countdownTimeMaster = 10f;
	
	public override void popUp(){

		// Restarting the countdown and setting isShowing first lets safeFixedUpdate and the bounce
		// callbacks act on this showing.
		reloadPopupTime = Time.time;
		didReload = false;
		isShowing = true;
		
		star1Enabled = true;
		star2Enabled = false;
		star3Enabled = false;

		// Stars start 2000 units above and fall to their targets.
		movingStar1.transform.localPosition = new Vector3(0,2000,0);
		movingStar2.transform.localPosition = new Vector3(0,2000,0);
		movingStar3.transform.localPosition = new Vector3(0,2000,0);
		
		if(!gotOriginalScale){
			gotOriginalScale = true;
			originalScale = movingStar1.transform.localScale.x;	
		}else{
			movingStar1.transform.localScale = new Vector3(originalScale, originalScale, originalScale);
			movingStar2.transform.localScale = new Vector3(originalScale * 0.8f, originalScale * 0.8f, originalScale * 0.8f);
			movingStar3.transform.localScale = new Vector3(originalScale * 0.8f, originalScale * 0.8f, originalScale * 0.8f);	
		}

		// The list stays empty if neither mode is active, which gives "last" and three "No
		// player!" lines. If both modes are active, Gather's list wins because it is read second.
		List<KeyValuePair<int,int>> sortedList = new List<KeyValuePair<int, int>>();
		
		if(Game_Scavenge.active){
			sortedList = Game_Scavenge.sortedScores();
		}
		
		if(Game_Gather.active){
			sortedList = Game_Gather.sortedScores();
		}
		
		// myIndex is the local player's 0-based rank, matched by Photon owner ID, and stays -1
		// when the player is absent.
		int myIndex = -1;
		int myID = Motorcycle_Controller.playerCar.myPhotonView.ownerId;
		for(int i = 0; i < sortedList.Count; i++){
			if(sortedList[i].Key == myID){
				myIndex = i;
			}
		}
		
		string placeString = TT.blue("last");
		// Index 0-18 maps to 1st-19th, and -1 or 19 and above show "last"; for example, index 2
		// gives "3rd".
		switch(myIndex){
			default: placeString = TT.blue("last"); break;
			case 0: placeString = TT.blue("1st"); break;
			case 1: placeString = TT.blue("2nd"); break;
			case 2: placeString = TT.blue("3rd"); break;
			case 3: placeString = TT.blue("4th"); break;
			case 4: placeString = TT.blue("5th"); break;
			case 5: placeString = TT.blue("6th"); break;
			case 6: placeString = TT.blue("7th"); break;
			case 7: placeString = TT.blue("8th"); break;
			case 8: placeString = TT.blue("9th"); break;
			case 9: placeString = TT.blue("10th"); break;
			case 10: placeString = TT.blue("11th"); break;
			case 11: placeString = TT.blue("12th"); break;
			case 12: placeString = TT.blue("13th"); break;
			case 13: placeString = TT.blue("14th"); break;
			case 14: placeString = TT.blue("15th"); break;
			case 15: placeString = TT.blue("16th"); break;
			case 16: placeString = TT.blue("17th"); break;
			case 17: placeString = TT.blue("18th"); break;
			case 18: placeString = TT.blue("19th"); break;
		}
		
		txt_position.text = "You came " + placeString + "!";
		
		string playerOne = "No Player or Score!";
		string playerTwo = "No Player or Score!";
		string playerThr = "No Player or Score!";
		
		string scoreOne = string.Empty;
		string scoreTwo = string.Empty;
		string scoreThr = string.Empty;
		
		string timeOne = string.Empty;
		string timeTwo = string.Empty;
		string timeThr = string.Empty;
		
		txt_name_1.transform.localScale = Vector3.one;
		txt_name_1.transform.localScale = Vector3.one;
		txt_name_1.transform.localScale = Vector3.one;
		
		
		// Each podium line joins the name, score, "x NO2" and the formatted time, with an arrow
		// and a blue name on the local player's row.
		if(sortedList.Count > 0){
			int id = sortedList[0].Key;
			scoreOne = "\n" + sortedList[0].Value;
			playerOne = NetplayManager.getExternalName(id).ToString();
			if(sortedList[0].Key == myID){
				playerOne = TT.white("--> ") + TT.blue(playerOne);
			}
			if(Game_Gather.active){
				timeOne = TT.formatTime(Game_Gather.getPlayerTime(id));
			}
			if(Game_Scavenge.active){
				timeOne = TT.formatTime(Game_Scavenge.getPlayerTime(id));
			}
			txt_name_1.text = playerOne + " " + scoreOne + " x " + TT.blue("NO2") + " in " + timeOne + "s";
		}else{
			txt_name_1.text = "No player!";
		}
		
		if(sortedList.Count > 1){
			int id = sortedList[1].Key;
			scoreTwo = "\n " + sortedList[1].Value;
			playerTwo = NetplayManager.getExternalName(id).ToString();
			if(sortedList[1].Key == myID){
				playerTwo = TT.white("--> ") + TT.blue(playerTwo);
			}
			if(Game_Gather.active){
				timeTwo = TT.formatTime(Game_Gather.getPlayerTime(id));
			}
			if(Game_Scavenge.active){
				timeTwo = TT.formatTime(Game_Scavenge.getPlayerTime(id));
			}
			txt_name_2.text = playerTwo + " " + scoreTwo + " x " + TT.blue("NO2") + " in " + timeTwo + "s";
		}else{
			txt_name_2.text = "No player!";
		}
		
		if(sortedList.Count > 2){
			int id = sortedList[2].Key;
			scoreThr = "\n" + sortedList[2].Value;
			playerThr = NetplayManager.getExternalName(id).ToString();
			if(sortedList[2].Key == myID){
				playerThr = TT.white("--> ") + TT.blue(playerThr);
			}
			if(Game_Gather.active){
				timeThr = TT.formatTime(Game_Gather.getPlayerTime(id));
			}
			if(Game_Scavenge.active){
				timeThr = TT.formatTime(Game_Scavenge.getPlayerTime(id));
			}
			txt_name_3.text = playerThr + " " + scoreThr + " x " + TT.blue("NO2") + " in " + timeThr + "s";
		}else{
			txt_name_3.text = "No player!";
		}
		
		// Marks this level ID completed and adds one to the lifetime completion count on each
		// popUp.
		PlayerPrefs.SetInt("completed_" + LevelManager.currentLevelID, 1);
		
		num_levels_completed = PlayerPrefs.GetInt("num_levels_completed", 0);
		num_levels_completed++;
		PlayerPrefs.SetInt("num_levels_completed",num_levels_completed);
		
		poppedUpTime = Time.time;
		
		
		
		// didStar3 starts true, so only stars 1 and 2 launch after this popUp, and star 2, being
		// disabled, takes the shrink branch.
		didStar1 = false;
		didStar2 = false;
		didStar3 = true;
		
		base.popUp();
	}
	
	bool didReload = false;
	float reloadPopupTime = 0;
	
	/// <summary>
	/// Countdown length: countdownTimeMaster on the master client and countdownTime on other
	/// clients.
	/// </summary>
	public float getCountdownTime { get {
		if(PhotonNetwork.isMasterClient){
			return countdownTimeMaster;
		}else{
			return countdownTime;
		}
	}}
	
	public override void safeFixedUpdate(){
		base.safeFixedUpdate();
		
		// The countdown runs once per popUp. When it expires, the label reads "Loading game...",
		// an interstitial is shown and nextlevel is pressed; until then the label shows the time
		// left.
		if(!didReload){
			if(Time.time > reloadPopupTime + getCountdownTime){
				
				didReload = true; // dont do this again
				
				// change text
				nextLevelIn.text = "Loading game...";
				
				
				// show interstitial
				if(AdHandler.interstitialReady){
					Persistent.ignoreOnePause = true;
					AdHandler.showInterstitialIfReady();
				}else{
					AdHandler.showInterstitial(true);
				}
				
				buttonPressed("nextlevel");
			}else{
				// Elapsed time is clamped at 0. For example, with a 10 s master countdown and 3.5
				// s elapsed, the label shows 6.5 s formatted by TT.formatTime.
				float seconds = Time.time - reloadPopupTime;
				if(seconds < 0){
					seconds = 0;
				}
				
				nextLevelIn.text = "Next game in: " + TT.formatTime(getCountdownTime - seconds);
			}
		}
		
	}
	
	public override void popDown(bool forced){
		base.popDown(forced);
		
		// currentMenu is cleared only if this screen was showing, so a second popDown leaves any
		// other menu in place.
		if(isShowing){
			MooManager.self.currentMenu = null;
		}
		
		isShowing = false;
	}
	
	public override void buttonPressed(string inString){
		base.buttonPressed(inString);

		if(inString == "nextlevel"){

			// A forced popDown closes the screen before the round resets. Scavenge or Gather
			// restart in place and show the controls again; otherwise the netplay menu opens.
			popDown(true);
			
			
			if(Game_Scavenge.active){
				Game_Scavenge.resetLevel();
				ControlHandler.showControls(false); // fixes bars go when reset level is pressed
			}else if(Game_Gather.active){
				Game_Gather.resetLevel();
				ControlHandler.showControls(false); // fixes bars go when reset level is pressed
			}else{
				Moo_Netplay.show();
			}
			
		}
		
		if(inString == "shop"){
			MooManager.self.showMenu("moo_shop", true, "");
		}
		
	}
	
	public void messageBoxCallback(){
		MooManager.self.showMenu("moo_shop", false, "moo_vselect");
	}
	
	string blue(string inString){
		return TT.blue(inString);
	}
	
	string grey(string inString){
		return TT.grey(inString);	
	}
	
	string bluePrice(int inVal){
		return blue("$" + TT.price(inVal));
	}
	
}
