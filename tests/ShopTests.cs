/*
 * Tests check vehicle unlocks against stars and purchases, the shop info page, the buy-all
 * purchase screen and the back screen's advert links, driving the game through Run commands and
 * reading the open menu through MooManager. UpgradeManager caches totalCash, so each test that
 * changes stars or purchases marks the cache dirty before reading unlock state.
 */
using UnityEngine;
using Xunit;

// Vehicles, unlocks, the shop and the back screen.
public class ShopTests : GameTest
{
	/// <summary>
	/// Reads a public field of the menu by reflection and casts it to MooSubText; a field name that
	/// does not exist makes GetField return null and the call throws.
	/// </summary>
	static string Text(string menu, string field)
	{
		MooMenu m = MooManager.self.getMenu(menu);
		return ((MooSubText)m.GetType().GetField(field).GetValue(m)).text;
	}

	// Cost -1 opens only by a purchase; any other cost by the stars of levels 1..40 (the cash).
	[Theory]
	[InlineData(0, -1, 0, null, true)]
	[InlineData(2, 3, 2, null, false)]
	[InlineData(2, 3, 3, null, true)]
	[InlineData(2, -1, 120, null, false)]
	[InlineData(2, -1, 0, "vehicle_unlocked_2", true)]
	[InlineData(2, -1, 0, "vehicle_unlocked_3", false)]
	[InlineData(2, -1, 0, "flyplane_unlock_all_vehicles", true)]
	public void VehicleUnlocksByStarsOrOnlyByPurchaseAtCostMinusOne(int id, int cost, int stars, string purchase, bool unlocked)
	{
		AirportManager.airplaneFromId(id).setCost(cost);
		// Spreads the stars three per level from level 1: 3 fills level 1 only, while 120 fills
		// levels 1..40 with 3 each.
		for (int level = 1; stars > 0; level++, stars -= 3)
			PlayerPrefs.SetInt("starsForLevel_" + level, System.Math.Min(stars, 3));
		if (purchase != null)
			PurchaseManager.SetPurchasedForTest(purchase);
		UpgradeManager.setCacheDirty();
		Assert.True(UpgradeManager.totalCash >= 0);
		Assert.Equal(unlocked, UpgradeManager.isAirplaneUnlocked(id));
		Run("tap vs");
		// Button names count from 1, so vehicle id 2 is global_car3.
		Assert.Equal(unlocked, MooManager.self.getMenu("moo_vselect").transform.Find("global_car" + (id + 1)).gameObject.activeSelf);
	}

	[Fact]
	public void StarsAreCountedFromLevelOneAndCappedAtThreePerLevel()
	{
		// Level 0 is outside the counted range and adds nothing; level 40 is inside it, so the
		// total is 2.
		PlayerPrefs.SetInt("starsForLevel_0", 3);
		PlayerPrefs.SetInt("starsForLevel_40", 2);
		UpgradeManager.setCacheDirty();
		Assert.Equal(2, UpgradeManager.totalCash);
		for (int level = 1; level <= 40; level++)
			PlayerPrefs.SetInt("starsForLevel_" + level, 5);
		// The cache still holds 2, because nothing has marked it dirty since the stars changed.
		Assert.Equal(2, UpgradeManager.totalCash);
		UpgradeManager.setCacheDirty();
		// Forty levels at 5 stars each, capped at 3 per level, give 40 × 3 = 120.
		Assert.Equal(120, UpgradeManager.totalCash);
	}

	// The game registers no upgrades; one made as UpgradeManager.init makes its vehicles is item_0.
	[Fact]
	public void ShopInfoPageBuyUnlocksAnUpgradeAndShowsNewPrices()
	{
		new Upgrade(1, "Turbo", 0, 0, "Goes faster");
		Run("tap shop");
		Assert.Equal("moo_shop", Menu);
		Run("tap item_0");
		Assert.Equal("moo_info", Menu);
		Assert.Contains("can</color> afford this!", Text("moo_info", "txt_instruction"));
		Run("tap buy");
		Assert.Equal("moo_messagebox", Menu);
		Assert.Equal("New Prices!", Text("moo_messagebox", "titleMesh"));
		Run("tap ok");
		Assert.Equal("moo_shop", Menu);
		Assert.True(UpgradeManager.isUpgradeUnlocked(1));
	}

	// The info page: owned, previous one locked, not enough stars, sold only by purchase; no buy button in each.
	[Theory]
	[InlineData(0, 0, "You already own this!")]
	[InlineData(2, -1, "Purchase previous upgrades first!")]
	[InlineData(1, 4, "can't</color> afford this!")]
	[InlineData(1, -1, "can't</color> afford this!")]
	public void ShopInfoPageTellsWhyAVehicleCannotBeBought(int id, int cost, string instruction)
	{
		// Vehicle 1 is owned, at cost 0, only in the owned case; otherwise it is locked behind a
		// purchase, so vehicle 2 meets "previous upgrades first".
		AirportManager.airplaneFromId(1).setCost(cost == 0 ? 0 : -1);
		AirportManager.airplaneFromId(id).setCost(cost);
		Run("tap shop", "tap item_" + id);
		Assert.Equal("moo_info", Menu);
		Assert.EndsWith(instruction, Text("moo_info", "txt_instruction"));
		Assert.False(((Moo_InfoMenu)MooManager.self.getMenu("moo_info")).btn_buy.gameObject.activeSelf);
	}

	[Fact]
	public void BuyAllOnLevelSelectOpensThePurchaseScreenWhichBillingLeavesUnpaid()
	{
		PlayerPrefs.SetInt("levelMax", 11);
		Run("tap jeep", "tap back");
		Assert.Equal("moo_levelselectsimple", Menu);
		Run("tap buy");
		Assert.Equal("moo_purchase", Menu);
		Run("tap buy");
		Assert.Equal("Not bought", Text("moo_messagebox", "titleMesh"));
		Run("tap ok");
		Assert.Equal("moo_levelselectsimple", Menu);
	}

	// No IAS advert is ever ready, so the back screen's advert buttons keep their own links.
	[Fact]
	public void BackScreenAdvertButtonsKeepTheirOwnLinks()
	{
		Run("key Escape", "frames 2");
		Moo_BackScreen back = (Moo_BackScreen)Persistent.self.backScreen;
		foreach (MooAdvertButton b in new[] { back.btn1, back.btn2, back.btn3 })
			Assert.Equal(StaticBits.moreGamesURL, b.url);
	}
}
