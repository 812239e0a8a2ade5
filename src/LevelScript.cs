using UnityEngine;

/// <summary>
/// Base for a level's own script, ticked each physics step while its level is loaded.
/// </summary>
public class LevelScript : MonoBehaviour
{
	public static LevelScript current;
	
	void Awake()
	{
		current = this;
	}
	
	public virtual void levelTick()
	{
	}
	
	public static void fixedTick()
	{
		if (current != null)
			current.levelTick();
	}
	
	public static void clearMe()
	{
		current = null;
	}
}
