using UnityEngine;

/// <summary>
/// The siren lights on a vehicle, shown while its siren is on.
/// </summary>
public class policeSirens : MonoBehaviour
{
	public GameObject[] lights;
	
	public void setLightState(bool inOn)
	{
		if (lights == null)
			return;
		foreach (GameObject light in lights)
		{
			if (light != null)
				light.SetActive(inOn);
		}
	}
}
