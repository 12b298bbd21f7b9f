/*
 * Holds one purchasable upgrade and builds its localized description, which CInvItemDef joins line
 * by line for each bought upgrade.
 */
using UnityEngine;

public class CItemUpgrade : MonoBehaviour {
	
	public enum EUpgradeType
	{
		NONE,
		RAISE_HIT_PROB,
		RAISE_CRIT_PROB, 
		RAISE_MAGAZINE_CAPACITY,
		SILENCER
	};
	
	public string m_ItemName;
	public string m_ItemDesc;
	
	public string m_ItemSpriteName;
	
	public int m_ItemCreditsCost;
	
	public EUpgradeType m_UpgradeType;
	public float m_UpgradeValue; //used for numeric upgrades
	
	public string GetUpgradeDescriptionString(bool withName = false){
		string resultStr = string.Empty;
		switch(m_UpgradeType){
		case EUpgradeType.NONE:
			resultStr = string.Empty;
			break;
		case EUpgradeType.RAISE_CRIT_PROB:
			// Probability values are fractions turned into whole percents by truncation, e.g. 0.25
			// gives 25.
			resultStr = string.Format(CText.GetText("UPGRADE_VALUE_DESC_RAISE_CRIT_PROB"), (int)(m_UpgradeValue * 100.0f));
			break;
		case EUpgradeType.RAISE_HIT_PROB:
			resultStr = string.Format(CText.GetText("UPGRADE_VALUE_DESC_RAISE_HIT_PROB"), (int)(m_UpgradeValue * 100.0f));
			break;
		case EUpgradeType.RAISE_MAGAZINE_CAPACITY:
			resultStr = string.Format(CText.GetText("UPGRADE_VALUE_DESC_RAISE_AMMO"), (int)m_UpgradeValue);
			break;
		case EUpgradeType.SILENCER:
			resultStr = CText.GetText("UPGRADE_VALUE_DESC_SILENCER");
			break;
		}
		// With a name the result is the localized name followed by the description in parentheses;
		// for NONE the parentheses are empty.
		if(withName){
			resultStr = CText.GetText(m_ItemName) + " ("+ resultStr + ")";
		}
		return resultStr;
	}
}
