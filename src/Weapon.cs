/*
 * Base for pooled weapons: each gets an integer ID on Awake, or lazily in getID, unless setID ran
 * first, and Start calls resetPoolable unless initialised is already set. Subclasses override
 * deploy, the effect hooks and getTypeID.
 */
using UnityEngine;

public class Weapon : Poolable
{
	[HideInInspector]
	public int myID;
	private bool idGenerated = false;
	public bool isLocalObject = false;
	public AudioSource m_AudioSource;
	protected bool initialised = false;

	public virtual void Awake () {
		if(!idGenerated)
			generateID();
	}

	public void generateID() {
		idGenerated = true;
		// Each half is 0..1058 from the clock plus 0..9998, so myID lies in 0..20112.
		int a = System.DateTime.UtcNow.Second + System.DateTime.UtcNow.Millisecond + Random.Range(0, 9999);
		int b = System.DateTime.UtcNow.Second + System.DateTime.UtcNow.Millisecond + Random.Range(0, 9999);
		myID = a + b;
	}
	public void setID(int inID) {
		idGenerated = true;
		myID = inID;
	}
	public int getID() {
		if(!idGenerated)
			generateID();
		return myID;
	}

	public virtual void deploy (Motorcycle_Controller inTarget, Motorcycle_Controller inLaunchedBy, bool inLocal) {
		isLocalObject = inLocal;
	}

	public virtual void Start() {
		if(!initialised)
			resetPoolable();
	}
	
	protected bool isNearPlayer() {
		return CObject.s_isNearPlayer(transform);
	}


	public virtual void performLocalEffects()
	{
	}

	public virtual void performHitEffects() {}

	public virtual void performPayloadNotify() {}

	/// <summary>
	/// Reaching the base version logs an error and breaks into the debugger.
	/// </summary>
	public virtual int getTypeID() {
		Debug.LogError("Code error, don't return this...");
		Debug.DebugBreak();
		return 0;
	}
}
