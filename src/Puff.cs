using UnityEngine;

/// <summary>
/// Short-lived effect objects from the pool: dust puffs by surface, a wide puff, the restore
/// cloud, and flying copies of knocked pickups and cones. Each goes back to the pool after
/// lifeTime seconds.
/// </summary>
public class Puff : Poolable
{
	public float lifeTime = 1f;
	private float _endTime;
	
	void Update()
	{
		if (Time.time > _endTime)
			PoolManager.unMake(gameObject);
	}
	
	private static GameObject make(string inName, Vector3 inPosition, Quaternion inRotation, float inScale)
	{
		GameObject go = PoolManager.make(inName);
		if (go == null)
			return null;
		go.transform.position = inPosition;
		go.transform.rotation = inRotation;
		go.transform.localScale = Vector3.one * inScale;
		Puff puff = go.GetComponent<Puff>();
		if (puff == null)
			puff = go.AddComponent<Puff>();
		puff._endTime = Time.time + puff.lifeTime;
		return go;
	}
	
	/// <summary>
	/// The puff for the surface: puff_air, puff_ground, puff_road, puff_mud or puff_water.
	/// </summary>
	public static GameObject makePuff(Vector3 inPosition, Suspension.state inState, float inScale = 1f)
	{
		return make("puff_" + inState, inPosition, Quaternion.identity, inScale);
	}
	
	public static void makeManyPuffs(Vector3 inPosition)
	{
		for (int i = 0; i < 4; i++)
		{
			Vector3 offset = new Vector3(Random.value - 0.5f, Random.value * 0.5f, Random.value - 0.5f) * 2f;
			makePuff(inPosition + offset, Suspension.state.air, 1f);
		}
	}
	
	public static GameObject makePuffWide(Vector3 inPosition, Vector3 inForward)
	{
		return make("puff_wide", inPosition, Quaternion.LookRotation(inForward), 1f);
	}
	
	public static GameObject makePuffBus(Vector3 inPosition, Quaternion inRotation)
	{
		return make("puff_bus", inPosition, inRotation, 1f);
	}
	
	/// <summary>
	/// A copy of a taken pickup thrown away with inPush and spinning with inSpin, in its materials.
	/// </summary>
	public static GameObject makeCar(Vector3 inPosition, Vector3 inPush, Vector3 inSpin, Material[] inMaterials)
	{
		GameObject go = throwObject("puff_car", inPosition, inPush, inSpin);
		if (go != null && go.renderer != null && inMaterials != null)
			go.renderer.sharedMaterials = inMaterials;
		return go;
	}
	
	public static GameObject makeCone(Vector3 inPosition, Vector3 inPush, Vector3 inSpin)
	{
		return throwObject("puff_cone", inPosition, inPush, inSpin);
	}
	
	private static GameObject throwObject(string inName, Vector3 inPosition, Vector3 inPush, Vector3 inSpin)
	{
		GameObject go = make(inName, inPosition, Quaternion.identity, 1f);
		if (go != null && go.rigidbody != null)
		{
			go.rigidbody.velocity = inPush;
			go.rigidbody.angularVelocity = inSpin;
		}
		return go;
	}
}
