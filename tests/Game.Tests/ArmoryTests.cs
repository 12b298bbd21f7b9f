// The armory screen of the main menu (CGUIArmory over CArmory): items bought with credits, kept in the player prefs.
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class ArmoryTests
{
	const string c_Panel = "UI Root (2D)/Camera/Anchor/PanelArmory/";

	/// <summary>
	/// Opens the main menu on the given data path (null starts a fresh one) and then the armory.
	/// The path is returned so a later call reopens on the same saved prefs.
	/// </summary>
	static string OpenArmory(string dataPath = null)
	{
		dataPath = TestGame.MainMenu(dataPath);
		Program.Command("click UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonArmory");
		Engine.RunSeconds(1.0f);
		return dataPath;
	}

	[Fact]
	public void BuyingAnItemTakesItsCostAndAddsItToTheStockForTheNextRun()
	{
		string dataPath = OpenArmory();
		CInvItemDef rifle = CArmory.GetItemForName("Weap M4A1");
		int credits = CCredits.GetCurrent();
		int stock = CArmory.GetArmoryBoughtCount(rifle);

		Program.Command("click " + c_Panel + "BottomPart/PoolSlot2");
		Program.Command("click " + c_Panel + "BottomPart/ButtonBuy");
		Assert.Equal(credits - rifle.m_ItemCreditsCost, CCredits.GetCurrent());
		Assert.Equal(stock + 1, CArmory.GetArmoryBoughtCount(rifle));
		Assert.EndsWith(" " + (stock + 1), GameObject.Find(c_Panel + "TopPart/ItemInArmory").GetComponent<UILabel>().text);

		// Reopening on the same data path reloads the prefs, so the spent credits and the added
		// stock must have been saved, not only held in memory.
		OpenArmory(dataPath);
		Assert.Equal(credits - rifle.m_ItemCreditsCost, CCredits.GetCurrent());
		Assert.Equal(stock + 1, CArmory.GetArmoryBoughtCount(CArmory.GetItemForName("Weap M4A1")));
	}

	// the buy button goes away once the credits don't cover the item, and doesn't come for an item that costs more
	[Fact]
	public void NoItemIsSoldForMoreCreditsThanThePlayerHas()
	{
		OpenArmory();
		CInvItemDef rifle = CArmory.GetItemForName("Weap M4A1");
		int stock = CArmory.GetArmoryBoughtCount(rifle);
		int bought = 0;
		Program.Command("click " + c_Panel + "BottomPart/PoolSlot2");
		// Each pass buys one rifle, so bought counts the purchases. The cap of 50 ends the loop
		// even if the button never goes away.
		for (; bought < 50 && GameObject.Find(c_Panel + "BottomPart/ButtonBuy") != null; ++bought)
		{
			Program.Command("click " + c_Panel + "BottomPart/ButtonBuy");
		}
		// What is left is below one rifle's cost, so one more purchase would have gone negative.
		Assert.InRange(CCredits.GetCurrent(), 0, rifle.m_ItemCreditsCost - 1);
		Assert.Equal(stock + bought, CArmory.GetArmoryBoughtCount(rifle));

		int credits = CCredits.GetCurrent();
		Program.Command("click " + c_Panel + "BottomPart/PoolSlot1");
		Assert.Null(GameObject.Find(c_Panel + "BottomPart/ButtonBuy"));
		Assert.Contains("[cc0000]", GameObject.Find(c_Panel + "TopPart/ItemCost").GetComponent<UILabel>().text);
		Assert.Equal(credits, CCredits.GetCurrent());
	}

	// the right arrow pages on only while items lie beyond the sixth slot (the explosives fit on one page); an empty slot selects nothing
	[Fact]
	public void PagingStopsAtTheLastItem()
	{
		OpenArmory();
		Program.Command("click " + c_Panel + "BottomPart/ButtonFilter");
		// With 2 to 5 explosives they all fit on one page. ButtonRight must not page on, slot 6
		// stays empty, and clicking it keeps slot 2's item selected.
		Assert.InRange(CArmory.GetArmoryItemCount(EInvItemType.EXPLOSIVES, false), 2, 5);
		Program.Command("click " + c_Panel + "BottomPart/ButtonRight");
		Program.Command("click " + c_Panel + "BottomPart/PoolSlot2");
		Program.Command("click " + c_Panel + "BottomPart/PoolSlot6");
		Assert.Equal(CText.GetText(CArmory.GetArmoryItem(1, EInvItemType.EXPLOSIVES, false).m_ItemName),
			GameObject.Find(c_Panel + "TopPart/ItemName").GetComponent<UILabel>().text);
		Assert.Empty(Engine.Exceptions);
	}
}
