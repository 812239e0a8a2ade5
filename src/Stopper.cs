/*
 * Places a pooled obstacle behind the launcher: an oil slick when isOilSlick is set, otherwise a
 * stop sign. launch drops it onto the surface below with a downward raycast; the slick is aligned
 * to the surface normal, while the sign stands upright, turned to the launcher's heading, with a
 * solid collider. Update removes it once its lifetime ends. OnTriggerEnter hands any motorcycle it
 * touches to asplode, which frees the object and then applies the slowdown effects for that mode.
 */
using UnityEngine;

public class Stopper : Weapon
{
    public bool isOilSlick;
    public LayerMask placementMask;
    private float _startTime;
    private stateType _currentState;
    public Motorcycle_Controller _launchedBy;
    public Motorcycle_Controller _currentTarget;

    public bool isDummy = true;

    /// <summary>
    /// Lifetime in seconds: 244, or 246 for the local owner.
    /// </summary>
    public float defaultTimeoutTime = 244.0f;
    public float timeoutTime = 244.0f;

    private enum stateType
    {
        ready,
        placed,
        finished
    }

    public Stopper()
    {
    }

    public override void resetPoolable()
    {
        base.resetPoolable();
        // Marking it initialised here stops launch from resetting it again.
        initialised = true;
        isDummy = true;
        _startTime = 0f;
        _currentState = stateType.ready;
        _currentTarget = null;
        _launchedBy = null;
        // Placement starts as a trigger; only the stop-sign path makes it solid.
        collider.isTrigger = true;
        timeoutTime = defaultTimeoutTime;
    }

    public override void deploy(Motorcycle_Controller inTarget, Motorcycle_Controller inLaunchedBy, bool inLocal)
    {
        base.deploy(inTarget, inLaunchedBy, inLocal);
        launch(inTarget, inLaunchedBy);
    }

    public void launch(Motorcycle_Controller inTarget, Motorcycle_Controller inLaunchedBy)
    {
        if (!initialised)
        {
            resetPoolable();
        }
        gameObject.SetActive(true);
        isDummy = false;
        _currentTarget = inTarget;

        _currentState = stateType.placed;
        _startTime = Time.time;
        _launchedBy = inLaunchedBy;

        transform.parent = null;
        // Starts 1 unit above the launcher's rear spawn point.
        transform.position = _launchedBy.weapon_spawn_point_rear.transform.position + Vector3.up;

        if (isLocalObject)
        {
            timeoutTime = defaultTimeoutTime + 2;
        }

        if (isOilSlick)
        {
            RaycastHit surfaceHit;
            // The ray starts 10 units higher and points straight down with no length limit,
            // hitting only placementMask layers; on a miss the object keeps its spawn position.
            Ray ray = new Ray(transform.position + Vector3.up * 10.0f, Vector3.up * -1.0f);

            if (Physics.Raycast(ray, out surfaceHit, Mathf.Infinity, placementMask))
            {
                transform.position = surfaceHit.point;
                // The forward axis is pointed along the surface normal, so the slick lies flat on
                // slopes.
                transform.forward = surfaceHit.normal;
            }
        }
        else //stop sign
        {
            transform.up = Vector3.up;
            // Only the launcher's yaw is copied, which keeps the sign vertical.
            transform.eulerAngles = new Vector3(0, _launchedBy.transform.eulerAngles.y, 0);

            RaycastHit surfaceHit;
            Ray ray = new Ray(transform.position + Vector3.up * 10.0f, Vector3.up * -1.0f);

            if (Physics.Raycast(ray, out surfaceHit, Mathf.Infinity, placementMask))
            {
                transform.position = surfaceHit.point;
            }

            collider.isTrigger = false;
        }

        performSpawnNotify();
    }

    private void Update()
    {
        if (!isDummy)
        {
            if (_currentState == stateType.placed)
            {
                float elapsed = Time.time - _startTime;
				// With the default lifetime this fires after 244 seconds, or 246 for a local
				// owner.
				if (elapsed > timeoutTime)
                {
                    Puff.makePuff(transform.position, Suspension.state.air, 1);
                    removeThreat();
                }
            }
        }
    }

