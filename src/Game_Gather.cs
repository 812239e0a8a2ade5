using UnityEngine;
using System.Collections.Generic;

public class Game_Gather : MonoBehaviour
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
	/// whether this mode is active.
	/// </summary>
	public static bool active
	{
		get
		{
			if(!LevelManager.playing)
			{
				return false;
			}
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
			
			
			bool isg = (bool)PhotonNetwork.room.customProperties["isGather"];
			
			return isg;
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
					// The name is reversed: this is true while time still remained before the
					// tick.
					bool atEnd = (timeLeft > 0);
					timeLeft -= Time.fixedDeltaTime;
					if(timeLeft < 0)
					{
						timeLeft = 0;
						if(atEnd)
						{
							isFinished = true;
							Debug.Log ("Game_Gather finished");
						}
					}
				}
			}
		}
			
	}
	
	public static int collectedCoin(int inVal, int ownerID, bool local = false)
	{
		return 0;
	}
	
	public static void doInit()
	{
		
	}
	
	public static void resetValues()
	{

	}
	
	public static void resetLevel()
	{

	}
	
	public static void spawnStuff()
	{

	}

	public static void resetPlayerScores()
	{
		
	}
	
	public static void addPlayerScore(int inPlayer, int inScore)
	{
	}
	
	public static void resetPlayerScore(int inPlayer)
	{
	
	}
	
	public static void dumpPlayerScores()
	{
	
	}
	
	public static int getPlayerScore(int inID)
	{
		return 0;
	}
	
	public static void setPlayerSocre(int inID, int inScore)
	{
		
	}
	
	public static void clearCollected()
	{
		
	}
	
	public static float getPlayerTime(int inPlayer)
	{
		return 0;
	}

	public static List<KeyValuePair<int, int>> sortedScores()
	{
		return new List<KeyValuePair<int, int>>();
	}
	
	public static byte[] getCollectedCoinList()
	{
		return new byte[]{};
	}


}
