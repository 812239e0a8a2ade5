/*
 * Base button that plays a click sound and routes its string. Strings starting with "global_" go
 * to ControlHandler, and others go by SendMessage to the nearest MooMenu up the hierarchy. A click
 * comes from polling a MooClick in Update or from OnClick, and both require useOnClickMethod.
 */
using UnityEngine;

public class MooButton : MonoBehaviour
{
	public bool hideIngamePanel = false;
	
	public bool isDebug = false;
	[HideInInspector]
	public string functionString = "buttonPressed";
	
	public bool useOwnClickMethod = false;
	
	public bool useOnClickMethod = false;
	public MooClick myClick = null;
	
	public string myString = "";
	int clickCount = 0;
	
	public virtual void Start()
	{
		if (isDebug)
		if (!Persistent.debugButtons)
		{
			// Debug buttons remove themselves unless debug buttons are enabled.
			Destroy(this.gameObject);
			return;
		}
		
		myClick = GetComponent<MooClick>();
	}
	
	public virtual void Update()
	{
		if (useOnClickMethod)
		if (myClick != null)
		if (myClick.clicked())
		{
			clickCount ++;
			performClick();
		}
	}
	
	public virtual void OnClick()
	{
		if (useOnClickMethod)
			performClick();
	}
	
	public virtual void performClick()
	{
		SoundHandler.playClip(SoundHandler.self.clip_Cone, true);
		
		if (myString.IndexOf("global_")==0)
			ControlHandler.buttonPressed(myString);
		else
			sendUpwards(this.gameObject, myString, -666);
	}
	
	public void sendUpwards(GameObject go, string buttonString, int intVal=-666)
	{
		if (go != null)
		{
			// The message goes to the nearest ancestor with a MooMenu. The recursive call drops
			// intVal, so menus found above the starting object always receive the string.
			if (go.GetComponent<MooMenu>())
			{
				if (intVal == -666)
				go.SendMessage(functionString, buttonString, SendMessageOptions.DontRequireReceiver);
			else
				go.SendMessage(functionString, intVal, SendMessageOptions.DontRequireReceiver);
			}
			else if (go.transform.parent != null)
			{
				sendUpwards(go.transform.parent.gameObject, buttonString);
			}
			else
			{
				Debug.Log("message went nowhere: "+buttonString);
			}
		}

	}
}
