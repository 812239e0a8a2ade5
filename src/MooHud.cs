using UnityEngine;

/// <summary>
/// The in-game HUD: the radar and one weapon icon per weapon type.
/// </summary>
public class MooHud : MonoBehaviour
{
	public static MooHud self;

	public GameObject radar_quad;

	public GameObject icon_missile;
	public GameObject icon_cannon;
	public GameObject icon_stopsign;
	public GameObject icon_oilslick;
	public GameObject icon_boost;

	void Awake()
	{
		self = this;
	}

	public static void hide(GameObject go)
	{
		if (go != null)
			go.SetActive(false);
	}

	public static void show(GameObject go)
	{
		if (go != null)
			go.SetActive(true);
	}

	/// <summary>
	/// alsoControls hides the on-screen driving controls too.
	/// </summary>
	public static void hideEverything(bool alsoControls = false)
	{
		if (self == null)
			return;
		hide(self.radar_quad);
		hideWeaponIcons();
		if (alsoControls)
			ControlHandler.hideControls();
	}

	/// <summary>
	/// The HUD and the driving controls for a level that has just loaded.
	/// </summary>
	public static void showGameStuff()
	{
		if (self == null)
			return;
		show(self.radar_quad);
		ControlHandler.showControls(true);
	}

	public static void hideWeaponIcons()
	{
		if (self == null)
			return;
		hide(self.icon_missile);
		hide(self.icon_cannon);
		hide(self.icon_stopsign);
		hide(self.icon_oilslick);
		hide(self.icon_boost);
	}

	/// <summary>
	/// Shows only the icon of that weapon; weapon_none (or a type without an icon) shows none.
	/// </summary>
	public static void showWeaponIcon(Motorcycle_Controller.WeaponType inType)
	{
		hideWeaponIcons();
		if (self == null)
			return;
		switch (inType)
		{
			case Motorcycle_Controller.WeaponType.weapon_missile: show(self.icon_missile); break;
			case Motorcycle_Controller.WeaponType.weapon_cannon: show(self.icon_cannon); break;
			case Motorcycle_Controller.WeaponType.weapon_stopsign: show(self.icon_stopsign); break;
			case Motorcycle_Controller.WeaponType.weapon_oilslick: show(self.icon_oilslick); break;
			case Motorcycle_Controller.WeaponType.weapon_boost: show(self.icon_boost); break;
		}
	}
}
