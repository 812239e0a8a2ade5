using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Coin-gathering race for online rooms: the coins of a CoinRound are collected while racing, and
/// the master's countdown ends the scoring; the race's finish shows the ranking.
/// </summary>
public class Game_Gather : CoinRound<Game_Gather>
{
	public static Game_Gather self = null; 

	void Start()
	{
		self = this;
	}
	
	void Update()
	{
		
	}
	
	public static int currentGame = 0;

	public static float timeLeft = 0;
	
	private static bool isFinished = false;
	
	public static bool hasInitialised = false;
	
	public static int randomSeed = 0;
	
	public static bool reconnecting = false;
	
	public static bool gotSpawnList = false;
	
	/// <summary>
	/// A room must define both isGather and isScavenger keys. Only the isGather value decides
	/// whether this mode is active. It stays active once the race is finished, so the win screen
	/// ranks the round and every client's stream keeps the round's fields.
	/// </summary>
	public static bool active
	{
		get
		{
			if(!NetplayManager.onlineMode)
			{
				return false;
			}
			if(!PhotonNetwork.connected)
			{
				return false;	
			}
			if(PhotonNetwork.room == null)
			{
				return false;
			}
			
			if(!PhotonNetwork.room.customProperties.ContainsKey("isGather"))
			{
				return false;
			}
			if(!PhotonNetwork.room.customProperties.ContainsKey("isScavenger"))
			{
				return false;
			}
			
			
			return (bool)PhotonNetwork.room.customProperties["isGather"];
		}
	}
		
	public static bool finished
	{ 
		get {
			return active && isFinished; 
		}
		
	}

	
	
	/// <summary>
	/// The timer counts only once a positive timeLeft has been seen. isFinished is set only when
	/// timeLeft crosses from above zero down to zero. A timer that starts at zero never finishes
	/// the round.
	/// </summary>
	public static void fixedTick()
	{
		if(!hasInitialised)
		{
			if(timeLeft > 0)
			{
				hasInitialised = true;
			}
		}
		
		if(!isFinished)
		{
			if(active)
			{
				if(hasInitialised)
				{
					bool hadTimeLeft = (timeLeft > 0);
					timeLeft -= Time.fixedDeltaTime;
					if(timeLeft < 0)
					{
						timeLeft = 0;
						if(hadTimeLeft)
						{
							isFinished = true;
							Debug.Log ("Game_Gather finished");
						}
					}
				}
			}
		}
			
	}
	
	public static int collectedCoin(int objectID, int ownerID, bool local = false)
	{
		if (self == null)
			return 0;
		
		return self.collectCoin(objectID, ownerID, local, isFinished, timeLeft);
	}
	
	/// <summary>
	/// The first call of a round starts it: the master sets the time, and everyone spawns the coins
	/// from the round's seed.
	/// </summary>
	public static void doInit()
	{
		if(!isFinished && !hasInitialised)
		{
			hasInitialised = true;
			if(PhotonNetwork.isMasterClient)
			{
				timeLeft = 120F;
			}
			spawnStuff();
		}
	}
	
	/// <summary>
	/// A fresh session: the game number restarts at 1.
	/// </summary>
	public static void resetValues()
	{
		resetRound();
		currentGame = 1;
	}
	
	/// <summary>
	/// The next round: the race ended with the last one, so the level loads again, keeping the
	/// round's values online. Messages wait for the new car, as on joining, so the round starts
	/// in the loaded level.
	/// </summary>
	public static void resetLevel()
	{
		resetRound();
		currentGame ++;
		PhotonNetwork.isMessageQueueRunning = false;
		LevelManager.LoadLevel(LevelManager.currentLevelID);
	}
	
	static void resetRound()
	{
		isFinished = false;
		hasInitialised = false;
		timeLeft = 0;
		randomSeed = Random.Range(0, 1000);
		resetPlayerScores();
		gotSpawnList = false;
	}
	
	public static void spawnStuff()
	{
		self.spawnCoins(randomSeed);
	}
	
	public static void setPlayerScore(int inID, int inScore)
	{
		setPlayerScore(inID, inScore, isFinished, timeLeft);
	}
	
	public static void addPlayerScore(int inPlayer, int inScore)
	{
		addPlayerScore(inPlayer, inScore, isFinished, timeLeft);
	}
	
	public static void clearCollected()
	{
		if(self != null)
			self.clearCoins();
	}
	
	public static byte[] getCollectedCoinList()
	{
		if(self == null)
			return new byte[0];
		
		return self.collectedCoinList();
	}
}
