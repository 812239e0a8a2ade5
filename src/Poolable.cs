using UnityEngine;

/// <summary>
/// Base for objects that PoolManager hands out and takes back.
/// </summary>
public class Poolable : MonoBehaviour
{
	/// <summary>
	/// Called when the object goes back into the pool.
	/// </summary>
	public virtual void resetPoolable()
	{
	}
}
