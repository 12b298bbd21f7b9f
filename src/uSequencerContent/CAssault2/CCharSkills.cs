/*
 * Holds a character's ten skill levels and the static rules that turn a level into game values.
 * Levels are saved in PlayerPrefs under per-operator keys built from GetSkillStoreName. The static
 * helpers for string export and import, totals, refunds and reset all use that key layout. On a
 * hero, Start waits until the character manager reports an operator, then loads the levels into
 * m_SkillValue, which GetCharSkill reads; other character types keep zero levels. The derived
 * bonuses either step up at levels 25 and c_SkillMaxValue or grow linearly with the level, and
 * GetSortedList ranks the four characters by one skill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CCharSkills : MonoBehaviour
{
	/// <summary>
	/// Each value except NONE is also the index of that skill's slot in m_SkillValue.
	/// </summary>
	public enum ECharSkills
	{
		RIFLES					= 0,
		PISTOLS					= 1,
		SHOTGUNS				= 2,
		LMACHINE_GUNS			= 3,
		SNIPER_RIFLES			= 4,
		MEDICAL					= 5,
		GRENADE					= 6,
		EXPLOSIVES				= 7,
		CLOSE_COMBAT			= 8,
		MOVEMENT				= 9,
		/// <summary>
		/// NONE has no store name of its own: it takes the default branch of GetSkillStoreName and
		/// maps to EWeaponType.NONE.
		/// </summary>
		NONE					= 10
	}
	
	/// <summary>
	/// Top skill level, and also the threshold of the second bonus tier in GetNextBonusSkillLvl,
	/// GetAPFreeActionChance and GetMovementSkillIntrptAvoidProb.
	/// </summary>
	public const int c_SkillMaxValue = 50;
	
	private CCharacter m_Character = null;
	/// <summary>
	/// Current level per skill, indexed by the enum's integer value; it stays all zero until
	/// RestoreSkillValues runs, which only Start calls, and only for heroes.
	/// </summary>
	private int [] m_SkillValue = new int [10];
	
	
	
	
	
	// Awake is called when the script instance is being loaded.
	void Awake()
	{
		// Cached here so Start can read the character type after its wait.
		m_Character = gameObject.GetComponent<CCharacter>();
	}
	
	
	
	
	// Start is called just before any of the Update methods is called the first time.
	IEnumerator Start()
	{
		// Loading waits one frame and then until at least one operator is registered, so until
		// then GetCharSkill returns 0 for every skill.
		yield return(0);

		while(CCharacterManager.GetOperatorCount() == 0)
		{
			yield return(0);
		}

		// Only heroes load saved levels; every other type keeps zeros.
		if(m_Character.GetCharType() == ECharType.HERO)
		{
			RestoreSkillValues(CCharacterManager.GetNameForGO(gameObject, true));
		}
	}
	
	
	
	
	public int GetCharSkill(ECharSkills skill)
	{
		// Reads only the cached level, so values written later through StoreSkill do not appear
		// here until the levels are restored again.
		return(m_SkillValue[(int)skill]);
	}
	
	
	public static int GetSkillMaxValue()
	{
		return(c_SkillMaxValue);
	}
	
	public static string GetSkillName(ECharSkills skill)
	{
		// The localisation key is the store name with a prefix; e.g. RIFLES looks up
		// SKILL_NAME_AR.
		return(CText.GetText("SKILL_NAME_" + CCharSkills.GetSkillStoreName(skill)));
	}
	
	public static string GetSkillStoreName(ECharSkills skill)
	{
		// Store names are the suffix of every PlayerPrefs key and localisation key, so changing
		// one leaves levels saved under the old key unread.
		string storename = string.Empty;

		switch(skill)
		{
		case ECharSkills.CLOSE_COMBAT:
			storename = "CLOSE_COMBAT";
			break;
		case ECharSkills.RIFLES:
			storename = "AR";
			break;
		case ECharSkills.SNIPER_RIFLES:
			storename = "SR";
			break;
		case ECharSkills.LMACHINE_GUNS:
			storename = "LMG";
			break;
		case ECharSkills.PISTOLS:
			storename = "PISTOLS";
			break;
		case ECharSkills.SHOTGUNS:
			storename = "SHOTGUNS";
			break;
		case ECharSkills.MEDICAL:
			storename = "MEDICAL";
			break;
		case ECharSkills.MOVEMENT:
			storename = "MOVEMENT";
			break;
		case ECharSkills.EXPLOSIVES:
			storename = "EXPLOSIVES";
			break;
		case ECharSkills.GRENADE:
			storename = "GRENADES";
			break;
		default:
			// NONE and any out-of-range value end up here.
			storename = "UKNOWN SKILL";
			break;
		}
		
		return(storename);
	}
	
	
	public static EWeaponType GetWeaponTypeBySkill(ECharSkills charSkill)
	{
		switch(charSkill)
		{
			case ECharSkills.PISTOLS:
				return (EWeaponType.PISTOL);
				
			case ECharSkills.SHOTGUNS:
				return (EWeaponType.SHOTGUN);
				
			case ECharSkills.RIFLES:
				return (EWeaponType.ASSAULT_RIFLE);
				
			case ECharSkills.LMACHINE_GUNS:
				return (EWeaponType.LIGHT_MACHINE_GUN);
				
			case ECharSkills.SNIPER_RIFLES:
				return (EWeaponType.SNIPER_RIFLE);
		}
		
		// Non-weapon skills such as MEDICAL or GRENADE have no weapon type.
		return(EWeaponType.NONE);
	}
	
	
	public static int RestoreSkill(ECharSkills skill, string operatorName)
	{
		// Key layout is AT_CharSkill_<operator>_<store name>; e.g. operator Alpha with
		// SNIPER_RIFLES reads AT_CharSkill_Alpha_SR, and a missing key yields 0.
		return(PlayerPrefs.GetInt("AT_CharSkill_" + operatorName + "_" + CCharSkills.GetSkillStoreName(skill), 0));
	}
	
	public static void StoreSkill(ECharSkills skill, string operatorName, int skillValue)
	{
		// Writes under the same key that RestoreSkill reads.
		PlayerPrefs.SetInt("AT_CharSkill_" + operatorName + "_" + CCharSkills.GetSkillStoreName(skill), skillValue);
	}
	
	
	/// <summary>
	/// Copies all ten saved levels into the instance cache; the operator name must match the one
	/// used when the levels were stored.
	/// </summary>
	private void RestoreSkillValues(string operatorName)
	{
		m_SkillValue[(int)ECharSkills.CLOSE_COMBAT]		= CCharSkills.RestoreSkill(ECharSkills.CLOSE_COMBAT, operatorName);
		m_SkillValue[(int)ECharSkills.EXPLOSIVES]		= CCharSkills.RestoreSkill(ECharSkills.EXPLOSIVES, operatorName);
		m_SkillValue[(int)ECharSkills.GRENADE]			= CCharSkills.RestoreSkill(ECharSkills.GRENADE, operatorName);
		m_SkillValue[(int)ECharSkills.LMACHINE_GUNS]	= CCharSkills.RestoreSkill(ECharSkills.LMACHINE_GUNS, operatorName);
		m_SkillValue[(int)ECharSkills.MEDICAL]			= CCharSkills.RestoreSkill(ECharSkills.MEDICAL, operatorName);
		m_SkillValue[(int)ECharSkills.MOVEMENT]			= CCharSkills.RestoreSkill(ECharSkills.MOVEMENT, operatorName);
		m_SkillValue[(int)ECharSkills.PISTOLS]			= CCharSkills.RestoreSkill(ECharSkills.PISTOLS, operatorName);
		m_SkillValue[(int)ECharSkills.RIFLES]			= CCharSkills.RestoreSkill(ECharSkills.RIFLES, operatorName);
		m_SkillValue[(int)ECharSkills.SHOTGUNS]			= CCharSkills.RestoreSkill(ECharSkills.SHOTGUNS, operatorName);
		m_SkillValue[(int)ECharSkills.SNIPER_RIFLES]	= CCharSkills.RestoreSkill(ECharSkills.SNIPER_RIFLES, operatorName);
	}
	
	/// <summary>
	/// When clear is set, writes 0 for every skill instead of the cached levels and leaves the
	/// cache itself unchanged.
	/// </summary>
	private void SaveSkillValues(string operatorName, bool clear = false)
	{
		CCharSkills.StoreSkill(ECharSkills.CLOSE_COMBAT,	operatorName, clear ? 0 : m_SkillValue[(int)ECharSkills.CLOSE_COMBAT]);
		CCharSkills.StoreSkill(ECharSkills.EXPLOSIVES,		operatorName, clear ? 0 : m_SkillValue[(int)ECharSkills.EXPLOSIVES]);
		CCharSkills.StoreSkill(ECharSkills.GRENADE,			operatorName, clear ? 0 : m_SkillValue[(int)ECharSkills.GRENADE]);
		CCharSkills.StoreSkill(ECharSkills.LMACHINE_GUNS,	operatorName, clear ? 0 : m_SkillValue[(int)ECharSkills.LMACHINE_GUNS]);
		CCharSkills.StoreSkill(ECharSkills.MEDICAL,			operatorName, clear ? 0 : m_SkillValue[(int)ECharSkills.MEDICAL]);
		CCharSkills.StoreSkill(ECharSkills.MOVEMENT,		operatorName, clear ? 0 : m_SkillValue[(int)ECharSkills.MOVEMENT]);
		CCharSkills.StoreSkill(ECharSkills.PISTOLS,			operatorName, clear ? 0 : m_SkillValue[(int)ECharSkills.PISTOLS]);
		CCharSkills.StoreSkill(ECharSkills.RIFLES,			operatorName, clear ? 0 : m_SkillValue[(int)ECharSkills.RIFLES]);
		CCharSkills.StoreSkill(ECharSkills.SHOTGUNS,		operatorName, clear ? 0 : m_SkillValue[(int)ECharSkills.SHOTGUNS]);
		CCharSkills.StoreSkill(ECharSkills.SNIPER_RIFLES,	operatorName, clear ? 0 : m_SkillValue[(int)ECharSkills.SNIPER_RIFLES]);
	}
	
	
	/// <summary>
	/// Zeros every saved level for the operator through CTools, using the same key layout; the
	/// cache of a live component keeps its old values.
	/// </summary>
	public static void ResetSkills(string operatorName)
	{
		CTools.SetPlayerPrefsInt("AT_CharSkill_" + operatorName + "_" + CCharSkills.GetSkillStoreName(ECharSkills.CLOSE_COMBAT), 0);
		CTools.SetPlayerPrefsInt("AT_CharSkill_" + operatorName + "_" + CCharSkills.GetSkillStoreName(ECharSkills.EXPLOSIVES), 0);
		CTools.SetPlayerPrefsInt("AT_CharSkill_" + operatorName + "_" + CCharSkills.GetSkillStoreName(ECharSkills.GRENADE), 0);
		CTools.SetPlayerPrefsInt("AT_CharSkill_" + operatorName + "_" + CCharSkills.GetSkillStoreName(ECharSkills.LMACHINE_GUNS), 0);
		CTools.SetPlayerPrefsInt("AT_CharSkill_" + operatorName + "_" + CCharSkills.GetSkillStoreName(ECharSkills.MEDICAL), 0);
		CTools.SetPlayerPrefsInt("AT_CharSkill_" + operatorName + "_" + CCharSkills.GetSkillStoreName(ECharSkills.MOVEMENT), 0);
		CTools.SetPlayerPrefsInt("AT_CharSkill_" + operatorName + "_" + CCharSkills.GetSkillStoreName(ECharSkills.PISTOLS), 0);
		CTools.SetPlayerPrefsInt("AT_CharSkill_" + operatorName + "_" + CCharSkills.GetSkillStoreName(ECharSkills.RIFLES), 0);
		CTools.SetPlayerPrefsInt("AT_CharSkill_" + operatorName + "_" + CCharSkills.GetSkillStoreName(ECharSkills.SHOTGUNS), 0);
		CTools.SetPlayerPrefsInt("AT_CharSkill_" + operatorName + "_" + CCharSkills.GetSkillStoreName(ECharSkills.SNIPER_RIFLES), 0);
	}
	
	
	
	/// <summary>
	/// Writes the ten levels separated by single spaces in a fixed order: close combat, explosives,
	/// grenade, LMG, medical, movement, pistols, rifles, shotguns, sniper rifles.
	/// RestoreSkillsFromString reads them back in the same order; e.g. only rifles at 12 gives "0 0
	/// 0 0 0 0 0 12 0 0".
	/// </summary>
	public static string GetSkillsInString(string internalCharName)
	{
		string skillsStr = string.Empty;
		
		skillsStr += CCharSkills.RestoreSkill(ECharSkills.CLOSE_COMBAT,internalCharName).ToString()		+ " ";
		skillsStr += CCharSkills.RestoreSkill(ECharSkills.EXPLOSIVES,internalCharName).ToString()		+ " ";
		skillsStr += CCharSkills.RestoreSkill(ECharSkills.GRENADE,internalCharName).ToString()			+ " ";
		skillsStr += CCharSkills.RestoreSkill(ECharSkills.LMACHINE_GUNS,internalCharName).ToString()	+ " ";
		skillsStr += CCharSkills.RestoreSkill(ECharSkills.MEDICAL, internalCharName).ToString()			+ " ";
		skillsStr += CCharSkills.RestoreSkill(ECharSkills.MOVEMENT,internalCharName).ToString()			+ " ";
		skillsStr += CCharSkills.RestoreSkill(ECharSkills.PISTOLS,internalCharName).ToString()			+ " ";
		skillsStr += CCharSkills.RestoreSkill(ECharSkills.RIFLES,internalCharName).ToString()			+ " ";
		skillsStr += CCharSkills.RestoreSkill(ECharSkills.SHOTGUNS,internalCharName).ToString()			+ " ";
		// There is no trailing space after the last value, so Split on this string yields exactly
		// ten fields.
		skillsStr += CCharSkills.RestoreSkill(ECharSkills.SNIPER_RIFLES,internalCharName).ToString();
		
		return(skillsStr);
	}
	
	
	/// <summary>
	/// Sums all ten saved levels for the given name, reading PlayerPrefs directly rather than the
	/// instance cache.
	/// </summary>
	public static int GetSkillsTotal(string internalCharName)
	{
		int total = 0;
		
		total += CCharSkills.RestoreSkill(ECharSkills.CLOSE_COMBAT,internalCharName);
		total += CCharSkills.RestoreSkill(ECharSkills.EXPLOSIVES,internalCharName);
		total += CCharSkills.RestoreSkill(ECharSkills.GRENADE,internalCharName);
		total += CCharSkills.RestoreSkill(ECharSkills.LMACHINE_GUNS,internalCharName);
		total += CCharSkills.RestoreSkill(ECharSkills.MEDICAL, internalCharName);
		total += CCharSkills.RestoreSkill(ECharSkills.MOVEMENT,internalCharName);
		total += CCharSkills.RestoreSkill(ECharSkills.PISTOLS,internalCharName);
		total += CCharSkills.RestoreSkill(ECharSkills.RIFLES,internalCharName);
		total += CCharSkills.RestoreSkill(ECharSkills.SHOTGUNS,internalCharName);
		total += CCharSkills.RestoreSkill(ECharSkills.SNIPER_RIFLES,internalCharName);
		
		return(total);
	}
	
	
	public static void RestoreSkillsFromString(string internalCharName, string skills)
	{
		// Expects at least ten space-separated integers in GetSkillsInString order. Fewer fields
		// throw IndexOutOfRangeException and a non-numeric field makes int.Parse throw, and in
		// both cases the skills before it are already stored.
		string [] vals = skills.Split(' ');
		
		CCharSkills.StoreSkill(ECharSkills.CLOSE_COMBAT,	internalCharName, int.Parse(vals[0]));
		CCharSkills.StoreSkill(ECharSkills.EXPLOSIVES,		internalCharName, int.Parse(vals[1]));
		CCharSkills.StoreSkill(ECharSkills.GRENADE,			internalCharName, int.Parse(vals[2]));
		CCharSkills.StoreSkill(ECharSkills.LMACHINE_GUNS,	internalCharName, int.Parse(vals[3]));	
		CCharSkills.StoreSkill(ECharSkills.MEDICAL,			internalCharName, int.Parse(vals[4]));
		CCharSkills.StoreSkill(ECharSkills.MOVEMENT,		internalCharName, int.Parse(vals[5]));
		CCharSkills.StoreSkill(ECharSkills.PISTOLS,			internalCharName, int.Parse(vals[6]));
		CCharSkills.StoreSkill(ECharSkills.RIFLES,			internalCharName, int.Parse(vals[7]));
		CCharSkills.StoreSkill(ECharSkills.SHOTGUNS,		internalCharName, int.Parse(vals[8]));
		CCharSkills.StoreSkill(ECharSkills.SNIPER_RIFLES,	internalCharName, int.Parse(vals[9]));
	}
	
	
	/// <summary>
	/// Returns the next tier threshold: below 25 gives 25, 25 to 49 gives 50, and 50 or above gives
	/// 0; e.g. 30 returns 50.
	/// </summary>
	public static int GetNextBonusSkillLvl(int currSkillLvl)
	{
		if(currSkillLvl < 25)
		{
			return(25);
		}
		else if(currSkillLvl < c_SkillMaxValue)
		{
			return(c_SkillMaxValue);
		}
		else
		{
			return(0);
		}
	}
	
	
	/// <summary>
	/// Zeros the saved level and returns the sum of 2v for v from 1 to the old level n, which is
	/// n(n+1). E.g. 3 refunds 2+4+6 = 12, matching GetSkillRaiseXPCost summed over levels 1 to 3; a
	/// level of 0 or below refunds 0.
	/// </summary>
	public static int RefundPoints(ECharSkills skill, string operatorName)
	{
		int points;
		
		int currSkillValue = CTools.GetPlayerPrefsInt("AT_CharSkill_" + operatorName + "_" + CCharSkills.GetSkillStoreName(skill), 0);
		// The key is zeroed right after its value is read, so an immediate second call refunds 0.
		CCharSkills.StoreSkill(skill, operatorName, 0);
			
		// Calculate refunded points...
		int result = 0;
		for(int val = 1; val <= currSkillValue; val++)
		{
			result += val*2;
		}
		
		points = result;

		return(points);
	}

	
	/// <summary>
	/// Linear in the level, so level 10 gives 20; RefundPoints sums these values over levels 1 to
	/// n.
	/// </summary>
	public static int GetSkillRaiseXPCost(int skillLvl)
	{
		int result = skillLvl*2;
		return(result);
	}
	
	
	/// <summary>
	/// Returns a chance by tier: 0 below 25, the first value from 25 to 49 and the second at 50 or
	/// above. Weapon skills and CLOSE_COMBAT use 0.25/0.5, EXPLOSIVES uses 0.33/0.66, and any other
	/// skill keeps the defaults 0.15/0.3; e.g. EXPLOSIVES at 30 gives 0.33.
	/// </summary>
	public static float GetAPFreeActionChance(int skillLvl, ECharSkills skill)
	{
		float skill25damage		= 0.15f;
		float skill50damage		= 0.3f;
		
		switch(skill)
		{
			case ECharSkills.RIFLES:
			case ECharSkills.PISTOLS:
			case ECharSkills.SHOTGUNS:
			case ECharSkills.LMACHINE_GUNS:
			case ECharSkills.SNIPER_RIFLES:
				skill25damage		= 0.25f;
				skill50damage		= 0.5f;
				break;
				
			case ECharSkills.EXPLOSIVES:
				skill25damage		= 0.33f;
				skill50damage		= 0.66f;
				break;
				
			case ECharSkills.CLOSE_COMBAT:
				skill25damage		= 0.25f;
				skill50damage		= 0.5f;
				break;
		}
		
		if(skillLvl < 25)
		{
			return(0f);
		}
		else if(skillLvl < c_SkillMaxValue)
		{
			return(skill25damage);
		}
		else
		{
			return(skill50damage);
		}
	}
	
	
	public static float GetGrenadeSkillDistanceAdd(int skillLvl)
	{
		// Adds 0.1 per level, so level 50 adds 5.0.
		return(((float)skillLvl)*0.1f);
	}
	
	public static float GetExplosivesSkillDistanceAdd(int skillLvl)
	{
		return(((float)skillLvl)*0.1f);
	}
	
	
	public static float GetHealAmount(int skillLvl)
	{
		// Base 33 plus one per medical level; e.g. level 20 heals 53.
		return(33f + CCharSkills.GetMedicalBonusHealAdd(skillLvl));
	}
	
	public static float GetMedicalBonusHealAdd(int skillLvl)
	{
		return(((float)skillLvl));
	}
	
	
	public static float GetMovementSkillDistAdd(int skillLvl)
	{
		// Uses 0.1 per level, the same scale as the grenade and explosives distance bonuses.
		return(((float)skillLvl)*0.1f);
	}
	
	public static float GetMovementSkillIntrptAvoidProb(int skillLvl)
	{
		// Steps at the same thresholds as the other tiered bonuses: 0, then 0.2 from level 25,
		// then 0.4 from 50.
		if(skillLvl < 25)
		{
			return(0.0f);
		}
		else if(skillLvl < c_SkillMaxValue)
		{
			return(0.2f);
		}
		else
		{
			return(0.4f);
		}
	}
	
	public static bool HasAvoidedInterrupt(CCharacter chr)
	{
		float probAvoid = CCharSkills.GetMovementSkillIntrptAvoidProb(chr.GetSkillComponent().GetCharSkill(ECharSkills.MOVEMENT));
		// Random.value lies in [0,1], so a probability of 0 always fails. It reads the live cached
		// movement level, which is 0 before the character's levels load.
		return(Random.value < probAvoid);
	}
	

	/// <summary>
	/// Returns character indexes 0 to 3 ordered by the selected skill, highest first, using four
	/// passes of a selection sort. Sleeping characters are skipped, so the last slots stay -1 when
	/// fewer than four qualify. Ties go to the lower index because only a strictly greater value
	/// replaces the current pick; e.g. levels 10, 30, 30, 5 give {1, 2, 0, 3}.
	/// </summary>
	public static int [] GetSortedList(CCharSkills.ECharSkills selectedSkill)
	{
		// Create our output ordered list containing the sorted character indexes
		int [] outOrderedList = {-1, -1, -1, -1};
			
		// Temp vars
		int auxIdx			= -1;
		// Starting at -1 lets a level of 0 still be picked.
		int currMin			= -1;

		// Idea: We run through operators and check the following:
		// - sorted list won't contain already picked itens
		// - we need the greater skill value
		for(int @out=0; @out < 4; @out++)
		{
			// Reset at each pass so the search starts over among the characters not yet placed.
			auxIdx			= -1;
			currMin			= -1;
			
			for(int i=0; i < 4; i++)
			{
				CCharacter charXP;
								
				// Every index from 0 to 3 must resolve to a character, because its skill component
				// is read straight away.
				charXP		= CCharacterManager.GetCharForIdx(i);			
				
				int skillVal = charXP.GetSkillComponent().GetCharSkill(selectedSkill);
				
				// Comparing against all four slots excludes characters already placed; -1 entries
				// never match because i is never negative.
				if(skillVal > currMin && charXP.GetCharState() != ECharStates.SLEEPING && i != outOrderedList[0] && i != outOrderedList[1] && i!= outOrderedList[2] && i!= outOrderedList[3])
				{
					currMin		= skillVal;
					auxIdx		= i;
				}
			}
			
			// Stays -1 when every remaining character is sleeping or already placed.
			outOrderedList[@out] = auxIdx;
		}
		
		return(outOrderedList);
	}
}
