using UnityEngine;

/// <summary>
/// The main camera's script. Out of menu mode it follows camPosTarget (turned by orbitOffset
/// degrees around camLookTarget) and looks at camLookTarget, or sits on fixedCamPosTarget in the
/// cabin view. Shake, veins and FOVModifier are the effects the game asks for.
/// </summary>
public class CameraFollow2D : MonoBehaviour
{
	public static CameraFollow2D self;
	
	public Transform camPosTarget;
	public Transform camLookTarget;
	public Transform fixedCamPosTarget;
	public bool menumode = true;
	
	public float followSpeed = 6f;
	public float baseFOV = 60f;
	
	public static bool doFixedCam;
	public static float orbitOffset;
	public static int orbitAutoResetCountdown;
	public static float FOVModifier;
	
	private static float _shakeEndTime;
	private static float _shakeAmount;
	private static float _veins;
	
	private Vector3 _introPosition;
	private Quaternion _introRotation;
	void Awake()
	{
		self = this;
		_introPosition = transform.position;
		_introRotation = transform.rotation;
	}
	
	void LateUpdate()
	{
		if (orbitAutoResetCountdown > 0)
		{
			orbitAutoResetCountdown--;
			if (orbitAutoResetCountdown == 0)
				orbitOffset = 0;
		}
		_veins -= _veins * Mathf.Clamp01(Time.deltaTime * 2f);
		
		if (!menumode)
			follow(Mathf.Clamp01(Time.deltaTime * followSpeed));
		
		Camera cam = camera;
		if (cam != null)
			cam.fieldOfView += (baseFOV + FOVModifier - cam.fieldOfView) * Mathf.Clamp01(Time.deltaTime * 4f);
	}
	
	/// <summary>
	/// Moves inAmount of the way to the target position (1 jumps there).
	/// </summary>
	private void follow(float inAmount)
	{
		if (camLookTarget == null)
			return;
		
		if (doFixedCam && fixedCamPosTarget != null)
		{
			transform.position = fixedCamPosTarget.position;
			transform.rotation = fixedCamPosTarget.rotation;
		}
		else if (camPosTarget != null)
		{
			Vector3 offset = camPosTarget.position - camLookTarget.position;
			Vector3 target = camLookTarget.position + Quaternion.AngleAxis(orbitOffset, Vector3.up) * offset;
			transform.position += (target - transform.position) * inAmount;
			transform.LookAt(camLookTarget);
		}
		
		if (Time.time < _shakeEndTime)
			transform.position += new Vector3(Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f) * _shakeAmount * 0.5f;
	}
	
	public static void instantUpdate()
	{
		if (self != null && !self.menumode)
			self.follow(1f);
	}
	
	public static void gotoIntroPosition()
	{
		if (self != null)
		{
			self.transform.position = self._introPosition;
			self.transform.rotation = self._introRotation;
		}
	}
	
	/// <summary>
	/// Shakes for inTime seconds. With inOverride false a running stronger shake is kept.
	/// </summary>
	public static void shake(float inTime, float inAmount = 1f, bool inOverride = true)
	{
		if (!inOverride && Time.time < _shakeEndTime && _shakeAmount > inAmount)
			return;
		_shakeEndTime = Time.time + inTime;
		_shakeAmount = inAmount;
	}
	
	/// <summary>
	/// Strength of the veins overlay, which fades out over time.
	/// </summary>
	public static void veins(float inAmount)
	{
		if (inAmount > _veins)
			_veins = inAmount;
	}
}
