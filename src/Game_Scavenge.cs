/*
 * Runs the timed online coin round: it tracks the timer and finish state, and shows the HUD text.
 * Static state lives on the class; the one scene instance in self does the coin work through the
 * CoinRound base. The round is set up by doInit, advanced by fixedTick, and cleared by resetValues
 * or resetLevel. The timer starts at 120 s only on the master client. A round ends when the timer
 * crosses zero, or through a fallback once the timer has sat at zero for over two seconds.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Coin-collecting round for online rooms. Every client spawns the same coins from a shared seed
/// (CoinRound), and a 120 second countdown ends the round.
/// </summary>
public class Game_Scavenge : CoinRound<Game_Scavenge>
{
	/// <summary>
	/// True only during play in a connected online room whose custom properties hold both the
	/// isGather and isScavenger keys. The result is then the isScavenger flag.
	/// </summary>
	public static bool active
	{
		get
		{
			if (!LevelManager.playing) return false;
			if (!NetplayManager.onlineMode) return false;
			if (!PhotonNetwork.connected) return false;
			if (PhotonNetwork.room == null) return false;
			if (!PhotonNetwork.room.customProperties.ContainsKey("isGather")) return false;
			if (!PhotonNetwork.room.customProperties.ContainsKey("isScavenger")) return false;
			return (bool)PhotonNetwork.room.customProperties["isScavenger"];
		}
	}
	
	public static int currentGame		= 0;
	public static int randomSeed		= 0;
	public static float timeLeft		=  0F;
	static bool isFinished				= false;
	public static bool hasInitialisedClient = false;
	static float timeAtZero				=  0F;
	static bool didEmergencyOverride	= false;
	static bool lastInitialised 		= false;
	public static bool gotSpawnList		= false;

	public static Game_Scavenge self;
	
	public static bool finished
	{
		get
		{
			return (active && isFinished);
		}
	}

	// only called on first enter of scavenger/gather we ever do, to setup timer
	public static void doInit()
	{
		// hasInitialisedClient makes this run once per reset. Only resetValues or resetLevel clear
		// that flag.
		if (!isFinished && !hasInitialisedClient)
		{
			Debug.Log("scav init 3");
			
			hasInitialisedClient = true;
			if (PhotonNetwork.isMasterClient)
			{
				Debug.Log("scav init 4");
				
				timeLeft = 120F;
			}

			spawnStuff ();
		}
	}

	void Start()
	{
		self = this;

		// Spawn points are the children of spawnSource, and they are collected only when the round
		// is active as this object starts.
		if (active) {
			foreach(Transform child in spawnSource.transform) {
				spawnList.Add(child);
			}
		}
	}

	public static void fixedTick()
	{
		// the scene hasn't been setup after level restart; don't bother to write hud stuff
		if (Motorcycle_Controller.self == null)
			return;

		if (!LevelManager.playing)
			return;

		if (!active)
			return;

		// When the player is alone and not yet initialised, a waiting banner is shown and the
		// round logic below is skipped.
		if (PhotonNetwork.otherPlayers.Length == 0 && !hasInitialisedClient)
		{
			ControlHandler.setLeftText(TT.green("#")+currentGame);
			ControlHandler.setMiddleText("Waiting for other players...");
			ControlHandler.setRightText("x0");
		}

		if (!isFinished && hasInitialisedClient && active)
		{
			// On the first tick after doInit, scores are reset, and coins are spawned unless a
			// spawn list was already received.
			if (!lastInitialised)
			{
				lastInitialised = true;
				resetPlayerScores();
				if (!gotSpawnList)
					spawnStuff();
			}

			if (timeLeft <= 0)
				timeAtZero += Time.fixedDeltaTime;
			else
				timeAtZero = 0;

			// The fallback fires once, after timeLeft has stayed at or below zero for more than 2
			// s. For example, a client whose timeLeft was never set stays at 0, never sees
			// shouldPassLevel, and finishes through this path.
			bool isEmergencyOverride = (timeAtZero > 2f && !Moo_LevelPassed.isShowing && !didEmergencyOverride );
			// This is read before the decrement, so it is true only on the tick that crosses zero.
			// For example, 0.01 minus a 0.02 step is clamped to 0 and finishes the round; later
			// ticks start at 0 and no longer count.
			bool shouldPassLevel = timeLeft > 0;

			timeLeft -= Time.fixedDeltaTime;

			if (timeLeft <= 0 || isEmergencyOverride)
			{
				timeLeft = 0;

				if (shouldPassLevel || isEmergencyOverride)
				{
					if (isEmergencyOverride)
					{
						didEmergencyOverride = true;
						timeAtZero = 0f;
						Debug.Log("emergency override");
					}
					isFinished = true;
					MooHud.hideEverything();

					hideAllCoins();
					levelFinished();
					Debug.Log("Game_Scavenge finished");
				}
			}

			bool showingTotals = true;
			int numShowTime = 120;
			// During the first 9 s the banner alternates each second. With timeLeft in (119,120],
			// (117,118), (115,116), (113,114) or (111,112), it shows the collect prompt instead of
			// the totals.
			if (timeLeft > numShowTime-1
			 || (timeLeft > numShowTime-3 && timeLeft < numShowTime-2)
			 || (timeLeft > numShowTime-5 && timeLeft < 116)
			 || (timeLeft > numShowTime-7 && timeLeft < 114)
			 || (timeLeft > numShowTime-9 && timeLeft < 112))
				showingTotals = false;
			
			if (!isFinished && !Moo_LevelPassed.isShowing)
			{
				if (showingTotals)
				{
					ControlHandler.setLeftText(TT.green("#") + currentGame);
					ControlHandler.setMiddleText(TT.formatTime(timeLeft));
					ControlHandler.setRightText("x"+getPlayerScore(PhotonNetwork.player.ID));
				}
				else
				{
					ControlHandler.setLeftText(TT.green("Collect"));
					ControlHandler.setMiddleText(TT.green("ALL")+TT.yellow(" NO2"));
					ControlHandler.setRightText(TT.green("Cans!"));
				}
			}
		}
	}


	public static void levelFinished ()
	{
		Moo_LevelPassed.show();
	}

	/// <summary>
	/// This differs from resetLevel only in restarting the game number at 1. The seed is an int
	/// from 0 to 999.
	/// </summary>
	public static void resetValues()
	{
		isFinished = false;
		hasInitialisedClient = false;
		timeLeft = 0;
		randomSeed = Random.Range (0, 1000);
		currentGame = 1;
		lastInitialised = false;
		timeAtZero = 0f;
		didEmergencyOverride = false;
		resetPlayerScores();
		gotSpawnList = false;
	}
	
	public static void resetLevel()
	{
		isFinished = false;
		hasInitialisedClient = false;
		timeLeft = 0;
		randomSeed = Random.Range (0, 1000);
		currentGame ++;
		lastInitialised = false;
		timeAtZero = 0f;
		didEmergencyOverride = false;
		resetPlayerScores();
		gotSpawnList = false;
	}

	public static void clearCollected()
	{
		if (self != null)
			self.clearCoins();
	}

	public static void spawnStuff()
	{
		Debug.Log ("Spawning initial stuff for game ID " + currentGame + "rseed " + randomSeed);
		self.spawnCoins(randomSeed);
	}
	
	public static byte[] getCollectedCoinList()
	{
		if (self == null)
			return new byte[0];

		return self.collectedCoinList();
	}

	static void hideAllCoins()
	{
		Debug.Log("hiding all coins...");
		if (self == null)
			return;
		
		self.hideCoins();
	}

	/// <summary>
	/// Returns 0 when no scene instance exists. Otherwise the base class decides, given the current
	/// finish state and time left.
	/// </summary>
	public static int collectedCoin(int objectID, int ownerID, bool local=false)
	{
		if (self == null)
			return 0;
		
		return self.collectCoin(objectID, ownerID, local, isFinished, timeLeft);
	}
	
	public static void setPlayerScore(int inPlayer, int inScore)
	{
		setPlayerScore(inPlayer, inScore, isFinished, timeLeft);
	}
	
	public static void addPlayerScore(int inPlayer, int inScore)
	{
		addPlayerScore(inPlayer, inScore, isFinished, timeLeft);
	}
}
