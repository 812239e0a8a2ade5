using UnityEngine;
using System.Collections.Generic;

public class Suspension : MonoBehaviour
{
    private Transform _thisTransform;

    public bool accurateSuspension = true;

    public int myId;
    private bool broken;
    public GameObject suspensionShaft;
    public float suspensionShaftScale = 1.0f;
    public float suspensionShaftTargetPoint = 0.34444f;
    public bool noRotateBeams;
    private const float _worldSpaceScaleFactor = 1.04f;
    private float _worldScaleAdjustment = 1.0f;

    public float susWeight = 1.0f;
    public float springVal = 10000.0f;
    private float lastSpringVal = 10000.0f;
    public float dampVal = 10.0f;
    private float lastDampVal = 10000.0f;

    public GameObject wheelMesh;
    public GameObject wheelMeshSourcePlayer;
    public GameObject wheelMeshSourceAI;
    public GameObject axleBar;
    public float susBarMultiplier =0.2f;
    public float susBarMinAngle = -8;
    public float susBarMaxAngle = -60;
    private float totalRotation;

    public float wheelRadius = 0.4f;
    public float fakeRadius = 0.4f;
    public float maxTravel = 1.3f;

    public List<WheelCollider> colliderArray;
    public List<float> travelValues = new List<float>() { 0, 0, 0, 0, 0 };

    //user do not edit, get public values
    public float slipValue;
    public float shortestTravel = 0.0f;
    public int shortestTravelIndex = 0;
    public float adjustedTravel;

    public List<float> travelStream = new List<float>() {0, 0, 0};

    public bool flipDecorativeWheel;

    public static Suspension debugItem;

    public TrailRenderer skidz;
    public ParticleSystem sparkParticle;

    [HideInInspector]
    public Motorcycle_Controller myCar;
    public state myState = state.ground;
    private bool isOnWater;

    [HideInInspector]
    private Vector3 lastHitPoint = Vector3.zero;

    private bool mGrounded = false;

    private float mSteerAngle;

    public bool tOnce;

    public enum state
    {
        air,
        ground,
        road,
        mud,
        water
    };

    private static bool enableSkidding = true;

    private bool _skiddingOn = false;
    private float _skidFollowTime = -1, _skidEnabledTime = -1;
    private float _cachedWheelPosition = 0;

    /// <summary>
    /// Picks the wheel mesh from the player or AI source and destroys the unused one.
    /// </summary>
    public void initWheelMesh(bool isPlayer = true)
    {
        //wheel mesh resolution from ai or player source.
        if (isPlayer)
        {
            wheelMesh = wheelMeshSourcePlayer;
            wheelMeshSourcePlayer.SetActive(true);
            if (wheelMeshSourceAI != wheelMeshSourcePlayer)
            {
                DestroyImmediate(wheelMeshSourceAI);
            }

        }
        else
        {
            wheelMesh = wheelMeshSourceAI;
            wheelMeshSourceAI.SetActive(true);
            if (wheelMeshSourceAI != wheelMeshSourcePlayer)
            {
                DestroyImmediate(wheelMeshSourcePlayer);
            }
        }
    }

    /// <summary>
    /// Initialise
    /// </summary>

    public void init(bool isPlayer = true)
    {
        _thisTransform = transform;

        initWheelMesh(isPlayer);

        float distance = 0.44f;
        if (accurateSuspension)
        {
            susBubble(0, -distance, distance);
            susBubble(1, -distance / 2, distance * 0.2f);
            susBubble(2, 0, 0);
            susBubble(3, distance / 2, distance * 0.2f);
            susBubble(4, distance, distance);
        }
        else
        {
            susBubble(2, 0, 0);
        }

        if (!skidz.gameObject.activeSelf)
        {
            skidz.gameObject.SetActive(true);
        }

		lastSpringVal = springVal;
		lastDampVal = dampVal;
    }

