/*
 * Builds the armory catalogue once, as CInvItemDef components on child objects of an inactive
 * "_Armory" object, and gives each weapon three CItemUpgrade components priced at half its cost.
 * Lookups by index rebuild a filtered list from the catalogue on each call. Bought counts and
 * upgrade flags go through CTools per player name, under keys built from the item's object name.
 * Blocked counts live only in memory, and the available count is bought minus blocked, never below
 * zero. The bought counts can be written to a single string and read back from it.
 */
using UnityEngine;
using System.Collections.Generic;

// The item catalogue of the armory, the stock bought with credits and the upgrades bought (kept in the player prefs),
// and the items the operators hold in the current level (blocked, not available to others).
public class CArmory
{
	/// <summary>
	/// Catalogue in the order of the Add calls in InitArmoryItemList; the indices of GetArmoryItem
	/// follow this order after filtering.
	/// </summary>
	private static List<CInvItemDef>			s_Items				= new List<CInvItemDef>();
	/// <summary>
	/// Keyed by the item component itself; emptied by ClearList.
	/// </summary>
	private static Dictionary<CInvItemDef, int>	s_BlockedCount		= new Dictionary<CInvItemDef, int>();
	/// <summary>
	/// Start stock per object name, passed to CTools.RestoreInt on each bought-count read;
	/// ClearList keeps it, and a rebuild overwrites the entries of the same names.
	/// </summary>
	private static Dictionary<string, int>		s_StartStock		= new Dictionary<string, int>();
	private static bool							s_Inited			= false;

	//--------------------------------------------------------------
	public static void InitArmoryItemList()
	{
		// A second call returns here, so the catalogue and its root object are built once until
		// ClearList resets the flag.
		if (s_Inited)
		{
			return;
		}

		GameObject root = new GameObject("_Armory");
		// The root is inactive, so the definition objects under it are inactive in the scene as
		// well.
		root.SetActive(false);

		// Arguments are object name, weapon entry, icon, credit cost and start stock; e.g. the
		// Colt1911 costs 100, starts with 4 in stock, and its upgrades cost 50 each.
		AddWeapon(root, "Weap Colt1911", EWeaponList.WEAP_COLT1911_PISTOL, "Equip_Colt1911", 100, 4);
		AddWeapon(root, "Weap M4A1", EWeaponList.WEAP_M4A1_CARBINE, "M4A1", 250, 4);
		AddWeapon(root, "Weap M1014", EWeaponList.WEAP_M1014_SHOTGUN, "M1014", 250, 0);
		AddWeapon(root, "Weap M110", EWeaponList.WEAP_M110_SNIPER, "M110", 350, 0);
		AddWeapon(root, "Weap M249", EWeaponList.WEAP_M249_LIGHT_MACHGUN, "M249", 350, 0);

		// Arguments are object name, type, credit cost, most held in inventory and start stock.
		AddItem(root, "FragGrenade", EInvItemType.EXPLOSIVES, 30, 2, 2);
		AddItem(root, "FlashBang", EInvItemType.EXPLOSIVES, 25, 2, 0);
		AddItem(root, "SmokeGrenade", EInvItemType.EXPLOSIVES, 20, 2, 0);
		AddItem(root, "ProximityMine", EInvItemType.EXPLOSIVES, 40, 2, 0);
		AddItem(root, "RemoteCtrlExplosives", EInvItemType.EXPLOSIVES, 60, 1, 0);
		AddItem(root, "Medkit", EInvItemType.MISC, 30, 2, 2);
		AddItem(root, "Morphine", EInvItemType.MISC, 40, 1, 1);

		// Hidden from the equip screen; each of these two names the control event to raise when it
		// is bought.
		CInvItemDef item = AddItem(root, "GrenadeEnhancer", EInvItemType.MISC, 200, 1, 0);
		item.m_ShowsInEquipScreen = false;
		item.m_ControlEventOnBuy = "BoughtGrenadeEnhancer";

		item = AddItem(root, "ExperiencePoints", EInvItemType.MISC, 100, 1, 0);
		item.m_ShowsInEquipScreen = false;
		item.m_ControlEventOnBuy = "BoughtTraining";

		s_Inited = true;
	}

	private static CInvItemDef AddItem(GameObject root, string name, EInvItemType type, int cost, int maxInInv, int startStock)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = root.transform;

		CInvItemDef item = go.AddComponent<CInvItemDef>();
		// Text ids come from the object name with spaces turned to underscores and upper-cased,
		// e.g. "Weap M4A1" gives ITEM_NAME_WEAP_M4A1 and ITEM_DESC_WEAP_M4A1.
		item.m_ItemName = "ITEM_NAME_" + name.Replace(' ', '_').ToUpper();
		item.m_ItemDescription = "ITEM_DESC_" + name.Replace(' ', '_').ToUpper();
		item.m_ItemType = type;
		item.m_ItemCreditsCost = cost;
		item.m_MaxCountInInv = maxInInv;
		item.m_ItemBitmapName = name;
		item.m_ActionIcon = name;
		// An empty array, so GetArmoryItemMaxUpgradesCount gives 0 for items that are not weapons.
		item.m_ItemUpgrades = new CItemUpgrade[0];

