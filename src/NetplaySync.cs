/*
 * Smooths the rigidbody of copies this client does not own toward the last state another client
 * sent. updateRigidBodyValues stores each received position, rotation, velocities, ping and
 * arrival time; Update and FixedUpdate then call lerpRigidBody, per the two smoothing flags, only
 * while online and only for non-owned views. lerpRigidBody does nothing until the first packet,
 * then blends the current body with the packet, extrapolates by velocity over elapsed time plus
 * ping, and moves the body a fraction of the way.
 */
using UnityEngine;

public abstract class NetplaySync : Photon.MonoBehaviour
{ 
    /*You can sync up both at Update and FixedUpdate() but
    disabling both for optimisation*/
    public bool smoothingOnUpdate = false;
    public bool smoothingOnFixedUpdate = false;

    /// <summary>
    /// Last received state, written only by updateRigidBodyValues or by Start; zero and identity
    /// until then.
    /// </summary>
    Vector3 lastKnownPosition = Vector3.zero;
    Quaternion lastKnownRotation = Quaternion.identity;
    Vector3 lastKnownVelocity = Vector3.zero;
    Vector3 lastKnownAngularVelocity = Vector3.zero;

    int lastKnownPing = 0;

    /// <summary>
    /// -1 means no packet yet; lerpRigidBody returns early while it holds.
    /// </summary>
    float lastPacketTime = -1;

    /// <summary>
    /// Blend weights: packet 0.1, local body 0.9; the second is recomputed as one minus the first
    /// on each mixed lerp.
    /// </summary>
    float lastKnownPositionFactor = 0.1f;
    float calculatedPositionFactor = 0.9f;

    /// <summary>
    /// Each packet raises syncActualPositionFlag; the body snaps to the packet state once only if
    /// enableSyncActualPosition is also true.
    /// </summary>
    bool syncActualPositionFlag = false;
    bool enableSyncActualPosition = false;

    public bool useTestTransform = false;

    /* Recommended to be left to true
     * Toggle syncing the Rigid Body position such that
     * collisions with other RigidBodies can be computed locally,
     * rather than waiting for the next set of authoritative information to come in
     * 
     * Warning: setting this to false has not been tested and will probably not work
     */
    public bool useRigidBodyPosition = true;

    /* Recommended to be left to true
     * Toggles lerping the lerped location to a precomputed ground truth (via velocity extrapolation)
     * Which *hopefully* helps wihth remote correction and drift
     */
    public bool useMixedPositionSource = true;

    /*Getting this nice and small will maintain a smooth update rate
    * from the source, but don't let it make it too smooth or high or things 
    * will get messy*/
    public float positionSmoothingFactor = 0.1f;

    public float rotationSmoothingFactor = 1.0f;

    public float pingMultiplier = 0.04f;

    protected NetplaySync()
    {

    }

    public virtual void Awake()
    {
        if (PhotonNetwork.connected)
        {
            if (NetplayManager.Instance != null && NetplayManager.Instance.obnoxiousDebug)
            {
                Debug.Log("Object (Awake): " + gameObject.name + " isMine is not ready yet...");
            }
        }
    }
    // Use this for initialization
    public virtual void Start()
    { 
        if (PhotonNetwork.connected)
        {
            // Appends the local client's player ID, on owned and remote copies alike.
            gameObject.name += "_" + PhotonNetwork.player.ID.ToString();
            if (NetplayManager.Instance != null && NetplayManager.Instance.obnoxiousDebug)
            {
                if (photonView.isMine == true)
                {
                    Debug.Log("Local Object (OnStart): " + gameObject.name);
                }
                else
                {
                    Debug.Log("Remote Object (OnStart): " + gameObject.name);
                }
            }

            // Seeds the last-known state from the body only when Update smoothing is on; lerping
            // still waits for the first packet.
            if (smoothingOnUpdate == true)
            {
                if (rigidbody != null)
                {
                    lastKnownPosition = rigidbody.position;
                    lastKnownRotation = rigidbody.rotation;
                    lastKnownVelocity = rigidbody.velocity;
                    lastKnownAngularVelocity = rigidbody.angularVelocity;
                }
                else
                {
                    Debug.LogError("The following object has no rigidbody to smoothly lerp:");
                    Debug.LogError(gameObject);
                }
            }
        }   
    }

    public virtual void Update()
    {
        if (NetplayManager.onlineMode == false)
        {
            return;
        }


        // Only views this client does not own are smoothed.
        if (photonView.isMine == false)
        {
            if (smoothingOnUpdate == true)
            {
                lerpRigidBody();
            }
        }
    }

    public virtual void FixedUpdate()
    {
        if (NetplayManager.onlineMode == false)
        {
            return;
        } 

        if (photonView.isMine == false)
        {
            if (smoothingOnFixedUpdate == true)
            {
                lerpRigidBody();
            }
        }
    }

