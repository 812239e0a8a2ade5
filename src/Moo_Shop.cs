using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The shop ("moo_shop"): one MooUpgradeButton per upgrade and vehicle of AirportManager, with
/// its lock, price and owned state. A click opens the info page ("moo_info") for that item.
/// </summary>
public class Moo_Shop : MooMenu
{
	List<Upgradeable> items = new List<Upgradeable>();
	List<MooUpgradeButton> buttons = new List<MooUpgradeButton>();
	List<MooSubText> titles = new List<MooSubText>();

	public override void popUp()
	{
		base.popUp();

		items.Clear();
		foreach (Upgradeable u in AirportManager.upgrades) items.Add(u);
		foreach (Upgradeable u in AirportManager.airplanes) items.Add(u);

		for (int i = 0; i < items.Count; i++)
		{
			if (i == buttons.Count)
				buttons.Add(makeButton(i));
			Upgradeable u = items[i];
			buttons[i].setAvailable(u.isPreviousUnlocked(), u.cost != -1 && u.cost <= UpgradeManager.totalCash, u.unlocked, u.hike, u.cost);
			titles[i].text = u.title;
		}
	}

	/// <summary>
	/// Button "item_N": a label for the state, a child label for the title, and a renderer whose
	/// material the info page previews.
	/// </summary>
	MooUpgradeButton makeButton(int index)
	{
		GameObject go = new GameObject("item_" + index);
		go.transform.parent = transform;
		go.AddComponent<MeshRenderer>();
		MooUpgradeButton b = go.AddComponent<MooUpgradeButton>();
		b.myString = "item_" + index;
		b.overrideFunctions("itemClicked", index);
		b.myText = go.AddComponent<MooSubText>();

		GameObject title = new GameObject("title");
		title.transform.parent = go.transform;
		titles.Add(title.AddComponent<MooSubText>());
		return b;
	}

	/// <summary>
	/// Reached by MooUpgradeButton.performClick through SendMessageUpwards.
	/// </summary>
	public void itemClicked(MooUpgradeButton inButton)
	{
		Moo_InfoMenu info = (Moo_InfoMenu)MooManager.self.getMenu("moo_info");
		info.setButtonAndObject(inButton, items[inButton.upgradeIndex]);
		MooManager.show("moo_info");
	}

	public override void buttonPressed(string inString)
	{
		base.buttonPressed(inString);

		if (inString == "back")
		{
			string back = MooManager.self.backMenu;
			MooManager.self.backMenu = string.Empty;
			if (back != string.Empty)
				MooManager.show(back);
			else
				Moo_Intro.show();
		}
	}
}
