using UnityEngine;
using System;

public class CInvItemDef : MonoBehaviour 
{
	public string 		m_ItemName = "unnamed item";
	public bool 		m_ItemDisabled = false;
	public EInvItemType m_ItemType = EInvItemType.MISC;
	
	//only items with this WeaponListType will show in the equip screen
	public EWeaponList	m_WeaponListEntry = EWeaponList.WEAP_COLT1911_PISTOL;
	
	//Preview Model
	public string 		m_PreviewModelPath = string.Empty;
	public float		m_PreviewModelScale = 1.0f;
	public float		m_PreviewYDelta = 0.0f;
	public float		m_PreviewXRot = -1f;
	
	public string 		m_EventOnInvClick = string.Empty;
	public string 		m_EventOnSelectSpot = string.Empty;
	public string 		m_EventInteractionDone = string.Empty;
	public string		m_ItemDescription 	= string.Empty;
	public CItemUpgrade[] m_ItemUpgrades	= null;
	public string 		m_ActionIcon = string.Empty;
	
	//Behavior Flags
	public bool			m_AutoDeactiveAndDecrease = true;

	
	
	//Inventory Stuff
	public int 			m_MaxCountInInv = 1;
	public int 			m_InvForcedSlot = -1;
	
	public bool			m_ShowsInCharInv = true;
	public bool			m_ShowsInEquipScreen = true;
	
	//the max inv count of grenades depends on the purchase: buy Elite Grenade Carrier (+1 total). This is handled here:
	public int GetMaxInvCount(){
		// The bonus is keyed on the GameObject name, so renaming one of these three objects
		// silently drops the +1.
		if(gameObject.name == "FragGrenade" || gameObject.name == "FlashBang" || gameObject.name == "SmokeGrenade")
		{
			// The purchase flag is stored per player and defaults to false, so a player with no
			// record gets the base count.
			if(CTools.RestoreBool("Inv_GrenadeEnhancementBought", false, CPlayerID.GetPlayerName()))
			{
				return m_MaxCountInInv + 1;
			}
		}
		return m_MaxCountInInv;
	}
	
	//Behaviour if instance from here is used on map (use)
	public int 			m_WhenUsedDecreaseBy = 1;
	public bool			m_DecreaseOnInteractionDone = true;
	
	//GUI
	public int 			m_ItemCreditsCost = 0;	
	public string 		m_ItemBitmapName = string.Empty;
	public string		m_ItemActiveBitmapName = string.Empty;
	public Vector2 		m_BitmapSize;
	
	public float 		m_InvButtonResizeFact = 0.5f;
	public float 		m_ActItemButtonResizeFact = 1.0f;
	public float 		m_CornerIconResizeFact = 0.2f;
	
	public bool			m_PausedActionIndirect = false;
	
	public string		m_ControlEventOnBuy 	= string.Empty;
	
	/// <summary>
	/// Only bought upgrades are listed, each ending in a newline. The result is empty when nothing
	/// is bought or the item has no upgrades.
	/// </summary>
	public string GetAllUpgradesText(){
		int maxUpgradesCount = CArmory.GetArmoryItemMaxUpgradesCount(this);
		string upgradesTextAllBought = string.Empty;
		for(int i = 0; i < maxUpgradesCount; i++){
			CItemUpgrade currUpgrade = CArmory.GetArmoryItemUpgrade(this, i); 
			if(CArmory.IsArmoryItemUpgradeBought(this, i)){
				upgradesTextAllBought = upgradesTextAllBought + currUpgrade.GetUpgradeDescriptionString(true) + "\n";
			}
		}
		return upgradesTextAllBought;
	}
}
