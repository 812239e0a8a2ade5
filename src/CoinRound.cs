using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the online coin rounds (Game_Scavenge, Game_Gather) share: the coins, which every client
/// spawns alike from a shared seed, and each player's score with the time it was reached. T is the
/// round itself, so each round keeps its own scores.
/// </summary>
public class CoinRound<T> : MonoBehaviour where T : CoinRound<T>
{
	public static Dictionary<int, int> playerScores = new Dictionary<int, int>();
	public static Dictionary<int, float> playerTimes = new Dictionary<int, float>();

	public GameObject spawnSource;
	public List<Transform> spawnList = new List<Transform>();
	public List<bool> collected      = new List<bool>();
	public List<bool> collectable    = new List<bool>();
	public List<GameObject> spawned  = new List<GameObject>();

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

	protected void clearCoins()
	{
		if (spawned != null)
		{
			for (int n=0; n<spawned.Count; n++)
			{
				GameObject.DestroyImmediate(spawned[n]);
			}
			collected   = new List<bool>();
			collectable = new List<bool>();
			spawned     = new List<GameObject>();
		}
	}

	/// <summary>
	/// All clients must agree on the seed and on the spawnList order, because networkID is the
	/// running index among spawned coins only. Every third spawn point gets the "NosCan5" prefab.
	/// </summary>
	protected void spawnCoins(int randomSeed)
	{
		clearCoins ();

		int shiftedVal = getShiftedInt(randomSeed);

		// unique IDs for network objects
		int curID = 0;
		
		for (int n=0; n<spawnList.Count; n++)
		{
			bool doSpawn = bitFromInt(shiftedVal, n);
			
			if (doSpawn)
			{
				GameObject newCoin = PoolManager.make(n%3==0 ? "NosCan5" : "NosCan");
				newCoin.name       += "["+n+"]";
				newCoin.GetComponent<CNetworkCoin>().networkID = curID;
				newCoin.transform.position = spawnList[n].transform.position + Vector3.up;
				
				collected.Add(false);
				collectable.Add(false);
				spawned.Add(newCoin);
				curID ++;
			}
		}
	}
	
	// returns a byte for each coin, 1/0 if it's collected
	protected byte[] collectedCoinList()
	{
		byte[] returnValue = new byte[spawned.Count];
		
		for (int n=0; n<spawned.Count; n++)
		{
			GameObject coin = spawned[n];
			if (coin != null)
			{
				CNetworkCoin coinComp = coin.GetComponent<CNetworkCoin>();
				if (coinComp!=null)
				{
					// The collected state is read from the "[collected]" tag that collectCoin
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

	protected void hideCoins()
	{
		if (spawned == null)
			return;
		
		if (spawned.Count==0)
			return;

		foreach (GameObject coin in spawned)
		{
			// Every entry must be a live object, because a destroyed coin throws here.
			hideCoin(coin);
		}
	}

	static void hideCoin(GameObject coin)
	{
		coin.collider.enabled = false;
		foreach (Transform t in coin.transform)
		{
			if (t.renderer)
			{
				t.renderer.enabled = false;
			}
		}
	}

	// returns the value of the coin, so somebody can increment their score if it's our coin
	protected int collectCoin(int objectID, int ownerID, bool local, bool isFinished, float timeLeft)
	{
		if (spawned == null)
			return 0;
		
		if (spawned.Count==0)
			return 0;

		// objectID is the networkID, which is the index into spawned. Out-of-range or destroyed
		// coins give 0.
		if (objectID < 0 || objectID >= spawned.Count)
			return 0;
		
		GameObject coin = spawned[objectID];
		if (coin == null)
			return 0;

		hideCoin(coin);
		
		// The name tag is appended on every call, so a repeat collect still returns the value
		// again.
		coin.name += "[collected]";

		int coinValue = coin.GetComponent<CNetworkCoin>().networkValue;
		// The score is added here only for local pickups. Remote callers use the returned value.
		if (local)
			addPlayerScore(ownerID, coinValue, isFinished, timeLeft);
		
		return coinValue;
	}
	
	/// <summary>
	/// Times are stored as seconds elapsed since the 120 s start, so lower means the score was
	/// reached sooner. A player's first recorded score gets 120, which ranks them last among
	/// players with the same score.
	/// </summary>
	protected static void setPlayerScore(int inPlayer, int inScore, bool isFinished, float timeLeft)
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
	
	protected static void addPlayerScore(int inPlayer, int inScore, bool isFinished, float timeLeft)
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
			float playerTime = getPlayerTime(playerID);
			
			Debug.Log(" I  " + playerID + " score " + score);
			
			Debug.Log("Name " + NetplayManager.getExternalName(playerID));
			Debug.Log("Score: " + score);
			Debug.Log("Time: " + playerTime);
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
