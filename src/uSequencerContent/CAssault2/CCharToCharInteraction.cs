using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Static tracking of the characters and loot boxes near the active character that currently show
/// interaction icons. The "Prev" lists keep the previous pass so that stale icons can be removed.
/// </summary>
public class CCharToCharInteraction : MonoBehaviour
{
	// Consts
	private const float c_InteractionDist = 2f;
	/// <summary>
	/// This must stay equal to c_InteractionDist squared (2 * 2).
	/// </summary>
	private const float c_InteractionDistSqr = 4.0f;
	
	// Attributes
	private static List<CCharacter>			s_CharsWithInteractionIcons			= new List<CCharacter>();
	private static List<CCharacter>			s_CharsWithInteractionIconsPrev		= new List<CCharacter>();
	private static List<CLootBox>			s_BoxesWithInteractionIcons			= new List<CLootBox>();
	private static List<CLootBox>			s_BoxesWithInteractionIconsPrev		= new List<CLootBox>();
	
	private static List<CCharacter>			s_NearInjuredChars					= new List<CCharacter>();
	private static List<CCharacter>			s_NearIncapacitatedChars			= new List<CCharacter>();
	private static List<CCharacter>			s_NearMeleeAttackableChars			= new List<CCharacter>();
	private static List<CLootBox>			s_NearLootBoxes						= new List<CLootBox>();
	
	/// <summary>
	/// Together with s_LastTimeChecked, this lets a repeat call at the same position within 1
	/// second be skipped.
	/// </summary>
	private static Vector3					s_LastPositionChecked				= Vector3.zero;
	private static float					s_LastTimeChecked					= 0f;
	private static int s_Count = 0;
	
	
	
	
	//// PUBLIC METHODS ////
	
	public static void ClearLists()
	{
		// This only forgets the tracked objects; icons already created are not removed here.
		s_CharsWithInteractionIcons.Clear();
		s_BoxesWithInteractionIconsPrev.Clear();
		s_BoxesWithInteractionIcons.Clear();
		s_CharsWithInteractionIconsPrev.Clear();
		s_NearInjuredChars.Clear();
		s_NearIncapacitatedChars.Clear();
		s_NearMeleeAttackableChars.Clear();
		s_NearLootBoxes.Clear();
		
		s_LastPositionChecked = Vector3.zero;
		s_LastTimeChecked = 0f;
	}
	
	public static bool IsCloseToInteract(Vector3 origin, Vector3 targetPos)

	{
		// First we need to check if target is inside walkable terrain
		float dist = CTools.GetPathDistance(origin, targetPos);
		
		// -1 means there is no path to the target.
		if(dist == -1f)
		{
			// Not inside walkable terrain
			return(false);
		}
		
		// For a non-negative dist, this is the same as dist < 2.
		float distSqr		= dist * dist;
		
		return(distSqr < c_InteractionDistSqr);
	}
	
	
	public static void RefreshInteractIconsOnCharsNearActChar()
	{
		if(CCharacterManager.GetActiveChar() == null)
		{
			return;
		}
		
		// Get active char pos
		Vector3 pos = CCharacterManager.GetActiveCharTransform().position;

		// Call
		CCharToCharInteraction.EvaluateNearCharsInteractions(pos, CCharacterManager.GetActiveChar());
	}
	
	
	/// <summary>
	/// The list returned here is the shared static list, and the next evaluation clears and refills
	/// it. Callers that keep it must copy it.
	/// </summary>
	public static List<CCharacter> GetNearInjuredChars(CCharacter activeChar, Vector3 pos)
	{
		// Evaluate first
		CCharToCharInteraction.EvaluateNearCharsInteractions(pos, activeChar);
		
		// ...and return the given list
		return(CCharToCharInteraction.s_NearInjuredChars);
	}


