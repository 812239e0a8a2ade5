/*
 * Detail screen for one upgrade, and setButtonAndObject must be called before popUp. popUp copies
 * the button's material to the preview and fills the titles, cost, bonus and instruction texts
 * from the button's flags and the upgradeable's data. The buy button is shown only for an
 * available, affordable, unbought upgrade. Pressing it unlocks the upgradeable and opens a message
 * box whose OK returns to the shop.
 */
using UnityEngine;


public class Moo_InfoMenu : MooMenu {
	
	public MooSubText txt_title_left;
	public MooSubText txt_title_right;

	public MooSubText txt_instruction;
	
	public MooSubText txt_object_title;
	public MooSubText txt_object_description;
	public MooSubText txt_object_cost;
	public MooSubText txt_object_hike;
	
	public MooButton btn_buy;
	public MooButton btn_back;
	
	public Renderer previewRenderer;
	
	MooUpgradeButton sourceButton;
	Upgradeable sourceUpgradeable;
	
	public override void safeUpdate(){
		
	}
	
	public override void popUp(){
		
		base.popUp();
		
		// Without setButtonAndObject, the menu opens with whatever text the labels already hold.
		if(sourceButton != null && sourceUpgradeable != null){
			
			previewRenderer.material = sourceButton.renderer.material;
			
			string heading_l = string.Empty;
			
			string object_cost = "Cost: " + TT.blue("$");
			
			// Affordability colours both the player's cash and the item cost, green or red
			// together.
			if(sourceButton.isAffordable){
				heading_l += TT.green(TT.price(UpgradeManager.totalCash));
				object_cost += TT.green(TT.price(sourceUpgradeable.cost));
			}else{
				heading_l += TT.red(TT.price(UpgradeManager.totalCash));
				object_cost += TT.red(TT.price(sourceUpgradeable.cost));
			}
			
			
			string heading_r = TT.blue(TT.price(UpgradeManager.pricePerCustomer)) + " (bonus)";;
			
			string object_hike = "-Bonus " + TT.blue("$" + sourceUpgradeable.hike) + " per passenger!";
			if(sourceUpgradeable is Airplane){
				object_hike += "\n\n-Carries " + TT.blue((sourceUpgradeable as Airplane).capacity.ToString()) + " passengers";
			}
			
			
			txt_title_right.text = heading_r;
			txt_title_left.text = heading_l;
			
			txt_object_cost.text = object_cost;
			// wrapText breaks the description at the label's overrideWrapSize before setting it.
			txt_object_description.wrapText = "-" + sourceUpgradeable.description;
			txt_object_hike.text = object_hike;
			
			txt_object_title.text = sourceUpgradeable.title;
			
			bool showBuyButton = false;
			
			// Bought takes precedence over available, and an unavailable item shows the
			// prerequisite hint.
			if(sourceButton.isBought){
				txt_instruction.text = "You already own this!";
				btn_buy.gameObject.SetActive(false);
			}else if(sourceButton.isAvailable){
				
				if(sourceButton.isAffordable){
					showBuyButton = true;
					
					txt_instruction.text = "You  " + TT.green("can") + " afford this!";
				}else{
					
					txt_instruction.text = "You  " + TT.red("can't") + " afford this!";
				}
				
				if(showBuyButton){
					btn_buy.gameObject.SetActive(true);
					// myString is set to "buy" so that a press reaches the buy branch in
					// buttonPressed.
					btn_buy.myString = "buy";
				}else{
					btn_buy.gameObject.SetActive(false);
				}
			}else{
				btn_buy.gameObject.SetActive(false);
				txt_instruction.text = "Purchase previous upgrades first!";
			}
		}else{
			Debug.Log("Moo_InfoMenu:: Can't set text values.  sourceButton: " + sourceButton + "   sourceUpgradeable: " + sourceUpgradeable);
			
		}
	}
	
	public override void buttonPressed(string inString){
		base.buttonPressed(inString);
		
		if(inString == "back"){
			MooManager.self.showMenu("moo_shop", true, "");
		}
		
		if(inString == "purchase"){
			MooManager.show("moo_purchase");
		}
		
		if(inString == "buy"){
			sourceUpgradeable.setUnlocked(true);
			
			// pricePerCustomer is read after setUnlocked, so the message reflects any change the
			// unlock made to it.
			int newHike = UpgradeManager.pricePerCustomer;
			
			string s = "Bonus " + TT.blue("$" + newHike) + " per passenger.";
			
			if(sourceUpgradeable is Airplane){
				s += "\n\n You can now also carry " + TT.blue((sourceUpgradeable as Airplane).capacity.ToString()) + " passengers";
			}
			
			MooManager.self.messageBoxOK("New Prices!", s, messageBoxComplete);
		}
	}
	
	
	public void messageBoxComplete(){
		MooManager.self.showMenu("moo_shop", true, "");
	}
	
	
	
	
	
	
	public void setButtonAndObject(MooUpgradeButton inButton, Upgradeable inUpgradeable){
		sourceButton = inButton;
		sourceUpgradeable = inUpgradeable;
	}
}