    /// <summary>
    /// Creates a "target" to collect friction values. The colliders used to calculate this friction are non-linear by default
    /// so more than one is used
    /// </summary>
    /// 

    public void susBubble(int index, float xShift, float yShift)
    {
        if (colliderArray == null)
        {
            colliderArray = new List<WheelCollider>();
		}

        GameObject subObject = new GameObject("sub" + index);
        subObject.transform.parent = _thisTransform;
        subObject.transform.localPosition = Vector3.zero + new Vector3(0, yShift, xShift);
        subObject.transform.localEulerAngles = new Vector3(0, 0, 0);

        WheelCollider thisCollider = subObject.AddComponent<WheelCollider>();

        subObject.gameObject.layer = LayerMask.NameToLayer("Wheelsies");

		thisCollider.suspensionSpring = new JointSpring() { spring = springVal, damper = dampVal };
        thisCollider.radius = fakeRadius;
        thisCollider.suspensionDistance = maxTravel;
        thisCollider.mass = susWeight;
        colliderArray.Add(thisCollider);
    }

    /// <summary>
    /// Get the lastHitPoint, which is where the wheel hit the ground at (which is also the
    /// center-point of its upper limit).
    /// </summary>

    public Vector3 getLastHitPoint()
    {
        return mGrounded? lastHitPoint : transform.position;
    }
    /// <summary>
    /// Queries each collider for ground contact and records
    /// the one with the shortest travel
    /// </summary>

    public void getTravelValues()
    {
        if (colliderArray != null)
        {
            shortestTravel = 1000.0f;
            shortestTravelIndex = Mathf.FloorToInt((float) colliderArray.Count/2);

            WheelHit thisHit = new WheelHit();

            bool anyGroundHit = false;
            isOnWater = false;

            myState = state.ground;

            for (int i=0; i<colliderArray.Count; i++) 
            {
				float thisCast = 66.0f;
                
            	if (colliderArray[i].GetGroundHit(out thisHit))
            	{
                    anyGroundHit = true;
                    
                    thisCast = (colliderArray[i].transform.position - thisHit.point).magnitude;

                    thisCast = Vector3.Dot(colliderArray[i].transform.position - thisHit.point, transform.up);

                    if (thisCast < shortestTravel)
                    {
                        shortestTravel = thisCast;
                        shortestTravelIndex = i;
                        slipValue = thisHit.sidewaysSlip;
                    }
                    lastHitPoint = thisHit.point;
				}
                if (i < travelValues.Count)
                {
                    travelValues[i] = thisCast;
				}

				if (thisHit.collider != null && thisHit.collider.gameObject != null)
				{
					if (thisHit.collider.gameObject.tag == "Water")
					{
						isOnWater = true; 
                        myState = state.water;
                    }

                    if (thisHit.collider.gameObject.tag == "MUD")
                    {
                        myState = state.mud;
                    }

                    if (thisHit.collider.gameObject.tag == "Roads")
                    {
                        myState = state.road;
                    }
                }
            }

            if (!anyGroundHit)
            {
                // there was no ground, wheel is in the air
                shortestTravelIndex = Mathf.FloorToInt((float) colliderArray.Count / 2);

                shortestTravel = maxTravel + wheelRadius;
                lastHitPoint = _thisTransform.position;
                myState = state.air;
            }

            adjustedTravel = shortestTravel - wheelRadius;
            mGrounded = anyGroundHit;
           
        }
    }

    public bool getGrounded()
    {
        return mGrounded;
    }

    public bool getLavad()
    {
        return isOnWater;
    }


    public void setSteerAngle(float inVal)
    {
        mSteerAngle = inVal;
    }

    public float getSteerAngle()
    {
        return mSteerAngle;
    }

    public float getSidewaysSlip()
    {
        return slipValue;
    }

    public void setMotorTorque(float inVal)
    {
        if (colliderArray != null)
        {
            for (int i = 0; i < colliderArray.Count; i++)
            {
                colliderArray[i].motorTorque = inVal;
            }
        }
    }

