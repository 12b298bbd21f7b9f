/*
 * Holds one character's gameplay numbers: faction, health, action points, inventory slots, walk
 * ranges, weapon, loot state and a death countdown. Awake sets the faction from the object's tag
 * and may replace the weapon with a random one from a group; Start fills HP and AP to their
 * maxima. A coroutine then fetches the sibling CCharacter, waits until operators exist and widens
 * the walk ranges by the movement skill. HP and AP changes push refreshes to the HUD, interaction
 * icons and AP ring, and an operator whose AP reaches zero hands selection to the next operator.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class CCharData : MonoBehaviour
{
    // Const -------------------------------------------------------------------
	private const float			C_OPERATOR_RECOVERY_SPEED_FAST		= 8f;					// dmg taken < C_DMG_DELAY_TO_USE_FAST_RECOVERY
	private const float			C_OPERATOR_RECOVERY_SPEED			= 3f;					// dmg taken > C_DMG_DELAY_TO_USE_FAST_RECOVERY
	private const float			C_DMG_DELAY_TO_USE_FAST_RECOVERY	= 7f;					// operator recovers fast if no dmg taken in x amount of seconds

	private const int		    MAX_INVENTORY_ITEMS                 = 4;

    // Public ------------------------------------------------------------------
    public bool				    m_DebugMe							= false;				// dump data about this character

	private ECharType		    m_CharType							= ECharType.OPERATOR;	// assigned via tags in unity3D
	private CCharacter          m_CCharacter						= null;		// parent char

    private int                 m_max_HP                            = 100;
	/// <summary>
	/// Zero until Start copies m_max_HP into it.
	/// </summary>
	private float			    m_HP								= 0;						// startingHP, changed from external sources
	private float			    m_LastDamageTime					= 0f;

    private ECharType		    m_EnemyCharType;						// faction of enemy

	public EWeaponList		    m_Weapon;
	public EWeaponGroup			m_WeaponGroup						= EWeaponGroup.NONE;
	
    // inv
    private int				    m_ActiveInvItemIdx					= -1;		// active index in inventory
	public CInvItemDef[]	    m_InventoryItems					= new CInvItemDef[MAX_INVENTORY_ITEMS];
	public int[]				m_InventoryItemCount				= new int[MAX_INVENTORY_ITEMS];     // corresponds to inv items
    private CInvItemDef		    m_SwappedItem						= null;						// when a char is asked to equip an item in the middle of gameplay, store the old item here. once item is used up, old equipped item is moved back to memInvSlot

	// turn based combat counts
	private int					m_MaxAP								= 2;
	private int					m_CurrAP							= 2;
	private bool				m_HasBeenLooted						= false;

	private CMine				m_RemoteMineLayed					= null;		// there's only one remote trig mine allowed simultaniously so just store it in charData

	private float				m_NearMaxWalkDist					= 5.0f;
	private float				m_FarMaxWalkDist					= 10.0f;

	/// <summary>
	/// -1 means no death countdown has been set.
	/// </summary>
	private int					m_TurnBeforeDies					= -1;
	private float				m_LastFlyoutCreatedTime				= -1.0f;

	/// <summary>
	/// Written by StoreCurrentActionAPCost and read by GetCurrentActionAPCost, which clears it
	/// unless told not to.
	/// </summary>
	private int					m_CurrActionStoredAPCost			= 0;

	void Start()
	{
		// turn on full health
		m_HP = m_max_HP;
		m_CurrAP = m_MaxAP;
	}
	
	void Awake()
	{
		// Any tag other than the two listed, including an untagged object, makes the character a
		// civilian.
		switch (gameObject.tag)
		{
			case "CharacterTerrorist":		SetCharType(ECharType.TERRORIST);		break;
			case "CharacterOperator":		SetCharType(ECharType.OPERATOR);		break;
			default:						SetCharType(ECharType.CIVILIAN);		break;
		}

		// A configured weapon group overrides whatever weapon was set on the component.
		if (m_WeaponGroup != EWeaponGroup.NONE)
		{
			m_Weapon = CWeaponList.GetRandWeaponFromWeaponGroup(m_WeaponGroup);
		}

		// get remaining component ptrs
		StartCoroutine(StoreComponentPtrs());
	}

	private IEnumerator StoreComponentPtrs()
	{
		yield return new WaitForFixedUpdate();

		m_CCharacter        = gameObject.GetComponent<CCharacter>();
		if (m_CCharacter == null)
		{
			Debug.LogError("Character " + gameObject.name + " has no CCharacter behavior");
		}

		// The walk-range bonus below reads the character's skill component, so this polls once per
		// frame until at least one operator is registered, then waits one more frame.
		while (CCharacterManager.GetOperatorCount() == 0)
			yield return 0;

		yield return 0;

		float skillMoveAdd = CCharSkills.GetMovementSkillDistAdd(m_CCharacter.GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.MOVEMENT));
		// The near range gets half the skill bonus and the far range all of it; a bonus of 2 turns
		// 5 and 10 into 6 and 12.
		m_NearMaxWalkDist += skillMoveAdd * 0.5f;
		m_FarMaxWalkDist += skillMoveAdd;

		if (m_CharType == ECharType.OPERATOR)
		{
			CCharWalkRange.ResetStaticVars();
		}
	} // end method

    public int GetActiveItemIdx()
    {
		return m_ActiveInvItemIdx;
    }

	public void GetEquippedItemsToInv()
	{
	}
    
    public void SetCharType(ECharType type)
    {
        m_CharType = type;
    }
    
    public ECharType GetCharType()
    {
        return m_CharType;
    }
    
	public void SetEnemyCharType(ECharType type)
    {
        m_EnemyCharType = type;
    }
    
	public ECharType GetEnemyCharType()
    {
        return m_EnemyCharType;
    }
    
	public float GetHP()
    {
        return m_HP;
    }
    
	public int GetMaxHP()
    {
        return m_max_HP;
    }

	/// <summary>
	/// Returns 8 if the character was never damaged or the last damage is over 7 seconds old, else
	/// 3; damage at time 20 gives 3 at time 25 and 8 at time 28.
	/// </summary>
	public float GetOperatorRecoverySpeed()
	{
		if (m_LastDamageTime <= 0f) return C_OPERATOR_RECOVERY_SPEED_FAST;
		if (Time.time - m_LastDamageTime > C_DMG_DELAY_TO_USE_FAST_RECOVERY)
		{
			return C_OPERATOR_RECOVERY_SPEED_FAST;
		}
		else
		{
			return C_OPERATOR_RECOVERY_SPEED;
		}
	}
    
	public void SetHP(int val)
    {
        m_HP = (float)val;

		CGUIHUD.RefreshOperatorButtons();
	}

	public bool AdjustHP(float add_val)
	{
		// Damage time is recorded for any negative change, HP is capped at max and the UI
		// refreshed before the floor at zero, and false is returned once HP is zero or less.
		m_HP += add_val;
		if (add_val < 0)
		{
			m_LastDamageTime = Time.time;
		}

		if (m_HP > m_max_HP)
			m_HP = m_max_HP;

		CGUIHUD.RefreshOperatorButtons();

		// update ui rings and other stuff
		CCharToCharInteraction.RefreshInteractIconsOnCharsNearActChar();

		if (m_HP <= 0)
		{
			m_HP = 0;
			return false;
		}

		return true;
	}

	public string GetCharHealthText()
	{
		string text = string.Empty;

		// display basic health text
		if (m_HP == m_max_HP)
		{
			text = CText.GetText("GUI_CHAR_PANEL_FULL_HEALTH");
		}
		else if (m_HP > m_max_HP * 0.5f)
		{
			text = CText.GetText("GUI_CHAR_PANEL_INJURED");
		}
		else
		{
			text = CText.GetText("GUI_CHAR_PANEL_SRSLY_INJURED");
		}

		// display shakiness
		if (m_CCharacter.GetStateManagerComponent().IsShaken())
		{
			text = text + " " + CText.GetText("GUI_CHAR_PANEL_DISORIENTED");			
		} // end if

		return text;
	} // end method

	public int GetCurrAP()
	{
		return m_CurrAP;
	}

	public int GetMaxAP()
	{
		return m_MaxAP;
	}

	public void SetAP(int val)
	{
		m_CurrAP = val;

		if (m_CharType == ECharType.OPERATOR)
		{
			m_CCharacter.GetCharRing().RefreshAPRing();
			CGUIEnemyButton.RefreshVisibleEnemiesInfo();
		}
	}

	public void AdjustCurrAP(int val, bool fly_out_num = false)
	{
		// no overflow
		if ((m_CurrAP + val) < 0)
			val = -m_CurrAP;

		// safety first
		if (CTurnManager.IsTurnModeActive() == false)
			return;

		// In debug builds with infinite AP on, the change becomes 0 unless an enemy action is
		// underway, so only enemies still spend AP.
		if (Debug.isDebugBuild)
		{
			// when debug mode and infinite APS is on, make sure ap isn't adjusted
			if (CLevelInit.InifiniteAPEnabled() && CTurnManager.GetCurrState() != ETurnState.ENM_ACTION_UNDERWAY)
				val = 0;
		} // end if
		
		m_CurrAP += val;

		// Only an exact drop to zero triggers the switch, which is passed a 1.5 delay.
		if (m_CharType == ECharType.OPERATOR && m_CurrAP == 0)
		{
			CCharacterManager.SelectNextOperator(1.5f, false);
		} // end if

        // refresh buttons
        CGUIHUD.RefreshNextCharButtVisibility();

		// fly out numeric to show what happened
		if (fly_out_num && val != 0 && m_CharType == ECharType.OPERATOR)
		{
			CGUIFlyOutText.CreateFlyOutText(m_CCharacter, (string.Empty + val + " " + CText.GetText("ACTION_POINTS_ABBREV")), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1.0f);
		} // end if

		CGUIHUD.RefreshOperatorButtons();

		// update ui rings and other stuff
		CCharToCharInteraction.RefreshInteractIconsOnCharsNearActChar();

		if (m_CharType == ECharType.OPERATOR)
			m_CCharacter.GetCharRing().RefreshAPRing();
	}

	public void ResetAP()
	{
		m_CurrAP = m_MaxAP;
	}

	public string GetFormatedAPString()
	{
		return (string.Empty + m_CurrAP + "/" + m_MaxAP);
	}

    public float GetNearMaxWalkDist()
    {
		// Impaired characters get 60% of the range; 5 becomes 3.
		if (m_CCharacter.GetMovementComponent().IsCharImpaired())
			return m_NearMaxWalkDist * 0.60f;

        return m_NearMaxWalkDist;
    }

    public float GetFarMaxWalkDist()
    {
		if (m_CCharacter.GetMovementComponent().IsCharImpaired())
            return m_FarMaxWalkDist * 0.60f;

        return m_FarMaxWalkDist;
    }

	/// <summary>
	/// True as soon as any registered operator has more than zero AP; false for an empty operator
	/// list.
	/// </summary>
	public static bool HasAnyOperatorSpareAP()
	{
		foreach (CCharacter chara in CCharacterManager.GetOperatorsList())
		{
			if (chara.GetCharDataComponent().GetCurrAP() > 0)
				return true;
		}

		return false;
	}

	public void StoreCurrentActionAPCost(int apCost)
	{
		m_CurrActionStoredAPCost = apCost;
	}

	public int GetCurrentActionAPCost(bool reset = true)
	{
		int ret = m_CurrActionStoredAPCost;
		if (reset)
		{
			m_CurrActionStoredAPCost = 0;
		}
		return ret;
	}

	public void LootChar()
	{
		m_HasBeenLooted = true;

		string text = string.Empty;
		int money = 0;
		// Integer Random.Range excludes its upper bound, so the tier is 0 to 2 and the amounts are
		// 10–29, 30–59 or 60–99.
		switch (UnityEngine.Random.Range(0, 3))
		{
			case 0: text = CText.GetText("GOT_LOOT_SMALL"); money = UnityEngine.Random.Range(10, 30); break;
			case 1: text = CText.GetText("GOT_LOOT_MEDIUM"); money = UnityEngine.Random.Range(30, 60); break;
			case 2: text = CText.GetText("GOT_LOOT_LARGE"); money = UnityEngine.Random.Range(60, 100); break;
		}

		CGUIFlyOutText.CreateFlyOutText(CCharacterManager.GetActiveChar(), string.Format(text, money), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 3.0f);
	}

	public bool HasBeenLooted()
	{
		return m_HasBeenLooted;
	}

	public void StoreRemoteMine(CMine mine)
	{
		m_RemoteMineLayed = mine;
	}

	public CMine GetRemoveMineLayed()
	{
		return m_RemoteMineLayed;
	}

	public void SetTurnsBeforeDies(int turnCount)
	{
		m_TurnBeforeDies = turnCount;
	}

	public int GetTurnsBeforeDies()
	{
		return m_TurnBeforeDies;
	}

	public bool ReduceDeathCountDown()
	{
		// Decrements before testing: 2 becomes 1, shows a warning with 1 and returns false; 1
		// becomes 0 and returns true without a warning. An unset countdown of -1 becomes -2 and
		// also returns true.
		m_TurnBeforeDies--;

		if (m_TurnBeforeDies > 0)
		{
			CGUIFlyOutText.CreateFlyOutText(m_CCharacter, CText.GetText("TURNS_BEFORE_DEATH") + " " + m_TurnBeforeDies, CGUIFlyOutText.EFlyOutTextType.WARNING, 3.0f);
		}

		return (m_TurnBeforeDies <= 0);
	}

	public void SetLastFlyoutTextTime(float time)
	{
		m_LastFlyoutCreatedTime = time;
	}

	public float GetLastFlyoutTextTime()
	{
		return m_LastFlyoutCreatedTime;
	}

    public void SetWeapon(string weapon)
    {
    	// Enum.Parse is case-sensitive here and throws on a name not in the enum.
    	m_Weapon = (EWeaponList)Enum.Parse(typeof(EWeaponList), weapon);
    }

    public void SetWeaponGroup(string weaponGroup)
    {
    	m_WeaponGroup = (EWeaponGroup)Enum.Parse(typeof(EWeaponGroup), weaponGroup);
    }

	public EWeaponList GetWeapon()
	{
		return m_Weapon;
	}

	public void SetWeapon(EWeaponList weapon)
	{
		m_Weapon = weapon;
	}
} // end class
