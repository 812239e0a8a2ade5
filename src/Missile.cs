/*
 * Runs one pooled projectile that either homes in on a target or, when isCannon is set, flies
 * straight as a cannon shot. deploy hands off to launch, which detaches the object, turns on
 * physics and the trail, and for cannons aims from the launcher's spawn point. Once launched,
 * Update drives the flight and calls asplode on timeout, and OnTriggerEnter calls it on contact
 * with another motorcycle. asplode chooses effects from the online mode, local ownership and
 * whether the target is the player vehicle, then always returns the object to the pool.
 * resetPoolable restores the inert state before reuse.
 */
using UnityEngine;

public class Missile : Weapon
{
    public bool isCannon;
    private float _startTime;
    private stateType _currentState;
    private Motorcycle_Controller _launchedBy;
    private Motorcycle_Controller _currentTarget;

    /// <summary>
    /// While true, Update and OnTriggerEnter do nothing; only launch clears it, and asplode and
    /// resetPoolable set it again.
    /// </summary>
    public bool isDummy = true;

    private float defaultTimeoutTime = 4.444f;
    /// <summary>
    /// Seconds from launch until self-destruct: 4.444 for local copies, 6.444 for remote ones.
    /// </summary>
    private float timeoutTime = 4.444f;

    private enum stateType
    {
        ready,
        flying,
        exploding,
        finished
    }

    public Missile()
    {
    }

    public override void resetPoolable()
    {
        base.resetPoolable();
        isDummy = true;
        _startTime = 0f;
        _currentState = stateType.ready;
        _currentTarget = null;
        _launchedBy = null;
        // Kinematic while pooled, so physics cannot move it before launch turns it dynamic.
        rigidbody.isKinematic = true;
        timeoutTime = defaultTimeoutTime;
        GetComponent<TrailRenderer>().enabled = false;
    }

    public override void deploy(Motorcycle_Controller inTarget, Motorcycle_Controller inLaunchedBy, bool isLocal)
    {
        base.deploy(inTarget, inLaunchedBy, isLocal);
        launch(inTarget, inLaunchedBy);
    }

    public void launch(Motorcycle_Controller inTarget, Motorcycle_Controller inLaunchedBy)
    {
        // An uninitialised object is reset first so every field starts from its pooled defaults.
        if (!initialised)
        {
            resetPoolable();
        }
        renderer.enabled = true;
        Puff.makeManyPuffs(transform.position);
        isDummy = false;
        _currentTarget = inTarget;

        _currentState = stateType.flying;
        _startTime = Time.time;
        _launchedBy = inLaunchedBy;

        // Detaching lets the missile move in world space, independent of whatever held it.
        transform.parent = null;
        rigidbody.isKinematic = false;
        rigidbody.angularVelocity = Vector3.zero;
        // Clearing both velocities stops motion left over from earlier use carrying into this
        // flight.
        rigidbody.velocity = Vector3.zero;

        if (!isLocalObject)
        {
            timeoutTime = defaultTimeoutTime + 2; // remote objects last 2 seconds longer than local objects.
        }

        GetComponent<TrailRenderer>().enabled = true;

        if (inTarget != null)
        {
            if (isCannon)
            {
                // Only cannons with a target are repositioned, and they aim 2 units above the
                // target's origin.
                transform.position = _launchedBy.weapon_spawn_point.transform.position;

                if (_currentTarget != null)
                {
                    transform.LookAt(_currentTarget.transform.position + Vector3.up * 2);
                }
                if (inLaunchedBy.isPlayerVehicle)
                {
                    CameraFollow2D.shake(0.240f, 0.5f, false);
                }
            }
        }

        // Runs last so the broadcast position and rotation are the final ones.
        performSpawnNotify();
    }

