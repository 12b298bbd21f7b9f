/*
 * Keeps a five-slot inventory for one character: slot 0 holds the primary weapon and slots 1 to 4
 * hold other items. Stores and removals are mirrored in CArmory by blocking and unblocking counts,
 * and most changes refresh the operator HUD. When a slot empties, RemoveInnerEmptySlots shifts
 * later items down so the used item slots stay packed from slot 1. Static helpers scan the scene
 * to reset, check or equip every HERO character.
 */
using UnityEngine;
using System.Collections;

public class CCharInventory : MonoBehaviour
{
	/// <summary>
	/// Index 0 is the primary weapon slot. The item-only loops below start at 1 to skip it.
	/// </summary>
	private InventorySlotContent[] m_Inventory		= new InventorySlotContent[5];
	
	/// <summary>
	/// Waits for CArmory to finish initialising, then one more second, before the tutorial grant,
	/// because StoreItem looks the item up by name through CArmory.
	/// </summary>
	private IEnumerator Start()
	{
		while(! CArmory.Inited())
			yield return 0;
		
		yield return new WaitForSeconds(1.0f);
		
		// Tutorial: first operator starts with a medkit
		if(	(Application.loadedLevelName.Contains("Scene_0_0"))
			&& (gameObject.name == "Operator1")
			&& (CTransLevelData.GetLevelMode() == CTransLevelData.ELevelMode.BASIC_TUTORIAL) )
		{
			StoreItem("Medkit", 1, -1, false);
		}
	}
	
	/// <summary>
	/// Puts count of item into a slot and blocks that count in the armory unless
	/// dontSubstFromArmory is set. With slotIdx -1 it reuses the slot already holding this item
	/// type, otherwise it takes the first free slot from 1. When every slot is full, nothing is
	/// stored or blocked.
	/// </summary>
	public void StoreItem(CInvItemDef item, int count, int slotIdx = -1, bool dontSubstFromArmory = false)
	{
		// Cant take stuff while sleeping
		if(gameObject.GetComponent<CCharacter>().GetCurrState() == ECharStates.SLEEPING)
			return;
		
		InventorySlotContent isc	= new InventorySlotContent();
		isc.itemType 				= item;
		isc.itemCount				= count;
		isc.isUsed					= true;

		if(slotIdx == -1)
			slotIdx = GetItemSlot(item);
		
		// Storing into slot 0 records this item's name as the player's last equipped weapon, under
		// a key built from this character's name.
		if(slotIdx == 0)
			CTools.StoreString(CArmory.GetNameForItem(item), 
								"LastWpnEquippedByPlr_" + CCharacterManager.GetNameForGO(gameObject, false),
								CPlayerID.GetPlayerName());
				
		// slot given or already exits
		if(slotIdx != -1)
		{
			// If we try to store an <blank> item in an occupied not InvCount slot, dont do anything
			if(	(m_Inventory[slotIdx].isUsed) 
				&& ((item.GetMaxInvCount() == 1) || (m_Inventory[slotIdx].itemType != item)))
			{
				// if new item is the same as already existing do nothing
				if(m_Inventory[slotIdx].itemType == item)
					return;
				
				// Delete first
				CArmory.UnBlockItem(m_Inventory[slotIdx].itemType, m_Inventory[slotIdx].itemCount);
				// An occupied slot with a different item type is emptied after its count is
				// unblocked, so the new item replaces it. A single-count item that is already in
				// the slot returns early, unchanged.
				m_Inventory[slotIdx].isUsed = false;
			}
			
			
			// The same stackable type is added to. For example, 2 grenades plus 1 gives 3, and 1
			// more is blocked. A slot found with isUsed false, still carrying this type from an
			// earlier removal, is overwritten instead.
			if(	m_Inventory[slotIdx].isUsed )
				m_Inventory[slotIdx].itemCount += count;
			else
				m_Inventory[slotIdx] = isc;
			
			
			if(! dontSubstFromArmory)
				CArmory.BlockItem(item, count);
			
			CGUIHUDInvItems.RefreshOperatorInv();
			return;
		}

		if(slotIdx == -1)
			slotIdx = GetEmptyInvSlotIdx();
		
		// No free item slot is left, so the item is dropped without touching the armory.
		if(slotIdx == -1)
			return;
		
		if(! dontSubstFromArmory)
			CArmory.BlockItem(item, count);
		
		m_Inventory[slotIdx] 		= isc;

		CGUIHUDInvItems.RefreshOperatorInv();
	}
	
