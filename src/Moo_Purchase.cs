using UnityEngine;

/// <summary>
/// Purchase screen for one product id. "buy" asks the billing for the purchase; only a purchase
/// that billing reports as made unlocks anything, and that is read through CheckPurchase.
/// </summary>
public class Moo_Purchase : MooMenu
{
	static string productId = string.Empty;
	static bool returnToLevelSelect = false;

	public MooSubText txt_product;

	public static void show(bool inReturnToLevelSelect, string inProductId)
	{
		returnToLevelSelect = inReturnToLevelSelect;
		productId = inProductId;
		MooManager.show("moo_purchase");
	}

	public override void popUp()
	{
		base.popUp();
		txt_product.text = productId;
	}

	public override void buttonPressed(string inString)
	{
		base.buttonPressed(inString);

		if (inString == "buy")
		{
			if (PurchaseManager.CheckPurchase(productId))
				MooManager.self.messageBoxOK("Thank you!", "Your purchase is unlocked.", goBack);
			else
				MooManager.self.messageBoxOK("Not bought", "The purchase was not completed.", goBack);
		}

		if (inString == "back")
		{
			goBack();
		}
	}

	void goBack()
	{
		if (returnToLevelSelect)
			Moo_LevelSelectSimple.show();
		else
			Moo_Intro.show();
	}
}
