using UnityEngine;

/// <summary>
/// Base for objects that PoolManager hands out and takes back.
/// </summary>
public class Poolable : MonoBehaviour
{
	/// <summary>
	/// Called when the pool hands the object out again.
	/// </summary>
	public virtual void resetPoolable()
	{
	}
}
