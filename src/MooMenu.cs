using UnityEngine;

/// <summary>
/// Base of the menus. MooManager pops a menu up and down; the safe* hooks run only while it is up.
/// popUp shows the object at once, and the next Update makes it state_up and calls didPopUp.
/// </summary>
public class MooMenu : MonoBehaviour
{
	public enum stateType { state_down, state_popping_up, state_up }

	public stateType state = stateType.state_down;

	void Start()
	{
		safeStart();
	}

	void Update()
	{
		if (state == stateType.state_popping_up)
		{
			state = stateType.state_up;
			didPopUp();
		}
		if (state == stateType.state_up)
			safeUpdate();
	}

	void FixedUpdate()
	{
		if (state == stateType.state_up)
			safeFixedUpdate();
	}

	public virtual void safeStart() { }
	public virtual void safeUpdate() { }
	public virtual void safeFixedUpdate() { }

	public virtual void popUp()
	{
		gameObject.SetActive(true);
		state = stateType.state_popping_up;
	}

	public virtual void didPopUp() { }

	/// <summary>
	/// Menus go down at once, so forced and unforced pop-downs are the same here.
	/// </summary>
	public virtual void popDown(bool forced)
	{
		state = stateType.state_down;
		gameObject.SetActive(false);
	}

	public virtual void buttonPressed(string inString) { }

	// Menus pop down alike however they were popped up, so nothing is kept of it.
	public void set_popped_by_manager()
	{
	}

	/// <summary>
	/// Asks the ads for the banner that fits this screen, with nothing reserved.
	/// </summary>
	public void updateAdMob()
	{
		AdHandler.showAdvert(Persistent.self.GetBannerType(0, 0, true, name));
	}
}