    public float getRPM()
    {
        if (colliderArray != null)
        {
            return colliderArray[shortestTravelIndex].rpm;
        }

        return 0;
    }

    public float getMotorTorque()
    {
        if (colliderArray != null)
        {
            return colliderArray[shortestTravelIndex].motorTorque;
        }

        return 0;
    }

    public void setBrakeTorque(float inVal)
    {
        if (colliderArray != null)
        {
            for (int i = 0; i < colliderArray.Count; i++)
            {
                colliderArray[i].brakeTorque = inVal;
            }
        }
    }

    public float getBrakeTorque()
    {
        if (colliderArray != null)
        {
            return colliderArray[shortestTravelIndex].brakeTorque;
        }

        return 0;
    }

    public float getTravel()
    {
        return adjustedTravel;
    }
    public void setSidewaysStiffness(float inVal, bool front)
    {
        if (colliderArray != null)
        {
            for (int i = 0; i < colliderArray.Count; i++)
            { 
                // Stiffness have to be over 0
                var SidewaysFriction = colliderArray[i].sidewaysFriction;
                var MinimumStiffness = 0.01f * (front == true ? 2 : 1);
                SidewaysFriction.stiffness = inVal < MinimumStiffness ? MinimumStiffness : inVal;
                colliderArray[i].sidewaysFriction = SidewaysFriction;
            }
        }
    }

    bool outOfSight
    {
        get
        {
            if (myCar != null && !myCar.m_AI_near_player)
            {
                return true;
            }

            return false;
        }
    }

    private void checkUpdatedValues()
    {
    }

    /// <summary>
    /// Method that gets called every frame, gets the new suspension values
    /// </summary>
    /// 
    public void tick()
    {
        if (suspension_alternate_frame)
        {
            if (springVal != lastSpringVal || lastDampVal != dampVal)
            {
                foreach (WheelCollider col in colliderArray)
                {
                    col.suspensionSpring = new JointSpring() { spring = springVal, damper = dampVal };
                    col.suspensionDistance = maxTravel;
                    col.mass = susWeight;
                }
            }

            lastSpringVal = springVal;
            lastDampVal = dampVal;
        }
        
        getTravelValues();

        doSteering();
        if (!outOfSight)
        {
            doSkids();
        }

        if (!outOfSight)
        {
            placeWheelMesh();
        }
    }

    //Applies steerAngle to this transform
    public void doSteering()
    {
        transform.localEulerAngles = Vector3.up*mSteerAngle;
    }

    private bool suspension_alternate_frame = true;

    /// <summary>
    /// Places the wheel mesh in the position given by the last suspension calculations
    /// </summary>
    private void placeWheelMesh()
    {
        if (wheelMesh != null && !broken)
        {
            _cachedWheelPosition = (adjustedTravel / _worldScaleAdjustment);
            wheelMesh.transform.localPosition = Vector3.up * -_cachedWheelPosition;
        }
        //Wheel Rotate speed is not accurate, but the player will not expect NASCAR precision when the wheels point
        //"skyward", nor will anyone likely notice them when they make contact with the road.

        if (wheelMesh != null && !broken)
        {
            float t_rpm = colliderArray[shortestTravelIndex].rpm;
            float degreesThisFrame = (t_rpm * 6.0f * Time.deltaTime);
            totalRotation += degreesThisFrame;
            setWheelRotation(totalRotation);
        }
    }

    public float getWheelRotation()
    {
        return totalRotation;
    }

    public void setWheelRotation(float inAngle)
    {
        wheelMesh.transform.localEulerAngles = new Vector3(inAngle, 0, 0);
        if (flipDecorativeWheel)
        {
            wheelMesh.transform.localEulerAngles = new Vector3(-inAngle, 180, 0);
        }
    }

