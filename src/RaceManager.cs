using UnityEngine;

/// <summary>
/// Race standings. Competitor 0 is the player; positions count from 0 (first) and are ordered by
/// the distance each car last reported.
/// </summary>
public class RaceManager
{
	public const int maxCompetitors = 6;
	
	private static int[] _characters = new int[maxCompetitors];
	private static float[] _distances = new float[maxCompetitors];
	private static int[] _positions = new int[maxCompetitors];
	private static bool[] _racing = new bool[maxCompetitors];
	
	public static bool aiHidden;
	
	/// <summary>
	/// Clears the standings. The player keeps the vehicle last chosen.
	/// </summary>
	public static void resetEverything()
	{
		for (int i = 0; i < maxCompetitors; i++)
		{
			_characters[i] = i;
			_distances[i] = 0;
			_positions[i] = i;
			_racing[i] = false;
		}
		_characters[0] = LevelManager.selectedAirplaneId;
	}
	
	public static void setPlayerCharacter(int inID)
	{
		LevelManager.selectedAirplaneId = inID;
		_characters[0] = inID;
	}
	
	/// <summary>
	/// The player's vehicle starts its race over.
	/// </summary>
	public static void resetVehicle()
	{
		_distances[0] = 0;
		_racing[0] = false;
		recalculatePositions();
	}
	
	public static int getCharacterForCompetitor(int inID)
	{
		return _characters[inID];
	}
	
	public static int getPositionForCompetitor(int inID)
	{
		return _positions[inID];
	}
	
	public static void registerDistanceForCompetitor(int inID, float inDistance)
	{
		_distances[inID] = inDistance;
		_racing[inID] = true;
	}
	
	/// <summary>
	/// Racing competitors come first, furthest ahead first; ties keep the lower ID ahead.
	/// </summary>
	public static void recalculatePositions()
	{
		for (int i = 0; i < maxCompetitors; i++)
		{
			int pos = 0;
			for (int j = 0; j < maxCompetitors; j++)
			{
				if (j == i)
					continue;
				if (_racing[j] != _racing[i])
				{
					if (_racing[j])
						pos++;
				}
				else if (_distances[j] > _distances[i] || (_distances[j] == _distances[i] && j < i))
				{
					pos++;
				}
			}
			_positions[i] = pos;
		}
	}
	
	/// <summary>
	/// Saved as "ai_hidden", which Persistent reads back on the next start.
	/// </summary>
	public static void hideAI(bool inVal)
	{
		aiHidden = inVal;
		PlayerPrefs.SetInt("ai_hidden", inVal ? 1 : 0);
	}
}
