/*
 * Keeps unused objects by Resources name so make can hand one back instead of loading and
 * instantiating again. make takes the last free entry, skips destroyed ones, resets it through
 * Poolable and activates it. unMake files an object under the name it was made from, or its
 * current name otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reuses objects made from Resources by name: unMake deactivates one and keeps it for the next
/// make of the same name, which resets it before handing it out again.
/// </summary>
public class PoolManager
{
	private static Dictionary<string, List<GameObject>> _free = new Dictionary<string, List<GameObject>>();
	/// <summary>
	/// Lets unMake find the Resources name even if the object was renamed after make.
	/// </summary>
	private static Dictionary<GameObject, string> _madeFrom = new Dictionary<GameObject, string>();
	
	public static void init()
	{
		_free.Clear();
		_madeFrom.Clear();
	}
	
	public static GameObject make(string inName)
	{
		List<GameObject> free;
		if (_free.TryGetValue(inName, out free))
		{
			// Destroyed objects still in the list compare equal to null, so they are dropped here
			// instead of handed out.
			while (free.Count > 0)
			{
				GameObject pooled = free[free.Count - 1];
				free.RemoveAt(free.Count - 1);
				if (pooled != null)
				{
					Poolable poolable = pooled.GetComponent<Poolable>();
					if (poolable != null)
						poolable.resetPoolable();
					pooled.SetActive(true);
					return pooled;
				}
			}
		}
		
		Object res = Resources.Load(inName, typeof(GameObject));
		if (res == null)
		{
			Debug.LogError("PoolManager: no resource " + inName);
			return null;
		}
		GameObject go = (GameObject)Object.Instantiate(res);
		go.name = inName;
		_madeFrom[go] = inName;
		return go;
	}
	
	public static void unMake(GameObject inObject)
	{
		if (inObject == null)
			return;
		string key;
		if (!_madeFrom.TryGetValue(inObject, out key))
		{
			key = inObject.name;
			_madeFrom[inObject] = key;
		}
		List<GameObject> free;
		if (!_free.TryGetValue(key, out free))
		{
			free = new List<GameObject>();
			_free[key] = free;
		}
		// A second unMake of the same object would otherwise let two makes hand it out.
		if (free.Contains(inObject))
			return;
		
		// Unparenting keeps a waiting object from being moved or destroyed along with its old
		// parent.
		inObject.transform.parent = null;
		inObject.SetActive(false);
		free.Add(inObject);
	}
}
