using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Coin-collecting round for online rooms. Every client spawns the same coins from a shared seed,
/// and a 120 second countdown ends the round.
/// </summary>
public class Game_Scavenge : MonoBehaviour
{
	public static bool active
	{
		get
		{
			// This is only true while a level is playing online in a connected room whose
			// properties hold both "isGather" and "isScavenger". The result is the value of
			// "isScavenger".
			if (!LevelManager.playing) return false;
			if (!NetplayManager.onlineMode) return false;
			if (!PhotonNetwork.connected) return false;
			if (PhotonNetwork.room == null) return false;
			if (!PhotonNetwork.room.customProperties.ContainsKey("isGather")) return false;
			if (!PhotonNetwork.room.customProperties.ContainsKey("isScavenger")) return false;
			bool wasGather = (bool)PhotonNetwork.room.customProperties["isScavenger"];
			return wasGather;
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

	public static Dictionary<int, int> playerScores = new Dictionary<int, int>();
	public static Dictionary<int, float> playerTimes = new Dictionary<int, float>();

	public GameObject spawnSource;
	public List<Transform> spawnList = new List<Transform>();
	public List<bool> collected      = new List<bool>();
	public List<bool> collectable    = new List<bool>();
	public List<GameObject> spawned  = new List<GameObject>();

	public static Game_Scavenge self;
	
	/// <summary>
	/// This rotates the fixed 32-bit pattern left numShifts times, and the top bit wraps into bit
	/// 0. The same seed gives the same pattern on every client, so spawns match.
	/// </summary>
	public static int getShiftedInt(int numShifts)
	{
		uint oldVal = 2840830812;
		int testVal = (int)oldVal; // this is the bit combination that always seemed fun, and happens to have exactly 16 ones
		for (int n=0; n<numShifts; n++)
		{
			// The top bit has to be read before the shift, because the shift drops it.
			bool isSet = ((testVal & int.MinValue) != 0 ? true : false);
			testVal = testVal << 1;
			if (isSet)
				testVal |= 1;
		}
		return testVal;
	}
	
	public static bool bitFromInt(int inVal, int inBit)
	{
		// inBit 33 wraps to bit 1, so spawn points past 31 repeat the mask of the earlier points.
		int bitShift = ((byte)(inBit % 32)); // get the low 5 bits of the wave
		int bitVal = inVal & (1 << bitShift); // shift the bit to that position
		return bitVal != 0;  // if we've got a non-zero value, we've got our bit
	}
	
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
		// The client-initialised flag means a second call in the same round does nothing. Only the
		// master client sets timeLeft, so other clients start at 0 until a value arrives from
		// elsewhere.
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

		// Spawn points are gathered only if the round is already active when Start runs. Otherwise
		// spawnList stays empty and nothing spawns.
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

		// With no other players and no initialisation yet, the HUD shows a waiting message in
		// place of the timer.
		if (PhotonNetwork.otherPlayers.Length == 0 && !hasInitialisedClient)
		{
			ControlHandler.setLeftText(TT.green("#")+currentGame);
			ControlHandler.setMiddleText("Waiting for other players...");
			ControlHandler.setRightText("x0");
		}

		if (!isFinished && hasInitialisedClient && active)
		{
			// This runs once after each init or reset. It clears the scores and spawns coins
			// unless a spawn list has already been received.
			if (!lastInitialised)
			{
				lastInitialised = true;
				resetPlayerScores();
				if (!gotSpawnList)
					spawnStuff();
			}

			// timeAtZero adds up how long the timer has sat at or below zero. After more than 2
			// seconds with no pass screen, the round is forced to finish, but only once per round.
			if (timeLeft <= 0)
				timeAtZero += Time.fixedDeltaTime;
			else
				timeAtZero = 0;

			bool isEmergencyOverride = (timeAtZero > 2f && !Moo_LevelPassed.isShowing && !didEmergencyOverride );
			// This is read before the decrement, so the normal finish fires only on the tick where
			// the timer crosses zero. A client whose timer starts at 0 can end the round only
			// through the override.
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
			// During the first 9 seconds, roughly 120 down to 111, the HUD alternates with the
			// "Collect ALL NO2 Cans!" banner on one-second intervals. The totals show during
			// 119-118, 117-116, 115-114, 113-112, and from 111 onward.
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
	/// This is for a fresh session, so the game number restarts at 1. resetLevel below is the same
	/// but increments the game number.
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
		if (self.spawned != null)
		{
			for (int n=0; n<self.spawned.Count; n++)
			{
				GameObject.DestroyImmediate(self.spawned[n]);
			}
			self.collected   = new List<bool>();
			self.collectable = new List<bool>();
			self.spawned     = new List<GameObject>();
		}
	}

	/// <summary>
	/// All clients must agree on the seed and on the spawnList order, because networkID is the
	/// running index among spawned coins only. Every third spawn point gets the "NosCan5" prefab.
	/// </summary>
	public static void spawnStuff()
	{
		Debug.Log ("Spawning initial stuff for game ID " + currentGame + "rseed " + randomSeed);
		clearCollected ();

		int shiftedVal = getShiftedInt(randomSeed);

		// unique IDs for network objects
		int curID = 0;
		
		// self must already be set by Start, or this throws.
		for (int n=0; n<self.spawnList.Count; n++)
		{
			bool doSpawn = bitFromInt(shiftedVal, n);
			
			if (doSpawn)
			{
				GameObject newCoin = PoolManager.make(n%3==0 ? "NosCan5" : "NosCan");
				newCoin.name       += "["+n+"]";
				newCoin.GetComponent<CNetworkCoin>().networkID = curID;
				newCoin.transform.position = self.spawnList[n].transform.position + Vector3.up;
				
				self.collected.Add(false);
				self.collectable.Add(false);
				self.spawned.Add(newCoin);
				curID ++;
			}
		}
	}
	
	// returns a byte for each coin, 1/0 if it's collected
	public static byte[] getCollectedCoinList()
	{
		if (self == null)
			return new byte[0];

		byte[] returnValue = new byte[self.spawned.Count];
		
		for (int n=0; n<self.spawned.Count; n++)
		{
			GameObject coin = self.spawned[n];
			if (coin != null)
			{
				CNetworkCoin coinComp = coin.GetComponent<CNetworkCoin>();
				if (coinComp!=null)
				{
					// The collected state is read from the "[collected]" tag that collectedCoin
					// appends to the object name.
					returnValue[n] = coinComp.name.IndexOf("[collected]") >= 0 ? (byte)1 : (byte)0;
				}
				else
					returnValue[n] = 0;
			}
			else
				returnValue[n] = 0;
		}
		return returnValue;
	}

	static void hideAllCoins()
	{
		Debug.Log("hiding all coins...");
		if (self == null)
			return;
		
		if (self.spawned == null)
			return;
		
		if (self.spawned.Count==0)
			return;

		foreach (GameObject coin in self.spawned)
		{
			// Every entry must be a live object, because a destroyed coin throws here.
			coin.collider.enabled = false;
			foreach (Transform t in coin.transform)
			{
			if (t.renderer)
			{
				t.renderer.enabled = false;
			}
			}
		}
	}

	// returns the value of the coin, so somebody can increment their score if it's our coin
	public static int collectedCoin(int objectID, int ownerID, bool local=false)
	{
		if (self == null)
			return 0;
		
		if (self.spawned == null)
			return 0;
		
		if (self.spawned.Count==0)
			return 0;

		// objectID is the networkID, which is the index into spawned. Out-of-range or destroyed
		// coins give 0.
		if (objectID < 0 || objectID >= self.spawned.Count)
			return 0;
		
		GameObject coin = self.spawned[objectID];
		if (coin == null)
			return 0;

		coin.collider.enabled = false;
		foreach (Transform t in coin.transform)
		{
		if (t.renderer)
		{
			t.renderer.enabled = false;
		}
		}
		
		// The name tag is appended on every call, so a repeat collect still returns the value
		// again.
		coin.name += "[collected]";

		int inval = coin.GetComponent<CNetworkCoin>().networkValue;
		// The score is added here only for local pickups. Remote callers use the returned value.
		if (local)
			addPlayerScore(ownerID, inval);
		
		return inval;
	}
	
	/// <summary>
	/// Times are stored as seconds elapsed since the 120 s start, so lower means the score was
	/// reached sooner. A player's first recorded score gets 120, which ranks them last among
	/// players with the same score.
	/// </summary>
	public static void setPlayerSocre(int inPlayer, int inScore)
	{
		if (isFinished)
			return;
		
		// first time we've scored - set time, assuming zero seconds has elapsed (0 seconds because we don't know when we joined; and if they already had time, we should set it)
		if (!playerTimes.ContainsKey(inPlayer))
		{
			playerTimes[inPlayer] = 120; // timeLeft countdown stuff, 120 to zero. as we'll average, we force zero to be start.
		}
		else // player time is kinda based on when the score change happens; yes, it's kind of hacky for score tie breaks
		{
			int oldScore = getPlayerScore(inPlayer);
			if (oldScore != inScore)
			{
				playerTimes[inPlayer] = 120 - timeLeft;
			}
		}
		
		
		playerScores[inPlayer] = inScore;
	}
	
	public static void resetPlayerScores()
	{
		playerScores = new Dictionary<int, int>();
		playerTimes = new Dictionary<int, float>();
	}
	
	public static void addPlayerScore(int inPlayer, int inScore)
	{
		if (isFinished)
			return;
		
		playerScores[inPlayer] = inScore + getPlayerScore(inPlayer);
		// Example: a pickup with 45 s left records 75.
		playerTimes[inPlayer]  = 120 - timeLeft; // counting to zero
	}
	
	public static void resetPlayerScore(int inPlayer)
	{
		if (playerScores.ContainsKey(inPlayer))
		{
			playerScores[inPlayer] = 0;
			playerTimes[inPlayer] = 120; // not started!
		}
	}
	
	public static int getPlayerScore(int inPlayer)
	{
		if (playerScores.ContainsKey(inPlayer))
			return playerScores[inPlayer];
		
		return 0;
	}
	public static float getPlayerTime(int inPlayer)
	{
		if (!playerTimes.ContainsKey(inPlayer))
			return 120; // not started!
		
		return playerTimes[inPlayer];
	}
	
	public static void dumpPlayerScores()
	{
		foreach (int playerID in playerScores.Keys)
		{
			int score     = playerScores[playerID];
			float imeTek = getPlayerTime(playerID);
			
			Debug.Log(" I  " + playerID + " score " + score);
			
			Debug.Log("Name " + NetplayManager.getExternalName(playerID));
			Debug.Log("Score: " + score);
			Debug.Log("Time: " + imeTek);
		}
	}
	
	/// <summary>
	/// Backward bubble passes, best score first. Ties are broken by the lower recorded time.
	/// </summary>
	public static List<KeyValuePair<int,int> > sortedScores()
	{
		List<KeyValuePair<int, int> > sortedOut = new List<KeyValuePair<int, int> >();
		
		foreach(KeyValuePair<int, int> kvPair in playerScores)
		{
			sortedOut.Add(kvPair);
		}
		
		for (int pass=0; pass<sortedOut.Count; pass++)
		for (int n=sortedOut.Count-1; n>0; n--)
		{
			KeyValuePair<int, int> curP = sortedOut[n];
			KeyValuePair<int, int> lstP = sortedOut[n-1];
			
			if (curP.Value > lstP.Value)
			{
				sortedOut[n] = lstP;
				sortedOut[n-1] = curP;
			}
			else if (curP.Value == lstP.Value)
			{
				float timeP1 = getPlayerTime(curP.Key);
				float timeP2 = getPlayerTime(lstP.Key);
				
				if (timeP1 < timeP2) // lower time (aka we were faster) should move up
				{
					sortedOut[n] = lstP;
					sortedOut[n-1] = curP;
				}
			}
		}
		
		return sortedOut;
	}
}