    private void doSkids()
    {
        if (skidz != null && enableSkidding)
        {

            float slipAmount = Mathf.Abs(getSidewaysSlip());

            if (slipAmount > myCar.skidThresh)
            {
                _skiddingOn = true;

                skidz.time = 0.84f;
                _skidFollowTime = Time.time + 0.24f;
                _skidEnabledTime = Time.time + 0.84f;
            }

            if (_skiddingOn)
            {
                if (Time.time > _skidEnabledTime)
                {
                    _skiddingOn = false;
                    _skidEnabledTime = -1;
                }
                else if (Time.time > _skidFollowTime)
                {
                    _skiddingOn = true;
                    _skidFollowTime = -1;
                }
            }

            if (_skiddingOn)
            {
                bool despawn = false;

                if (!getGrounded() || !_skiddingOn)
                {
                    despawn = true;
                }

                if (myState == state.air)
                {
                    despawn = true;
                }

                if (myState == state.water)
                {
                    _skidFollowTime = -1;
                }
                if (myState == state.mud)
                {
                    _skidFollowTime = -1;
                }

                if (!despawn)
                {
                    if (Time.time < _skidFollowTime)
                    {
                        skidz.transform.parent = _thisTransform;
                        skidz.transform.localPosition = Vector3.zero - new Vector3(0, _cachedWheelPosition + 0.4f, 0);
                        skidz.enabled = true;
                    }
                    else
                    {
                        skidz.transform.parent = null;
                        skidz.enabled = true;
                    }
                }
                else
                {
                    skidz.transform.parent = null;
                    skidz.transform.localPosition = _thisTransform.position + new Vector3(0, -100.0f, 0);
                    skidz.enabled = false;
                }
            }

            skidz.enabled &= _skiddingOn;
        }
    }

    public bool isSkidding()
    {
        return _skiddingOn;
    }

    public bool isSkiddingWithSound()
    {
        return (_skiddingOn && (Mathf.Abs(getSidewaysSlip()) > myCar.skidSoundThresh));
    }
    /// <summary>
    /// Modifies the Axle by pointing it towards the point of disappearance of the fork, and placing the wheel there also.
    /// </summary>
    /// <param name="forkObject">The point the axle will point at</param>
    public void lateTick(GameObject forkObject)
    {
        if (!outOfSight)
        {
            if (forkObject != null)
            {
                if (axleBar != null)
                {
                    if (noRotateBeams)
                    {
                        axleBar.transform.position = wheelMesh.transform.position;
                    }

                    axleBar.transform.LookAt(forkObject.transform, transform.up);

                    if (!noRotateBeams)
                    {
                        axleBar.transform.localEulerAngles += new Vector3(0, 0, flipDecorativeWheel ? -totalRotation : totalRotation);
                    }
                }

                if (suspensionShaft != null && !broken)
                {
                    float x = suspensionShaft.transform.localPosition.x; ;
                    float y = -_cachedWheelPosition;
                    float z = 0;

                    suspensionShaft.transform.localPosition = new Vector3(x, y, z);

                    float shaftScale = (suspensionShaftTargetPoint + _cachedWheelPosition) / (_worldSpaceScaleFactor);
                    shaftScale *= suspensionShaftScale;

                    suspensionShaft.transform.localScale = new Vector3(shaftScale, shaftScale, shaftScale);
                }
            }
        }
    }

    /// <summary>
    /// Causes wheel to fly, kind of
    /// </summary>
    public void explode()
    {
        broken = true;
        wheelMesh.transform.parent = null;
        wheelMesh.collider.isTrigger = false;
        if (wheelMesh.rigidbody == null)
        {
            wheelMesh.AddComponent<Rigidbody>();
        }

        wheelMesh.rigidbody.angularVelocity = new Vector3(Random.value, Random.value, Random.value);

        foreach (WheelCollider wc in colliderArray)
        {
            wc.enabled = false;
        }
    }
}