	public void StoreItem(string itemIntName, int count, int slotIdx = -1, bool dontSubstFromArmory = false)
	{
		StoreItem(CArmory.GetItemForName(itemIntName), count, slotIdx, dontSubstFromArmory);
	}
	
	/// <summary>
	/// Writes the slot directly. There is no sleep check, no armory blocking and no HUD refresh.
	/// </summary>
	public void ForceStoreItem(int idx, string itemIntName, int count)
	{
		m_Inventory[idx].itemCount 	= count;
		m_Inventory[idx].isUsed 	= true;
		m_Inventory[idx].itemType 	= CArmory.GetItemForName(itemIntName);
	}
	
	/// <summary>
	/// True as soon as any slot from 1 to 4 holds a typed item with a positive count.
	/// </summary>
	public bool HasUsableItems()
	{
		// Skip primary wpn
		for(int idx=1; idx<m_Inventory.Length; idx++)
		{
			if(	! m_Inventory[idx].isUsed)
				continue;
			
			if(m_Inventory[idx].itemType == null)
				continue;
			
			if(m_Inventory[idx].itemCount <= 0)
				continue;
			
			return true;		
		}
		
		return false;
	}
	
	public void EmptyInvToArmory()
	{
		
		for(int i=0; i<m_Inventory.Length; i++)
		{
			if( (m_Inventory[i].isUsed)
				&& (m_Inventory[i].itemType)
				&& (m_Inventory[i].itemCount > 0) )
			{
				// Slot 0 is included here. Passing true stops slots from shifting while i walks
				// the array; a shift would move an item into an index already passed, and that
				// item would be skipped.
				RemoveItem(m_Inventory[i].itemType, m_Inventory[i].itemCount, true);
			}
		}
	}
	
	/// <summary>
	/// Counts occupied item slots, not units, so one slot holding 3 grenades counts as 1.
	/// </summary>
	public int GetTotalItemsInInv()
	{
		int count	= 0;
		
		
		for(int i=1; i<m_Inventory.Length; i++)
		{
			if( (m_Inventory[i].isUsed)
				&& (m_Inventory[i].itemType)
				&& (m_Inventory[i].itemCount > 0) )
			{
				count++;
			}
		}
		
		return count;
	}
	
	/// <summary>
	/// Lowers the armory's bought count by count, then removes and unblocks the same count from the
	/// inventory, so the items leave both places.
	/// </summary>
	public void DestroyItem(string itemIntName, int count = 1)
	{
		CInvItemDef item 		= CArmory.GetItemForName(itemIntName);
		
		int bought_count		= CArmory.GetArmoryBoughtCount(item);
		CArmory.SetArmoryBoughtCount(item, bought_count - count);
		
		RemoveItem(itemIntName, count);
	}
	
	public void RemoveItem(string itemIntName, int count)
	{
		RemoveItem(CArmory.GetItemForName(itemIntName), count);
	}
	
	/// <summary>
	/// Works on the first slot whose type matches. The requested count is subtracted and unblocked.
	/// When the slot reaches 0 or less, it is set to 0, freed and, unless dontRemoveInnerEmptySlots
	/// is set, later slots shift down. The HUD refreshes even if the item was not found.
	/// </summary>
	public void RemoveItem(CInvItemDef item, int count, bool dontRemoveInnerEmptySlots = false)
	{
		int slot_idx = GetItemSlot(item);
		
		if( (slot_idx != -1) && (m_Inventory[slot_idx].isUsed) )
		{
			// Taking from slot 0 clears the stored last equipped weapon name.
			if(slot_idx == 0)
				CTools.StoreString(string.Empty, 
				                    "LastWpnEquippedByPlr_" + CCharacterManager.GetNameForGO(gameObject, false),
				                    CPlayerID.GetPlayerName());
			
			m_Inventory[slot_idx].itemCount -= count;
			
			CArmory.UnBlockItem(item, count);
			
			if(m_Inventory[slot_idx].itemCount <= 0)
			{
				m_Inventory[slot_idx].itemCount = 0;
				m_Inventory[slot_idx].isUsed 	= false;
		         
				// Recalc current slot assignment, move items with higher idx down
				if(! dontRemoveInnerEmptySlots)
					RemoveInnerEmptySlots();
			}
		}
		
		CGUIHUDInvItems.RefreshOperatorInv();
	}
	
