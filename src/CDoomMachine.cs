/*
 * Spins a rigidbody at a set angular velocity on each Tick, plays a random smash clip on
 * collisions and a ding on trigger entry, and moves back to its start position on reset.
 */
using UnityEngine;

public class CDoomMachine : CObject {
    Rigidbody mRigidbody;
    public float spinForce = 1000.0f;
    public Vector3 spinAxis = Vector3.up;
	
	float lastTime = -1.0f;
	
    // Use this for initialization
    public override void Start() {
        base.Start();

        mRigidbody = rigidbody;
    }

     void OnCollisionEnter(Collision inCol)
    {
        SoundHandler.playClip(Random.value > 0.5f ? SoundHandler.self.clip_Smashed_1 : SoundHandler.self.clip_Smashed_2);
    }

    void OnTriggerEnter(Collider obj)
    {
        if(Time.time > lastTime)
        {
            SoundHandler.playClip(SoundHandler.self.clip_Ding);
            // Throttles the ding, so further trigger entries within 0.6 seconds stay silent.
            lastTime = Time.time + 0.6f;
        }
    }

    // Update is called once per frame
    public override void Tick()
    {
        base.Tick();
        // Setting angularVelocity directly each tick overrides any spin that collisions add.
        mRigidbody.angularVelocity = spinAxis * spinForce;
    }

    public override void ResetObject()
    {
        base.ResetObject();
        this.transform.position = _startPos;
    }
}