    private void Update()
    {
        if (!isDummy)
        {
            if (_currentState == stateType.flying)
            {
                float elapsed = Time.time - _startTime;

                // Homing starts only after 0.5 seconds, so the missile first flies out along its
                // launch heading.
                bool startLock = elapsed > 0.5f;

                if (isCannon)
                {
                    // Cannon speed is forced to 74 for the first 0.2 seconds only; after that the
                    // rigidbody moves without further velocity writes.
                    if (elapsed < 0.2f)
                    {
                        rigidbody.velocity = transform.forward * 74.0f;
                    }
                }
                else
                {
                    if (_currentTarget != null && startLock)
                    {
                        // Lerp factor 3.4*deltaTime turns the missile part way each frame; at 60
                        // fps that is about 0.057 of the remaining angle.
                        Quaternion targetRotation = Quaternion.LookRotation(_currentTarget.transform.position -
                                                                            transform.position);
                        transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation,
                            3.4f*Time.deltaTime);
                    }

                    if (elapsed < 0.1f)
                    {
                        // For the first 0.1 seconds the missile matches the launcher's speed, then
                        // it holds a constant 44.
                        rigidbody.velocity = transform.forward*_launchedBy.body.velocity.magnitude;
                    }
                    else
                    {
                        rigidbody.velocity = transform.forward*44.0f;
                    }

                    rigidbody.AddForce(Vector3.up, ForceMode.Acceleration);
                }

                // On timeout, asplode(true) skips all target effects and only frees the object.
                if (elapsed > timeoutTime)
                {
                    asplode(true);
                    Puff.makePuff(transform.position, Suspension.state.air, 1);
                }
            }
        }
    }

    public void asplode(bool ignoreTarget = false)
    {
        // Set first so no further Update or trigger call acts on this missile.
        isDummy = true;
        if (_currentState == stateType.flying)
        {
            _currentState = stateType.exploding;
        }

        // The exploding state is overwritten at once, so the missile always ends in finished.
        _currentState = stateType.finished;

        if (_currentTarget != null)
        {
            if (!ignoreTarget)
            {
                bool targetIsPlayer = _currentTarget.isPlayerVehicle;

                // Offline, hit effects play only when the target is the player; online, only when
                // it is not. An AI target hit offline gets none.
                bool localHit = (!NetplayManager.onlineMode && _currentTarget.isPlayerVehicle) || NetplayManager.onlineMode && !targetIsPlayer;
                bool sameDevice = !NetplayManager.onlineMode;
                // Only the owning device sends the payload message online, and only for a
                // non-player target.
                bool notifyPayload = NetplayManager.onlineMode && isLocalObject && !targetIsPlayer;

                if (localHit)
                {
                    performHitEffects();
                }
                if (sameDevice)
                {
                    performLocalEffects();
                }
                if (notifyPayload)
                {
                    performPayloadNotify();
                }
            }
        }

        // The object goes back to the pool whether or not any effects ran.
        removeThreat();
    }

    public override void performHitEffects()
    {
        base.performHitEffects();

        _currentTarget.killVelocity();
        Puff.makePuffWide(_currentTarget.transform.position, _currentTarget.transform.forward);

        // The impact sound plays only when isNearPlayer is true.
        if (isNearPlayer())
        {
            _currentTarget.source_weapon.clip = SoundHandler.self.clip_Cannon;
            _currentTarget.source_weapon.Play();
        }
    }

    public override void performLocalEffects()
    {
        base.performLocalEffects();

        CameraFollow2D.shake(0.24f, 1.0f, false);
        _currentTarget.weaponSpinoutTime = 1.4f;
    }

    public void performSpawnNotify()
    {
        // Sent only by the online owner, and only when both cars have network views, so an
        // untargeted missile sends no spawn message.
        if (NetplayManager.onlineMode && isLocalObject && _launchedBy != null && _launchedBy.myPhotonView != null)
        {
            if (_currentTarget != null && _currentTarget.myPhotonView != null)
            {
                CarSync carSync = _launchedBy.myCarSync;

                // Photon view IDs name both cars across the network.
                int owner = _launchedBy.GetComponent<PhotonView>().viewID;
                int target = _currentTarget.GetComponent<PhotonView>().viewID;

                carSync.localWeaponSpawned(getTypeID(), transform.position, transform.rotation, defaultTimeoutTime, target, owner, getID()); ;
            }
        }
    }

    public override void performPayloadNotify()
    {
        base.performPayloadNotify();
        if (_currentTarget != null && _launchedBy != null)
        {
            CarSync carSync = _launchedBy.myCarSync;
            int target = _currentTarget.GetComponent<PhotonView>().viewID;
            carSync.localWeaponPayload(target);
        }
    }

    public override int getTypeID()
    {
        // Type IDs: cannon 1, missile 0; Stopper uses 2 and 4.
        if (isCannon)
        {
            return 1;
        }
        return 0;
    }

    public void removeThreat()
    {
        PoolManager.unMake(gameObject);
    }

    private void OnTriggerEnter(Collider obj)
    {
        // Without a target, contact is ignored and the missile can end only by timeout.
        if (!isDummy && _currentTarget != null)
        {
            if (obj.gameObject != null && obj.gameObject.transform.parent != null)
            {
                // The motorcycle controller is looked up on the hit collider's parent object.
                Motorcycle_Controller target = obj.gameObject.transform.parent.gameObject.GetComponent<Motorcycle_Controller>();
                if (target != null && target != _launchedBy)
                {
                    // Whichever motorcycle is touched becomes the target, even if it is not the
                    // one aimed at.
                    _currentTarget = target;
                    asplode(false);
                }
            }
        }
    }
}