	// This function only works for strategy equipping screen
	public void RemoveItemFromInvSlot(int itemSlot, int count)
	{
		// Works like RemoveItem but addresses the slot by index, and it always compacts the slots
		// when one empties.
		if(m_Inventory[itemSlot].isUsed)
		{
			m_Inventory[itemSlot].itemCount -= count;
			
			CArmory.UnBlockItem(m_Inventory[itemSlot].itemType, count);
			
			if(m_Inventory[itemSlot].itemCount <= 0)
			{
				m_Inventory[itemSlot].itemCount = 0;
				m_Inventory[itemSlot].isUsed 	= false;
		         
				// Recalc current slot assignment, move items with higher idx down
				RemoveInnerEmptySlots();
			}
		}
		
		CGUIHUDInvItems.RefreshOperatorInv();
	}
	
	/// <summary>
	/// Clears slots 1 to 4 and keeps the primary weapon in slot 0. The armory counts are not
	/// changed.
	/// </summary>
	public void Reset()
	{
		for(int idx=1; idx<m_Inventory.Length; idx++)
		{
			m_Inventory[idx].isUsed 	= false;
			m_Inventory[idx].itemType 	= null;
			m_Inventory[idx].itemCount 	= 0;
		}
	}
	
	/// <summary>
	/// Returns the first free slot from 1, or -1 when slots 1 to 4 are all used.
	/// </summary>
	private int GetEmptyInvSlotIdx()
	{
		// Skip primary wpn
		for(int idx=1; idx<m_Inventory.Length; idx++)
		{
			if(! m_Inventory[idx].isUsed)
				return idx;
		}
		
		return -1;
	}
	
	/// <summary>
	/// For a used, typed slot, returns the item's name and sets count. Otherwise it returns an
	/// empty string with count 0.
	/// </summary>
	public string GetSlotItemIntName(int idx, out int count)
	{
		count = 0;
		
		if(	(m_Inventory[idx].isUsed)
			&& (m_Inventory[idx].itemType != null) )
		{
			count = m_Inventory[idx].itemCount;
			return CArmory.GetNameForItem(m_Inventory[idx].itemType);
		}
		
		return string.Empty;
	}
	
	public InventorySlotContent GetSlotContent(int slotIdx)
	{
		return m_Inventory[slotIdx];
	}
	
	public string GetItemActionBitmapName(int invSlotIdx)
	{
		return m_Inventory[invSlotIdx].itemType.m_ActionIcon;
	}
	
	public string GetItemBitmapName(int invSlotIdx)
	{
		return m_Inventory[invSlotIdx].itemType.m_ItemBitmapName;
	}
	
	public int GetItemCount(int invSlotIdx)
	{
		return m_Inventory[invSlotIdx].itemCount;
	}
	
	public int GetItemCount(string itemIntName)
	{
		return GetItemCount(CArmory.GetItemForName(itemIntName));
	}
	
	public int GetItemCount(CInvItemDef item)
	{
		int slot = GetItemSlot(item);
		
		if(slot == -1)
			return 0;
		else
			return m_Inventory[slot].itemCount;
	}
	
	/// <summary>
	/// Searches all five slots, slot 0 included, by type alone, so a freed slot that still carries
	/// the type can match.
	/// </summary>
	public int GetItemSlot(CInvItemDef item)
	{
		for(int i=0; i<m_Inventory.Length; i++)
		{
			if(m_Inventory[i].itemType == item)
				return i;
		}
		
		return -1;
	}
	
