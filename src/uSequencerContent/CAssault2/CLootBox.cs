using UnityEngine;
using System.Collections;

// A box in the level an operator can loot once for credits.
public class CLootBox : MonoBehaviour
{
	private bool m_Looted = false;
	
	// every box gets its interaction icons (CCharToCharInteraction shows them) and starts unlooted
	public static void InitLevelLootBoxes()
	{
		CLootBox[] boxes = FindObjectsOfType(typeof(CLootBox)) as CLootBox[];
		foreach(CLootBox box in boxes)
		{
			box.m_Looted = false;
			if(box.GetComponent<CCharInteractionIcons>() == null)
			{
				box.gameObject.AddComponent<CCharInteractionIcons>();
			}
		}
	}
	
	public bool GetLooted()
	{
		return m_Looted;
	}
	
	// returns the credits found; the caller books them in the level stats
	public int LootBox()
	{
		if(m_Looted)
		{
			return 0;
		}
		
		m_Looted = true;
		GetComponent<CCharInteractionIcons>().RemoveIntIcons();
		return CCredits.GetLootBoxCreditsVal();
	}
}
