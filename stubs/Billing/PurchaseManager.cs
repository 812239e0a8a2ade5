// Stand-in for the in-app billing plugin's PurchaseManager: nothing is paid for; only a test may record a purchase.
using System.Collections.Generic;

public static class PurchaseManager
{
	static HashSet<string> purchased = new HashSet<string>();

	public static bool unlocked_everything { get { return false; } }

	public static bool CheckPurchase(string productId) { return purchased.Contains(productId); }

	// For tests only; the game has no path to it.
	public static void SetPurchasedForTest(string productId) { purchased.Add(productId); }
}