	public static List<CCharacter> GetNearIncapChars(CCharacter activeChar, Vector3 pos)
	{
		// Evaluate first
		CCharToCharInteraction.EvaluateNearCharsInteractions(pos, activeChar);
		
		// ...and return the given list
		return(CCharToCharInteraction.s_NearIncapacitatedChars);
	}
	
	
	public static List<CLootBox> GetNearLootableBoxes(CCharacter activeChar, Vector3 pos)
	{
		// Evaluate first
		CCharToCharInteraction.EvaluateNearCharsInteractions(pos, activeChar);
		
		// ...and return the given list
		return(CCharToCharInteraction.s_NearLootBoxes);
	}
	
	
	public static List<CCharacter> GetNearMeleeAttackableChars(CCharacter activeChar, Vector3 pos)
	{
		// Evaluate first
		CCharToCharInteraction.EvaluateNearCharsInteractions(pos, activeChar);
		
		// ...and return the given list
		return(CCharToCharInteraction.s_NearMeleeAttackableChars);
	}
	
	
	public static void EvaluateNearCharsInteractions(Vector3 origin, CCharacter activeChar, bool setActiveCharConditions = false, bool force = false)
	{
		// force bypasses the one-second, same-position cache.
		if(s_LastPositionChecked == origin && (Time.time - s_LastTimeChecked) < 1f && !force)
		{
			// Do not perform the check... already done not so long time ago on same position
			return;
		}
		
		// Update once more last refresh time
		s_LastTimeChecked = Time.time;
		// The cache is stamped before the state check below. A second call at the same spot within
		// a second therefore returns early even if that check rejected the first call.
		s_LastPositionChecked = origin;
		
		s_Count ++;
		
		// Check if we are on the right turn state
		if(CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION || ((CCharacterManager.GetActiveChar().GetCharState() != ECharStates.IDLE) && (CCharacterManager.GetActiveChar().GetCharState() != ECharStates.IDLE_PEEK)))
		{
			HideAllInteractionIcons();
			return;
		}
		
		// The conditions are reset to false first; the per-object checks only ever set them to
		// true.
		if(setActiveCharConditions)
		{
			CConditions.Set("InjuredCharNearActChar",false);
			CConditions.Set("IncapCharNearActChar",false);
			CConditions.Set("LootableObjNearActChar",false);
		}
		
		s_NearInjuredChars.Clear();
		s_NearIncapacitatedChars.Clear();
		s_NearMeleeAttackableChars.Clear();
		s_NearLootBoxes.Clear();
		
		// Clear list of chars with interaction icons
		s_CharsWithInteractionIcons.Clear();
		s_BoxesWithInteractionIcons.Clear();
		
		// Use collider physics
		Collider [] cols = Physics.OverlapSphere(origin, CCharToCharInteraction.c_InteractionDist);
				
		foreach (Collider col in cols)
		{
			CCharacter givenChar = col.GetComponent<CCharacter>();
			CLootBox givenBox = col.GetComponent<CLootBox>();
			
			// One collider may carry both a character and a box, so both checks run.
			if(givenChar && CCharToCharInteraction.IsCloseToInteract(origin, givenChar.transform.position))
			{
				// Check for given chars if interaction is enabled between them
				CCharToCharInteraction.CheckInteractionsForGivenChar(givenChar, activeChar, setActiveCharConditions);
			}
			
			if(givenBox && CCharToCharInteraction.IsCloseToInteract(origin, givenBox.transform.position))
			{
				// Check for given box if interaction is enabled with it
				CCharToCharInteraction.CheckInteractionsForGivenBox(givenBox, activeChar, setActiveCharConditions);
			}
		}
		
		// Adjust interaction icons according to each chars interactions list
		foreach(CCharacter charXPrev in CCharToCharInteraction.s_CharsWithInteractionIconsPrev)
		{
			if(!CCharToCharInteraction.s_CharsWithInteractionIcons.Contains(charXPrev))
			{
				charXPrev.GetCCharInteractionIconsComponent().RemoveIntIcons();
				CCharToCharInteraction.s_CharsWithInteractionIcons.Remove(charXPrev);
			}
		}
		
		// Update chars interactions with icons list
		CCharToCharInteraction.s_CharsWithInteractionIconsPrev.Clear();
		foreach(CCharacter charX in CCharToCharInteraction.s_CharsWithInteractionIcons)
		{
			CCharToCharInteraction.s_CharsWithInteractionIconsPrev.Add(charX);
		}
		
		// Adjust interaction icons according to each box interactions list
		foreach(CLootBox boxXPrev in CCharToCharInteraction.s_BoxesWithInteractionIconsPrev)
		{
			if(!CCharToCharInteraction.s_BoxesWithInteractionIcons.Contains(boxXPrev))
			{
				boxXPrev.GetComponent<CCharInteractionIcons>().RemoveIntIcons();
				CCharToCharInteraction.s_BoxesWithInteractionIcons.Remove(boxXPrev);
			}
		}
		
		// Update boxes interactions with icons list
		CCharToCharInteraction.s_BoxesWithInteractionIconsPrev.Clear();
		foreach(CLootBox boxX in CCharToCharInteraction.s_BoxesWithInteractionIcons)
		{
			CCharToCharInteraction.s_BoxesWithInteractionIconsPrev.Add(boxX);
		}
	}
	
	
	/// <summary>
	/// Removes every icon and empties both the current and Prev lists, so the next pass starts with
	/// nothing to compare against.
	/// </summary>
	public static void HideAllInteractionIcons()
	{
		foreach(CCharacter charX in CCharToCharInteraction.s_CharsWithInteractionIcons)
		{
			charX.GetCCharInteractionIconsComponent().RemoveIntIcons();
		}

		CCharToCharInteraction.s_CharsWithInteractionIcons.Clear();
		CCharToCharInteraction.s_CharsWithInteractionIconsPrev.Clear();
		
		
		foreach(CLootBox boxX in CCharToCharInteraction.s_BoxesWithInteractionIcons)
		{
			boxX.GetComponent<CCharInteractionIcons>().RemoveIntIcons();
		}

		CCharToCharInteraction.s_BoxesWithInteractionIcons.Clear();
		CCharToCharInteraction.s_BoxesWithInteractionIconsPrev.Clear();
	}
	
	
	
	
	//// PRIVATE METHODS ////
	