	/// <summary>
	/// Runs only in levels whose name contains Scene_0_0. The chance adds 0.1 for veteran
	/// difficulty, 0.1 for SMART AI, and a campaign term. For example, veteran, SMART and campaign
	/// 3 give 0.1 + 0.1 + 0.2 = 0.4, while campaign 1 adds 0.
	/// </summary>
	public void SetEnemyInitalEquipment()
	{
		if(Application.loadedLevelName.Contains("Scene_0_0"))
		{
			// Chance to have frag grenade increases by mission
			float frag_chance = 0.0f;
		
			if(CDifficultySettings.GetCurrentDiffMode() == EDiffMode.VETERAN)
				frag_chance += 0.1f;
			
			EAIBehaviourType agr_type	= gameObject.GetComponent<CCharAI>().m_AIBehaviourType;
			if(agr_type == EAIBehaviourType.SMART)
				frag_chance += 0.1f;
			
			// Chances are reduced because they are the same on all missions
			if(CLevelInit.GetCurrCampaignIdx() == 1)
				frag_chance += (CLevelInit.GetCurrCampaignIdx() - 1) * 0.07f;
			else
				frag_chance += (CLevelInit.GetCurrCampaignIdx() - 1) * 0.1f;
			
			// The grenade is stored with dontSubstFromArmory set, so the armory is not touched.
			if(Random.value < frag_chance)
			{
				StoreItem("FragGrenade", 1, -1, true);
			}
		}
	}
	
	/// <summary>
	/// Moves the first used slot that follows a gap down by one, then recurses until nothing moves.
	/// For example, [W, _, A, _, B] becomes [W, A, _, _, B], then [W, A, _, B, _], then [W, A, B,
	/// _, _]. Slot 0 never takes part.
	/// </summary>
	private void RemoveInnerEmptySlots()
	{
		bool changed = false;
				
		// primary wpn slot forbidden
		for(int base_idx=1; base_idx<m_Inventory.Length-1; base_idx++)
		{
			if(	(! m_Inventory[base_idx].isUsed) 
				&& (m_Inventory[base_idx + 1].isUsed) )
			{
				m_Inventory[base_idx] 			= m_Inventory[base_idx + 1];
				// The source slot is marked free after the copy, so the item is not held in two
				// used slots.
				m_Inventory[base_idx + 1].isUsed = false;
				
				changed = true;
				break;
			}
		}
		
		if(changed)
			RemoveInnerEmptySlots();
	}
	
	/// <summary>
	/// Only HERO characters are reset; all other inventories are left alone.
	/// </summary>
	public static void ResetOperators()
	{
		CCharInventory[] char_invs = FindObjectsOfType(typeof(CCharInventory)) as CCharInventory[];
		
		foreach(CCharInventory cinv in char_invs)
		{
			CCharacter cchar = cinv.gameObject.GetComponent<CCharacter>();
			if(cchar.GetCharType() != ECharType.HERO)
				continue;
			
			cinv.Reset();
		}
	}
	
	/// <summary>
	/// Heroes that start asleep are skipped. With no qualifying heroes the result is true.
	/// </summary>
	public static bool AllOperatorsHavePrimWeapons()
	{
		CCharInventory[] char_invs = FindObjectsOfType(typeof(CCharInventory)) as CCharInventory[];
		
		foreach(CCharInventory cinv in char_invs)
		{
			CCharacter cchar = cinv.gameObject.GetComponent<CCharacter>();
			if(cchar.GetCharType() != ECharType.HERO)
				continue;
			
			if(cchar.StartsInSleepMode())
				continue;
			
			if(cinv.GetSlotContent(0).isUsed == false)
				return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Equips the weapon list entry of each hero's slot 0 item through CCharWeaponManager. Heroes
	/// with an empty slot 0 are left as they are.
	/// </summary>
	public static void EquipOperatorPrimaryWeapons()
	{
		CCharInventory[] char_invs 	= FindObjectsOfType(typeof(CCharInventory)) as CCharInventory[];
		
		foreach(CCharInventory cinv in char_invs)
		{
			CCharacter cchar = cinv.gameObject.GetComponent<CCharacter>();
			if(cchar.GetCharType() != ECharType.HERO)
				continue;
			
			if(cinv.GetSlotContent(0).isUsed == true)
			{
				cinv.GetComponent<CCharWeaponManager>().EquipWeapon(
				                                cinv.GetSlotContent(0).itemType.m_WeaponListEntry);
			}
		}
	}
	
	/// <summary>
	/// Only shows the silencer-on fly-out text for this character; no inventory state changes here.
	/// </summary>
	public void EquipSilencerIfNeeded()
	{
		CGUIFlyOutText.CreateFlyOutText(gameObject.GetComponent<CCharacter>(), 
                                        CText.GetText("ACTION_SILENCER_ON"), 
                                        CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 
                                        1.0f);
	}
}
