// Stand-in for the NGUI widgets that src uses: UILabel, UIPopupList (with EventDelegate for its onChange), UIRoot, UISprite, UITexture.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour { }

public class UISprite : MonoBehaviour { }

public class UITexture : MonoBehaviour
{
	public Texture mainTexture;
}

public class UILabel : MonoBehaviour
{
	public enum Overflow { ShrinkContent, ResizeFreely }

	public string text = "";
	public Overflow overflowMethod = Overflow.ShrinkContent;
	// Anchors place a widget on screen; nothing is drawn here.
	public void SetAnchor(GameObject go) { }
}

public class EventDelegate
{
	public delegate void Callback();
	readonly Callback call;

	public EventDelegate(Callback call) { this.call = call; }
	public void Execute() { if (call != null) call(); }
}

// value and lastIndex are kept in step; a new value runs onChange (wired in the editor in NGUI).
public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string mValue;
	int mIndex;

	public string value
	{
		get { return mValue; }
		set { Select(value, items.IndexOf(value)); }
	}

	public int lastIndex
	{
		get { return mIndex; }
		set { Select(value >= 0 && value < items.Count ? items[value] : mValue, value); }
	}

	public void Clear() { items.Clear(); }
	public void AddItem(string text) { items.Add(text); }

	void Select(string v, int index)
	{
		mIndex = index;
		if (v == mValue) return;
		mValue = v;
		foreach (EventDelegate d in new List<EventDelegate>(onChange)) d.Execute();
	}
}