	private static void CheckInteractionsForGivenBox(CLootBox givenBox, CCharacter interactorChar, bool setActiveCharConditions)
	{
		// Looted boxes are excluded from the near list and get no icon.
		if(givenBox.GetLooted())
		{
			return;
		}
		
		s_NearLootBoxes.Add(givenBox);
		
		// The Contains check keeps a box that is reached through several colliders to one entry
		// per pass.
		if(!s_BoxesWithInteractionIcons.Contains(givenBox))
		{
			s_BoxesWithInteractionIcons.Add(givenBox);
			givenBox.GetComponent<CCharInteractionIcons>().CreateIcons((uint)ECharInteraction.BAG, givenBox.gameObject);
			
			if(setActiveCharConditions)
			{
				CConditions.Set("LootableObjNearActChar", true);
			}
		}
	}

	
	private static void CheckInteractionsForGivenChar(CCharacter givenChar, CCharacter interactorChar, bool setActiveCharConditions)
	{
		// Get char type
		ECharType givenType			= givenChar.GetCharType();
		ECharType interactorType	= interactorChar.GetCharType();
		CCharData charDataComponent = givenChar.GetCharDataComponent();
		CCharInventory intCharInventory = interactorChar.GetInventoryComponent();
		
		// Evaluate conditions to enable icons...
		bool isDead					= (givenChar.GetCurrState()== ECharStates.DEAD);
		bool isOposite				= (givenType != interactorType);
		// Because HP <= 0 is below max, every incapacitated character also counts as hurt.
		bool isHurt					= (charDataComponent.GetHP() < charDataComponent.GetMaxHP()) && !isDead;
		bool isIncapacitated		= (charDataComponent.GetHP() <= 0f) && !isDead;
		// Sleeping and invisible characters count as not alive, which blocks all three icons.
		bool isAlive				= ((givenChar.GetCurrState() != ECharStates.DEAD) && (givenChar.GetCurrState() != ECharStates.SLEEPING) && (givenChar.GetCurrenCharVisMode() != ECharVisualMode.INVISIBLE));
		
		// Enable conditions...
		bool showIntIconKill		= (isOposite && (!isDead && isAlive));
		// Heal needs a Medkit and revive needs Morphine, both checked in the interactor's
		// inventory.
		bool showIntIconHeal		= (!isOposite && isHurt && (intCharInventory.GetItemCount("Medkit") > 0) && !isDead && isAlive);
		bool showIntIconRevive		= (!isOposite && isIncapacitated && (intCharInventory.GetItemCount("Morphine") > 0) && !isDead && isAlive);
		
		
		// Some exceptions...
		bool showIntIconLoot		= false;
		
		// Heal is not cleared for self; no icon is created for self further down.
		if(givenChar == interactorChar)
		{
			// Do NOT show interactions agains myself!
			showIntIconRevive	= false;
			showIntIconKill		= false;
			showIntIconLoot		= false;
		}

		
		// Set general conditions to be used by third-parties
		if(setActiveCharConditions)
		{
			// These conditions are set on isHurt and isIncapacitated alone, whatever the
			// character's side and even for self.
			if(isHurt)
			{
				CConditions.Set("InjuredCharNearActChar",true);
			}
			
			
			if(isIncapacitated)
			{
				CConditions.Set("IncapCharNearActChar",true);
			}
			
			
			if(showIntIconLoot)
			{
				CConditions.Set("LootableObjNearActChar",true);
			}	
		}
		
		// Add to internal lists when character has an interaction possibility
		if(isHurt)
		{
			s_NearInjuredChars.Add(givenChar);
		}
		
		if(isIncapacitated)
		{
			s_NearIncapacitatedChars.Add(givenChar);
		}
		

		// Create icon flags to pass to icons creation
		uint icons = 0;
		
		// Enable icons
		if(showIntIconKill)
		{
			s_NearMeleeAttackableChars.Add(givenChar);
			icons |= (uint)ECharInteraction.KILL;

		}
		
		if(showIntIconHeal)
		{
			icons |= (uint)ECharInteraction.HEAL;
		}
		
		if(showIntIconRevive)
		{
			icons |= (uint)ECharInteraction.REVIVE;
		}

		
		// Add char to list containing enabled interactions, or check for wether it's already in the list or not
		if((showIntIconKill || showIntIconHeal || showIntIconRevive) && (!s_CharsWithInteractionIcons.Contains(givenChar)))
		{
			s_CharsWithInteractionIcons.Add(givenChar);
			// Self can be in the list through heal but never gets an icon.
			if(givenChar != interactorChar)
			{
				givenChar.GetCCharInteractionIconsComponent().CreateIcons(icons, givenChar.gameObject);
			}
		}
	}
}
