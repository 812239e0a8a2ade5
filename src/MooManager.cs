using UnityEngine;

/// <summary>
/// Holds the menus as its children, found by GameObject name, and shows one at a time.
/// </summary>
public class MooManager : MonoBehaviour
{
	public static MooManager self;

	public MooMenu currentMenu { get; set; }

	/// <summary>
	/// Where the shop's back button goes; set by showMenu, cleared when used.
	/// </summary>
	public string backMenu = string.Empty;

	void Awake()
	{
		self = this;
	}

	void Start()
	{
		hideAllMenus();
	}

	public MooMenu getMenu(string menuName)
	{
		foreach (Transform t in transform)
		{
			if (t.name == menuName)
				return t.GetComponent<MooMenu>();
		}
		return null;
	}

	public static void show(string menuName)
	{
		self.showMenu(menuName, false, string.Empty);
	}

	/// <summary>
	/// Pops down the current menu and pops up the named one. Menus pop up at once here, so
	/// animated and instant are the same; a non-empty backMenuName is where the shop returns to.
	/// </summary>
	public void showMenu(string menuName, bool instant, string backMenuName)
	{
		MooMenu m = getMenu(menuName);
		if (m == null)
		{
			Debug.LogError("MooManager: no menu named " + menuName);
			return;
		}
		if (backMenuName != string.Empty)
			backMenu = backMenuName;

		if (currentMenu != null)
			currentMenu.popDown(false);
		currentMenu = m;
		m.set_popped_by_manager();
		m.popUp();
	}

	public static void hideAllMenus()
	{
		if (self == null)
			return;
		foreach (Transform t in self.transform)
		{
			MooMenu m = t.GetComponent<MooMenu>();
			if (m != null)
				m.popDown(true);
		}
		self.currentMenu = null;
	}

	Moo_MessageBox messageBox
	{
		get { return (Moo_MessageBox)getMenu("moo_messagebox"); }
	}

	public void messageBoxOK(string inTitle, string inMessage, Moo_MessageBox.okFunction inOKFunction)
	{
		messageBox.prepareOKBox(inTitle, inMessage, inOKFunction);
		show("moo_messagebox");
	}

	public void messageBoxYesNo(string inTitle, string inMessage, Moo_MessageBox.noFunction inNoFunction, Moo_MessageBox.yesFunction inYesFunction)
	{
		messageBox.prepareYesNoBox(inTitle, inMessage, inNoFunction, inYesFunction);
		show("moo_messagebox");
	}
}
