/*
 * Asks the ad button on this object to load an advert once, and again every reUpdateTime seconds
 * when that is non-zero. When forceWhenPaused is set and timeScale is 0, Unity runs no
 * FixedUpdate, so this Update calls the button's FixedUpdate itself.
 */
using UnityEngine;

public class BillboardAd : MonoBehaviour
{
	bool adDone = false;

	public MooAdvertButton myButton;
	public bool forceWhenPaused;

	public bool useWideAd;
	public float reUpdateTime;

	float nextUpdateTime;
	public bool doAutoUpdate = true;

	void Update()
	{
		if (myButton != null)
		if (forceWhenPaused)
		if (Time.timeScale == 0f)
		{
			myButton.FixedUpdate();
		}

		if (reUpdateTime != 0)
		if (Time.time > nextUpdateTime)
		{
			adDone = false;
			Debug.Log("Billboard ad resetting - trying again");
		}
	
		if (adDone)
			return;
	
		if (myButton == null)
			myButton = GetComponent<MooAdvertButton>();

		if (doAutoUpdate)
		if (myButton != null)
		{
			adDone = true;

			myButton.updateAdvert(useWideAd);

			if (reUpdateTime != 0)
				nextUpdateTime = Time.time + reUpdateTime;
		}
	}
}