    void lerpRigidBody()
    {
        if (lastPacketTime == -1)
        {
            return;
        }

        // Sender ping plus local ping in ms, to seconds, then scaled: 80 + 60 ms gives 0.14 s,
        // times 0.04 is 0.0056 s.
        float totalPingS = lastKnownPing + PhotonNetwork.GetPing();
        totalPingS *= .001f;
        totalPingS *= pingMultiplier;

        if ((syncActualPositionFlag == true) && (enableSyncActualPosition == true))
        {
            if (useTestTransform == true)
            {
                Persistent.testTransform.rigidbody.MovePosition(lastKnownPosition);
                Persistent.testTransform.rigidbody.MoveRotation(lastKnownRotation);
            }
            else
            {
                rigidbody.MovePosition(lastKnownPosition);
                rigidbody.MoveRotation(lastKnownRotation);

                rigidbody.velocity = lastKnownVelocity;
                rigidbody.angularVelocity = lastKnownAngularVelocity;
            }

            // Cleared so the snap happens once per packet.
            syncActualPositionFlag = false;
        }

        float timeSinceLastPacket = Time.time - lastPacketTime;

        // Clamped to 0.001 to 5 s so the scaling below never uses zero or an unbounded gap.
        if (timeSinceLastPacket < 0.001)
        {
            timeSinceLastPacket = 0.001f;
        }

        if (timeSinceLastPacket > 5f)
        {
            timeSinceLastPacket = 5f;
        }

        Vector3 syncSource = lastKnownPosition;
        Vector3 syncVelocity = lastKnownVelocity;

        if (useRigidBodyPosition == true)
        {
            //Only ever update at the rate of the physics update to compensate for framerate
            syncSource = rigidbody.position; 

            syncVelocity = rigidbody.velocity;

            // Caps the gap at one physics step, 0.02 s with Unity's default, since the start point
            // is the body's current state.
            if (timeSinceLastPacket > Time.fixedDeltaTime)
            {
                timeSinceLastPacket = Time.fixedDeltaTime;
            }
        }
        
        if (useMixedPositionSource == true)
        {
            // With factor 0.1 a body at x 10 and a packet at x 20 give a source of 11; velocities
            // mix the same way.
            calculatedPositionFactor = 1-lastKnownPositionFactor;
            syncSource *= calculatedPositionFactor;
            syncSource += (lastKnownPosition * lastKnownPositionFactor);

            syncVelocity *= calculatedPositionFactor;
            syncVelocity += (lastKnownVelocity * lastKnownPositionFactor);
        }
        
        //Remove erroneous velocities
        Vector3 predictedOffset = syncVelocity * (timeSinceLastPacket) +
            syncVelocity * totalPingS;

        // Offsets longer than 1000 units, squared length above 1e6, are dropped.
        if (predictedOffset.sqrMagnitude > 1000000f)
        {
            predictedOffset = Vector3.zero;
        }

        Vector3 predictedPosition = syncSource + predictedOffset;

        // Moves gap times smoothing of the predicted offset: velocity 5, gap 0.02, ping 0.0056
        // gives offset 0.128, then 0.128 × 0.02 × 0.1 = 0.000256.
        Vector3 lerpedLocation = syncSource;

        //This may cause objects to overshoot the end location
        //However converging on the ground truth is also very important
        lerpedLocation += (predictedPosition - syncSource)
            * timeSinceLastPacket * positionSmoothingFactor;

        // Quaternion.Lerp clamps its fraction to 0 to 1; with gap 0.02 and factor 1 the rotation
        // moves 2% toward the packet's.
        Quaternion lerpedRotation =
            Quaternion.Lerp(rigidbody.rotation, lastKnownRotation, timeSinceLastPacket * rotationSmoothingFactor);

        if (useTestTransform == true)
        {
            // Drives the shared test transform instead, without the NaN check below.
            Persistent.testTransform.rigidbody.MovePosition(lerpedLocation);
            Persistent.testTransform.rigidbody.MoveRotation(lerpedRotation);


            Persistent.testTransform.rigidbody.velocity = lastKnownVelocity;
            Persistent.testTransform.rigidbody.angularVelocity = lastKnownAngularVelocity;
        }
        else
        {
            // Any NaN in position, velocities or rotation skips every write this frame, leaving
            // the body as the physics step left it.
            if (float.IsNaN(lerpedLocation.x) == false &&
                float.IsNaN(lerpedLocation.y) == false &&
                float.IsNaN(lerpedLocation.z) == false &&

                float.IsNaN(lastKnownVelocity.x) == false &&
                float.IsNaN(lastKnownVelocity.y) == false &&
                float.IsNaN(lastKnownVelocity.z) == false &&

                float.IsNaN(lastKnownAngularVelocity.x) == false &&
                float.IsNaN(lastKnownAngularVelocity.y) == false &&
                float.IsNaN(lastKnownAngularVelocity.z) == false &&

                float.IsNaN(lerpedRotation.x) == false &&
                float.IsNaN(lerpedRotation.y) == false &&
                float.IsNaN(lerpedRotation.z) == false &&
                float.IsNaN(lerpedRotation.w) == false)
            {
                rigidbody.MovePosition(lerpedLocation);
                rigidbody.MoveRotation(lerpedRotation);

                // Velocities are set straight from the packet, not blended.
                rigidbody.velocity = lastKnownVelocity;
                rigidbody.angularVelocity = lastKnownAngularVelocity;

                return;
            }
            else
            {
                Debug.Log("ERRORING!");
            }
           
        }
    }
    
    public void updateRigidBodyValues(Vector3 newPosition, Quaternion newRotation, Vector3 newVelocity, Vector3 newAngularVelocity, int newPing)
    {
        lastKnownPosition = newPosition;
        lastKnownRotation = newRotation;
        lastKnownVelocity = newVelocity;
        lastKnownAngularVelocity = newAngularVelocity;

        lastKnownPing = newPing;

        syncActualPositionFlag = true;

        // Resets the gap that lerpRigidBody measures from Time.time.
        lastPacketTime = Time.time;
    }
}
