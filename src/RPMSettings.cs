using UnityEngine;

/// <summary>
/// A vehicle's gear table for the engine sound. Max values are in thousands of summed wheel RPM;
/// each gear maps its band to a pitch from its start pitch, times its multiplier.
/// </summary>
public class RPMSettings : MonoBehaviour
{
	public float gear1Max = 1.5f;
	public float gear1Mul = 1f;
	public float gear1StartPitch = 0.5f;
	
	public float gear2Max = 3f;
	public float gear2Mul = 1f;
	public float gear2StartPitch = 0.6f;
	
	public float gear3Max = 4.5f;
	public float gear3Mul = 1f;
	public float gear3StartPitch = 0.7f;
	
	public float gear4Max = 6f;
	public float gear4Mul = 1f;
	public float gear4StartPitch = 0.8f;
	
	public float gear5Max = 8f;
	public float gear5Mul = 1f;
	public float gear5StartPitch = 0.9f;
	
	public float clampVal = 8f;
	public float floatingUpdateMultiplier = 4f;
	public float global_pitch_modifier = 1f;
	
	public float windSpeedActivationSpeed = 10f;
	public float windSpeedMaxSpeed = 40f;
	public float windSpeedVolumeMultiplier = 1f;
}