    public void asplode()
    {
        {
            // Freed before the effects run; the effects still read _currentTarget.
            _currentState = stateType.finished;
            removeThreat();

            // Offline, effects play only for a player target; online, only for a non-player
            // target.
            bool localHit = (!NetplayManager.onlineMode && _currentTarget.isPlayerVehicle) || NetplayManager.onlineMode && !_currentTarget.isPlayerVehicle;
            bool sameDevice = !NetplayManager.onlineMode;
            // Always false, so this path never sends a payload message.
            bool notifyPayload = false; // no longer used.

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

    public override void performHitEffects()
    {
        base.performHitEffects();

        if (isNearPlayer())
        {
            if (isOilSlick)
            {
                _currentTarget.source_weapon.clip = SoundHandler.self.clip_Oil;
                _currentTarget.source_weapon.Play();
            }
            else
            {
                _currentTarget.source_weapon.clip = SoundHandler.self.clip_StopSign;
                _currentTarget.source_weapon.Play();
            }
        }

        Puff.makePuffWide(_currentTarget.transform.position, _currentTarget.transform.forward);

        if (isOilSlick)
        {
            // Player vehicles get twice the AI durations: 4.444 skid and 1.4 spinout against 2.222
            // and 0.7.
            _currentTarget.weaponSkidTime = _currentTarget.isPlayerVehicle ? 4.444f : 2.222f;
            _currentTarget.weaponSpinoutTime = _currentTarget.isPlayerVehicle ? 1.4f : 0.7f;
        }
        else
        {
            // A stop sign halts the car instead of making it skid.
            _currentTarget.killVelocity();
        }
    }

    public override void performLocalEffects()
    {
        base.performLocalEffects();

        if (_currentTarget.isPlayerVehicle)
        {
            // Camera changes apply only when the player is hit.
            CameraFollow2D.FOVModifier = -20;
            if (isOilSlick)
            {
                CameraFollow2D.shake(0.24f, 0.5f, false);
            }
            else
            {
                CameraFollow2D.shake(0.24f, 1.0f, false);
            }
        }
    }

    public override void performPayloadNotify()
    {
        base.performPayloadNotify();
        Debug.Log("Stopper performed payloadNotify");
    }

    public void performSpawnNotify()
    {
        if (NetplayManager.onlineMode && isLocalObject && _launchedBy != null && _launchedBy.myPhotonView != null)
        {
            CarSync carSync = _launchedBy.myCarSync;

            int owner = _launchedBy.GetComponent<PhotonView>().viewID;
            // Zero stands for the target, since a stopper is not aimed at any car.
            int target = 0;

            carSync.localWeaponSpawned(getTypeID(), transform.position, transform.rotation, defaultTimeoutTime, target, owner, getID()); ;
        }
    }

    public override int getTypeID()
    {
        // Type IDs: oil slick 2, stop sign 4.
        if (isOilSlick)
        {
            return 2;
        }
        return 4;
    }

    public void removeThreat()
    {
        PoolManager.unMake(gameObject);
    }

    private void OnTriggerEnter(Collider obj)
    {
        if (!isDummy)
        {
            if (obj.gameObject != null && obj.gameObject.transform.parent != null)
            {
                Motorcycle_Controller target = obj.gameObject.transform.parent.gameObject.GetComponent<Motorcycle_Controller>();
                // The launcher is not excluded, so it can trigger its own stopper.
                if (target != null)
                {
                    _currentTarget = target;

                    if (isOilSlick)
                    {
                        // Oil slicks ignore contact for 0.24 seconds; one placed at t=10 first
                        // reacts after t=10.24. Stop signs react at once.
                        if (Time.time > _startTime + 0.24f)
                        {
                            asplode();
                        }
                    }
                    else
                    {
                        asplode();
                    }
                }
            }
        }
    }
}
