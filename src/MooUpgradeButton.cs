/*
 * A shop button for one upgrade. performClick sends its function string up the hierarchy with the
 * button itself as the argument. setAvailable stores the purchase state, renames the GameObject
 * from it and writes a price or "Locked" label into myText. overrideFunctions retargets that
 * message and index at run time.
 */
using UnityEngine;

public class MooUpgradeButton : MooButton {
	
	
	public bool isAvailable = false;
	public bool isAffordable = false;
	public bool isBought = false;
	
	public int hike = 0;
	public int price = 0;
	
	public int upgradeIndex;
	
	
	public MooSubText myText;
	
	
	
	
	string defaultValue = "defaultValue";
	
	public override void Start(){
		
		base.Start();
		
		findMyText();
	}
	
	void findMyText(){
	}
	
	public void overrideFunctions(string newFunction, int newIndex){
		functionString = newFunction;
		upgradeIndex = newIndex;
	}
	
	
	
	public override void performClick(){
		// Any ancestor component with a method named by functionString receives this button, so
		// the receiver can read upgradeIndex and the state fields.
		SendMessageUpwards(functionString, this);
	}
	
	
	public void setAvailable(bool inAvailable, bool inAffordable, bool inBought, int inHike, int inPrice){
		
		isAvailable = inAvailable;
		isAffordable = inAffordable;
		isBought = inBought;
		hike = inHike;
		price = inPrice;
		
		findMyText();
		
		// Without a label the flags are still stored above, but the name and text are left as they
		// were.
		if(myText == null){
			Debug.Log("Skipping hidden button " + name);
			return;
		}
		
		// The name encodes all three flags; for example available, unaffordable and unbought gives
		// "available_unaffordable_unbought".
		if(inAvailable){
			name = "available";
		}else{
			name = "unavailable";
		}
		
		
		if(inAffordable){
			name += "_affordable";
		}else{
			name += "_unaffordable";
		}
		
		if(inBought){
			name += "_bought";
		}else{
			name += "_unbought";
		}
		
		string s = string.Empty;
		
		if(isBought){
			myText.text = defaultValue;
			
			
		}else{
			
			// if its available
			if(isAvailable){
				
				// make the price green if we can afford it, red if we can't. doesnt'really matter here
				if(isAffordable){
					s += TT.blue("$") + TT.green(TT.formatLargeCurrency(price));
				}else{
					s += TT.blue("$") + TT.red(TT.formatLargeCurrency(price));
				}
			}else{
				s += TT.grey("Locked");
			}
			
			// set our text
			myText.text = s;
		
		}
		
	}
	
	
	
	
	
}