		s_Items.Add(item);
		// A repeated name would overwrite the earlier start stock.
		s_StartStock[name] = startStock;
		CGUIActCharPanel.CorrectButtonPrefabLinks(go);   // the action panel's buttons that use this item
		return item;
	}

	// a weapon goes to the primary slot and has three upgrades
	private static void AddWeapon(GameObject root, string name, EWeaponList weapon, string icon, int cost, int startStock)
	{
		// Weapons hold at most one in the inventory; the icon argument then replaces the
		// name-based bitmap and action icon set by AddItem.
		CInvItemDef item = AddItem(root, name, EInvItemType.WEAPONS, cost, 1, startStock);
		item.m_WeaponListEntry = weapon;
		item.m_InvForcedSlot = 0;
		item.m_ItemBitmapName = icon;
		item.m_ActionIcon = icon;
		// Each upgrade costs half the weapon's cost by integer division, e.g. 250 gives 125 and
		// 350 gives 175.
		item.m_ItemUpgrades = new CItemUpgrade[]
		{
			AddUpgrade(item, "UPGRADE_HIT_PROB", CItemUpgrade.EUpgradeType.RAISE_HIT_PROB, 0.05f, cost / 2),
			AddUpgrade(item, "UPGRADE_MAGAZINE", CItemUpgrade.EUpgradeType.RAISE_MAGAZINE_CAPACITY, 2.0f, cost / 2),
			AddUpgrade(item, "UPGRADE_SILENCER", CItemUpgrade.EUpgradeType.SILENCER, 0.0f, cost / 2)
		};
	}

	private static CItemUpgrade AddUpgrade(CInvItemDef item, string textId, CItemUpgrade.EUpgradeType type, float value, int cost)
	{
		// The upgrade goes on the item's own object, so a weapon object carries one CInvItemDef
		// and three CItemUpgrade components.
		CItemUpgrade upgrade = item.gameObject.AddComponent<CItemUpgrade>();
		upgrade.m_ItemName = textId;
		upgrade.m_ItemDesc = textId + "_DESC";
		upgrade.m_ItemSpriteName = textId;
		upgrade.m_UpgradeType = type;
		upgrade.m_UpgradeValue = value;
		upgrade.m_ItemCreditsCost = cost;
		return upgrade;
	}

	public static bool Inited()
	{
		return s_Inited;
	}

	public static void ClearList()
	{
		// Only the two collections and the flag are reset; the next InitArmoryItemList builds a
		// new catalogue.
		s_Items.Clear();
		s_BlockedCount.Clear();
		s_Inited = false;
	}

	//--------------------------------------------------------------
	// items of the type (NOTDEF: all); onlyOwned: only the items the player has bought
	private static List<CInvItemDef> GetFilteredItems(EInvItemType type, bool onlyOwned)
	{
		List<CInvItemDef> list = new List<CInvItemDef>();
		foreach (CInvItemDef item in s_Items)
		{
			// Disabled items are left out under every filter; NOTDEF matches any type.
			if (item.m_ItemDisabled || (type != EInvItemType.NOTDEF && item.m_ItemType != type))
			{
				continue;
			}
			// Owned means a bought count above zero as read by GetArmoryBoughtCount.
			if (onlyOwned && GetArmoryBoughtCount(item) <= 0)
			{
				continue;
			}
			list.Add(item);
		}
		return list;
	}

	public static CInvItemDef GetArmoryItem(int idx, EInvItemType type, bool onlyOwned)
	{
		// The list is rebuilt on each call, so idx is a position within the filtered list, e.g.
		// with nothing disabled idx 1 of WEAPONS is the M4A1; out of range gives null.
		List<CInvItemDef> list = GetFilteredItems(type, onlyOwned);
		return (idx >= 0 && idx < list.Count) ? list[idx] : null;
	}

	public static int GetArmoryItemCount(EInvItemType type, bool onlyOwned)
	{
		return GetFilteredItems(type, onlyOwned).Count;
	}

	public static CInvItemDef GetItemForName(string name)
	{
		foreach (CInvItemDef item in s_Items)
		{
			// Matches the object name such as "Medkit", not the ITEM_NAME text id; the first match
			// wins.
			if (item.name == name)
			{
				return item;
			}
		}
		return null;
	}

	public static string GetNameForItem(CInvItemDef item)
	{
		// Unity's bool test on the component: null or destroyed gives an empty string.
		return item ? item.name : string.Empty;
	}

	public static CInvItemDef GetItemForWeapon(EWeaponList weapon)
	{
		foreach (CInvItemDef item in s_Items)
		{
			if (item.m_ItemType == EInvItemType.WEAPONS && item.m_WeaponListEntry == weapon)
			{
				return item;
			}
		}
		return null;
	}

	//--------------------------------------------------------------
	public static int GetArmoryBoughtCount(CInvItemDef item)
	{
		if (!item)
		{
			return 0;
		}
		int startStock = 0;
		// A name without a start stock entry leaves the default at 0.
		s_StartStock.TryGetValue(item.name, out startStock);
		// Key "Armory_Bought_<name>", scoped to the current player name, with the start stock as
		// the default argument.
		return CTools.RestoreInt("Armory_Bought_" + item.name, startStock, CPlayerID.GetPlayerName());
	}

	public static void SetArmoryBoughtCount(CInvItemDef item, int count)
	{
		if (item)
		{
			// Negative counts are stored as 0.
			CTools.StoreInt(Mathf.Max(0, count), "Armory_Bought_" + item.name, CPlayerID.GetPlayerName());
		}
	}

	public static void AddArmoryBoughtItem(CInvItemDef item, int count)
	{
		// A negative count removes; e.g. 1 bought plus -3 is stored as 0 through the clamp in
		// SetArmoryBoughtCount.
		SetArmoryBoughtCount(item, GetArmoryBoughtCount(item) + count);
	}

	public static int GetBlockedItemCount(CInvItemDef item)
	{
		int count = 0;
		if (item)
		{
			s_BlockedCount.TryGetValue(item, out count);
		}
		return count;
	}

	public static void BlockItem(CInvItemDef item, int count)
	{
		if (item)
		{
			// Adds with no cap against the bought count; GetAvailableItemCount clamps the
			// difference.
			s_BlockedCount[item] = GetBlockedItemCount(item) + count;
		}
	}

	public static void UnBlockItem(CInvItemDef item, int count)
	{
		if (item)
		{
			// Never goes below 0, so unblocking more than was blocked leaves 0.
			s_BlockedCount[item] = Mathf.Max(0, GetBlockedItemCount(item) - count);
		}
	}

	public static int GetAvailableItemCount(CInvItemDef item)
	{
		// E.g. 4 bought and 3 blocked gives 1; 4 bought and 5 blocked gives 0.
		return Mathf.Max(0, GetArmoryBoughtCount(item) - GetBlockedItemCount(item));
	}

	//--------------------------------------------------------------
	public static int GetArmoryItemMaxUpgradesCount(CInvItemDef item)
	{
		// Three for weapons built by AddWeapon, 0 for other items and for null.
		return (item && item.m_ItemUpgrades != null) ? item.m_ItemUpgrades.Length : 0;
	}

	public static CItemUpgrade GetArmoryItemUpgrade(CInvItemDef item, int idx)
	{
		// The range check against the count also covers a null item, whose count is 0.
		return (idx >= 0 && idx < GetArmoryItemMaxUpgradesCount(item)) ? item.m_ItemUpgrades[idx] : null;
	}

	public static bool IsArmoryItemUpgradeBought(CInvItemDef item, int idx)
	{
		// Key "Armory_Upgrade_<name>_<idx>" per player; a null item reads false.
		return item && CTools.RestoreBool("Armory_Upgrade_" + item.name + "_" + idx, false, CPlayerID.GetPlayerName());
	}

	public static void SetArmoryItemUpgradeBought(CInvItemDef item, int idx, bool bought)
	{
		if (item)
		{
			CTools.StoreBool(bought, "Armory_Upgrade_" + item.name + "_" + idx, CPlayerID.GetPlayerName());
		}
	}

	//--------------------------------------------------------------
	// "name=count;name=count;..." for the cloud storage
	public static string GetBoughtItemsCountInString()
	{
		string result = string.Empty;
		foreach (CInvItemDef item in s_Items)
		{
			// Every catalogue item is written in catalogue order, each entry ending in ';', e.g.
			// "Medkit=2;Morphine=1;".
			result += item.name + "=" + GetArmoryBoughtCount(item) + ";";
		}
		return result;
	}

	public static void RestoreBoughtItemsFromString(string str)
	{
		// The empty piece after the last ';' splits into one part and is skipped, as are entries
		// whose count doesn't parse; unknown names give a null item, which SetArmoryBoughtCount
		// ignores, and items missing from the string keep their stored counts.
		foreach (string entry in str.Split(';'))
		{
			string[] pair = entry.Split('=');
			int count;
			if (pair.Length == 2 && int.TryParse(pair[1], out count))
			{
				SetArmoryBoughtCount(GetItemForName(pair[0]), count);
			}
		}
	}
}
