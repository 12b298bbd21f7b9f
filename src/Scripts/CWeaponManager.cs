/*
 * Manages the weapon a character holds: it spawns the weapon prefab under the right-hand bone,
 * copies its stats out of CWeaponData, and tracks ammo, silencer state and upgrade bonuses.
 * EquipWeapon records the choice in CCharData and calls EquipStoredWeapon, which rebuilds the
 * weapon object and schedules a delayed upgrade pass. Ammo changes feed back into CConditions
 * flags and the HUD, but only while this character is the active one. Many getters read fields
 * filled by EquipStoredWeapon, so they need a weapon to have been equipped first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CCharWeaponManager : MonoBehaviour
{
	/// <summary>
	/// Bone chain relative to the character's own transform; GetParentTransform resolves it with
	/// transform.Find.
	/// </summary>
	string m_ParentPath = "Hips/Spine/Spine1/Spine2/RightShoulder/RightArm/RightForeArm/RightHand";
	// Gameobjects variables
	Transform m_WeaponParentTransform = null;
	GameObject m_CurrWeaponObject = null;
	EWeaponList m_Weapon;
	GameObject m_NozzleObj = null;

	int m_CurrentAmmoCount = 0;
	/// <summary>
	/// Only used until the first equip, when EquipStoredWeapon overwrites it from the weapon data.
	/// </summary>
	int m_MaxAmmoCount = 5; //Default value
	int m_ShotsPerAttackMin = 0;
	int m_ShotsPerAttackMax = 0;
	CWeaponFlash m_WeaponFlash = null;

	//Weapon Data
	CWeaponData m_CurrWeaponData = null;
	float m_WeaponHitStrength = 0.0f;
	bool m_ShowsTrail = false;
	float m_BulletSpeed;
	EWeaponType m_WeaponType;
	string m_WeaponName = "none";
	string m_WeaponIconName;
	string m_WeaponDesc;

	//Upgrade effects
	int m_UpgradeExtraAmmo = 0;
	float m_UpgradeHitProbBonus = 0.0f;
	bool m_UpgradeSilencerAvailable = false;

	// States
	bool m_SilencerActive = false;
	
	void GetParentTransform()
	{
		m_WeaponParentTransform = transform.Find( m_ParentPath );
	}
	//Equipamos el arma inicial del player
	public void EquipWeapon( EWeaponList weapon )
	{
		// The weapon is stored in CCharData first because EquipStoredWeapon reads it back from
		// there.
		gameObject.GetComponent<CCharData>().SetWeapon( weapon );
		
		EquipStoredWeapon();
		
		// Idle state and animations are rebuilt after the swap, since they may depend on the new
		// weapon type.
		gameObject.GetComponent<CCharIdleState>().InitIdleState();
		gameObject.GetComponent<CCharAnimation>().InitAnimations();
	}
	//Equipamos el arma que estaba guardada en la data, es la que tiene mejores stats
		public void EquipStoredWeapon()
	{
		EWeaponList weapon = gameObject.GetComponent<CCharData>().GetWeapon();

		// The old weapon and its children are unregistered from the map camera list and from the
		// character's rendered children before destruction, so neither list keeps dead objects.
		if ( m_CurrWeaponObject )
		{
			CCameraManager.RemoveFromObjectHiddeFromMapCamList( m_CurrWeaponObject );
			foreach ( Transform child in m_CurrWeaponObject.transform )
			{
				CCameraManager.RemoveFromObjectHiddeFromMapCamList( child.gameObject );
			}
			foreach ( Transform child in m_CurrWeaponObject.transform )
			{
				if ( child && child.gameObject.renderer )
				{
					gameObject.GetComponent<CCharacter>().RemoveFromRenderedChildren( child.gameObject );
				}
			}			
			gameObject.GetComponent<CCharacter>().RemoveFromRenderedChildren( m_CurrWeaponObject );
			UnityEngine.Object.Destroy( m_CurrWeaponObject );
		}


		m_CurrWeaponObject = null;
		
		
		// Needs the prefab to have a CWeaponData component and children named "Nozzle" and
		// "Flash"; the Find calls below dereference them directly.
		m_CurrWeaponObject =(GameObject) Instantiate( Resources.Load( CWeaponList.GetWeaponResPath( weapon ) ) );
		m_CurrWeaponObject.transform.parent = m_WeaponParentTransform;
		
		m_CurrWeaponData = m_CurrWeaponObject.GetComponent<CWeaponData>();
		
		foreach ( Transform child in m_CurrWeaponObject.transform )
		{
			// The flash child is left out of the rendered children list.
			if ( child && child.gameObject.renderer && child.name != "Flash" )
			{
				gameObject.GetComponent<CCharacter>().AddToRenderedChildren( child.gameObject );
			}
		}
		gameObject.GetComponent<CCharacter>().StoreBodyPartMaterials();
		gameObject.GetComponent<CCharacter>().AddToRenderedChildren( m_CurrWeaponObject );
		
		
		m_NozzleObj = m_CurrWeaponObject.transform.Find( "Nozzle" ).gameObject;
		m_WeaponFlash = m_CurrWeaponObject.transform.Find( "Flash" ).gameObject.GetComponent<CWeaponFlash>();

		//Si has cargado una partida no volvemos a cargar el arma
		if ( !CLevelInit.WasGameRestored() )
		{
			// This Reload runs before m_MaxAmmoCount is recomputed for the new weapon; the ammo
			// count is set again at the end of the method.
			Reload();
		}
		
		// On the first equip the parent bone may not be resolved yet, so the object is parented
		// again once it is.
		if ( m_WeaponParentTransform == null )
		{
			GetParentTransform();
		}
		m_CurrWeaponObject.transform.parent = m_WeaponParentTransform;
		m_Weapon = weapon;

		//Lee las propiedades del arma del script CWeaponData
		m_CurrWeaponObject.transform.localPosition = m_CurrWeaponData.GetLocalPosDelta();
		m_CurrWeaponObject.transform.localEulerAngles = m_CurrWeaponData.GetLocalRotDelta();
		m_CurrWeaponData.GetMinMaxShots( out m_ShotsPerAttackMin, out m_ShotsPerAttackMax );
		m_WeaponType = m_CurrWeaponData.GetWeaponType();
		m_WeaponIconName = GetWeaponIconNameForType( m_WeaponType );
		m_WeaponDesc = m_CurrWeaponData.m_WeaponDesc;
		m_WeaponHitStrength = m_CurrWeaponData.GetWeaponBaseHitStrength();
		m_ShowsTrail = m_CurrWeaponData.ShouldShowTrail();
		m_BulletSpeed = m_CurrWeaponData.GetBulletSpeed();
		m_WeaponName = m_CurrWeaponData.GetWeaponDisplayName();
		// Example: a base magazine of 7 with 4 extra rounds from upgrades gives a maximum of 11.
		m_MaxAmmoCount = m_CurrWeaponData.GetMaxAmmo() + m_UpgradeExtraAmmo;

		// A restored game keeps its saved ammo count instead of starting full.
		if ( !CLevelInit.WasGameRestored() )
		{
			m_CurrentAmmoCount = m_MaxAmmoCount;
		}
		
		m_CurrWeaponObject.renderer.useLightProbes = true;//this enables the use of the light probe's light info
		
		gameObject.GetComponent<CCharacter>().SetHasHandgun( GetWeaponType() == EWeaponType.PISTOL );


		// Upgrade bonuses are applied one second later rather than immediately.
		StartCoroutine( GetWeaponUpgradeBonusesDelayed() );
	}
	
	IEnumerator GetWeaponUpgradeBonusesDelayed()
	{
		yield return new WaitForSeconds( 1.0f );
	
		// Only BLACKHAND characters receive armory upgrade bonuses; others keep the stats read at
		// equip time.
		if ( gameObject.GetComponent<CCharacter>().GetCharType() != ECharType.BLACKHAND )
		{	
			yield break;
		}
		
		GetWeaponUpgradeBonuses();
		// Recomputed because the upgrade pass may have changed the extra ammo.
		m_MaxAmmoCount = m_CurrWeaponData.GetMaxAmmo() + m_UpgradeExtraAmmo;
		
		if ( !CLevelInit.WasGameRestored() )
		{
			m_CurrentAmmoCount = m_MaxAmmoCount;
		}	
	}
	
	/// <summary>
	/// Any type without a case, such as an unset one, yields "none".
	/// </summary>
	public string GetWeaponIconNameForType( EWeaponType type)
	{
		switch( type )
		{
		case EWeaponType.ASSAULT_RIFLE:
			return "M4A1";
		case EWeaponType.LIGHT_MACHINE_GUN:
			return "M249";
		case EWeaponType.PISTOL:
			return "Equip_Colt1911";
		case EWeaponType.SHOTGUN:
			return "M1014";
		case EWeaponType.SNIPER_RIFLE:
			return "M110";
		}
		return "none";
	}

	/// <summary>
	/// Coroutine that plays each reload sound once the elapsed time reaches its matching entry in
	/// m_ReloadSoundsTime, checking one frame at a time. Only the next unplayed sound is tested, so
	/// with times {0.2, 0.1} the second sound waits until the first has played at 0.2s. The times
	/// array must have at least as many entries as the sounds array.
	/// </summary>
	public IEnumerator InitReloadAudio()
	{
		float start_time = Time.time;
		int sounds_played = 0;
		while( true )
		{
			if ( sounds_played == m_CurrWeaponData.m_ReloadSounds.Length )
			{
				yield break;
			}
			if ( Time.time - start_time >= m_CurrWeaponData.m_ReloadSoundsTime[ sounds_played ] )
			{
				CSingleShotAudio.PlayReloadSound( gameObject.GetComponent<CCharacter>(), m_CurrWeaponData.m_ReloadSounds[ sounds_played ] );
				sounds_played++;
			}
			yield return 0;
		}
	}

	public float GetWeaponHitStrength()
	{
		return m_WeaponHitStrength;
	}
	
	public Vector3 GetWeaponNozzlePos()
	{
		return m_NozzleObj.transform.position;
	}
	
	public void AttachSilencer( bool attach )
	{
		m_SilencerActive = attach;
	}

	public bool HasSilencerAttached()
	{
		return m_SilencerActive;
	}

	#region miscelaneus_interface
	/// <summary>
	/// Outside play mode nothing is destroyed.
	/// </summary>
	private void RemoveCurrentWeapon()
	{
		if ( !Application.isPlaying )
		{
			return;
		}
		UnityEngine.Object.Destroy( m_CurrWeaponObject );
		
		m_CurrWeaponObject = null;
	}
	
	public void ShowFireFlash( float time )
	{
		m_WeaponFlash.Show( time );
	}
	
	public bool ShowsBulletTrail()
	{
		return m_ShowsTrail;
	}
	
	public float GetBulletSpeed()
	{
		return m_BulletSpeed;
	}
	
	/// <summary>
	/// The silencer adds a suffix to the icon name, so "M4A1" becomes "M4A1_S".
	/// </summary>
	public string GetWeaponIconName()
	{
		if ( m_SilencerActive )
		{
			return m_WeaponIconName + "_S";
		}
		return m_WeaponIconName;
	}
	
	public GameObject GetWeaponGO()
	{
		return m_CurrWeaponObject;
	}

	/// <summary>
	/// Returns the active child objects other than the nozzle and flash markers, or an empty list
	/// when no weapon exists.
	/// </summary>
	public List< GameObject > GetWeaponGOAttachments()
	{
		List< GameObject > weapon_attachs = new List< GameObject >();

		if ( !m_CurrWeaponObject )
		{
			return weapon_attachs;
		}

		foreach( Transform t in m_CurrWeaponObject.transform )
		{
			if ( t.gameObject.name != "Nozzle" && t.gameObject.name != "Flash" && t.gameObject.activeInHierarchy )
			{
				weapon_attachs.Add( t.gameObject );
			}
		}

		return weapon_attachs;
	}
	
	/// <summary>
	/// Weapons not listed return 0.
	/// </summary>
	public float GetMaxDistanceForShooting()
	{
		float distance = 0f;
		switch ( m_Weapon )
		{
		case EWeaponList.WEAP_COLT1911_PISTOL:
			distance = 2f;
			break;
		case EWeaponList.WEAP_M1014_SHOTGUN:
			distance = 2f;
			break;
		case EWeaponList.WEAP_M4A1_CARBINE:
			distance = 4f;
			break;
		case EWeaponList.WEAP_M249_LIGHT_MACHGUN:
			distance = 5f;
			break;
		case EWeaponList.WEAP_M110_SNIPER:
			distance = 8f;
			break;
		}
		return distance;
	}
	#endregion miscelaneus_interface
	
	#region getters
	public EWeaponList GetWeapon()
	{
		return m_Weapon;
	}
	
	public AudioClip GetShotSound()
	{
		if ( HasSilencerAttached() )
		{
			return m_CurrWeaponData.GetSilencedShotSound();
		}
		return m_CurrWeaponData.GetShotSound();
	}
	
	public EWeaponType GetWeaponType()
	{
		return m_WeaponType;
	}
	
	public int GetAmmoCount()
	{
		return m_CurrentAmmoCount;
	}

	public void SetAmmoCount( int count )
	{
		m_CurrentAmmoCount = count;
		SetWeaponConditions();
		CGUIHUD.RefreshOperatorButtons();
	}

	public int GetAmmoMaxCount()
	{
		return m_MaxAmmoCount;
	}
	
	/// <summary>
	/// Gives, for example, "3/5" for three rounds left in a five-round magazine.
	/// </summary>
	public string GetAmmoCountFormatedString()
	{
		return string.Empty + m_CurrentAmmoCount + "/" + m_MaxAmmoCount;
	}
	#endregion getters
	
	#region action_interface
	/// <summary>
	/// The HUD and condition flags are only updated when this character is the active one.
	/// </summary>
	public void Reload()
	{
		m_CurrentAmmoCount = m_MaxAmmoCount;
		if ( CCharacterManager.GetActiveCharGO() == gameObject )
		{
			CGUIHUD.RefreshOperatorButtons( false, true );
			SetWeaponConditions();
		}
	}
	
	/// <summary>
	/// Unlike EnableWeaponVis, this also toggles every child renderer.
	/// </summary>
	public void ShowWeapon( bool show )
	{
		m_CurrWeaponObject.renderer.enabled = show;
		foreach ( Transform child in m_CurrWeaponObject.transform )
		{
			if ( child.renderer )
			{
				child.renderer.enabled = show;
			}
		}
	}
	#endregion action_interface
	
	#region animation_interface
	public void SetWeaponMat( Material mat )
	{
		m_CurrWeaponObject.renderer.material = mat;
	}
	
	public void EnableWeaponVis( bool enabled )
	{
		m_CurrWeaponObject.renderer.enabled = enabled;
	}
	#endregion animation_interface
	
	#region gui_interface
	public string GetWeaponName()
	{
		return CText.GetText( m_WeaponName );
	}
	
	public string GetWeaponDesc()
	{
		return CText.GetText( m_WeaponDesc );
	}
	#endregion gui_interface

	/// <summary>
	/// Clamps to the range 0 to max, so 2 rounds adjusted by -5 becomes 0 and, for BLACKHAND, shows
	/// the out-of-ammo warning.
	/// </summary>
	public void AdjustAmmoCount( int adj_value )
	{
		m_CurrentAmmoCount += adj_value;
		m_CurrentAmmoCount = Mathf.Clamp( m_CurrentAmmoCount, 0, m_MaxAmmoCount );
		if ( gameObject.GetComponent<CCharacter>().GetCharType() == ECharType.BLACKHAND && m_CurrentAmmoCount == 0 )
		{
			CGUIFlyOutText.CreateFlyOutText( gameObject.GetComponent<CCharacter>(), CText.GetText( "ACTION_OUT_OF_AMMO" ), CGUIFlyOutText.EFlyOutTextType.WARNING, 2.0f );
		}
		if ( CCharacterManager.GetActiveCharGO() == gameObject )
		{
			CGUIHUD.RefreshOperatorButtons();
			SetWeaponConditions();
		}
	}

	/// <summary>
	/// Publishes the active character's ammo and silencer state as named global conditions;
	/// non-active characters change nothing.
	/// </summary>
	public void SetWeaponConditions()
	{
		if ( CCharacterManager.GetActiveCharGO() == gameObject )
		{
			CConditions.Set( "ActCharHasAmmo", (m_CurrentAmmoCount > 0) );
			CConditions.Set( "ActCharCanReload", (m_CurrentAmmoCount < m_MaxAmmoCount) );
			// inapropriate hack for thumb-forefinger communication
			if ( Application.loadedLevelName.Contains( "Scene_1_5" ) )
			{
				CConditions.Set( "ActCharCanEquipSilencer", false );			
			}
			else
			{
				CConditions.Set( "ActCharCanEquipSilencer", m_UpgradeSilencerAvailable && !m_SilencerActive );
			}
			CConditions.Set( "ActCharCanUnEquipSilencer", m_UpgradeSilencerAvailable && m_SilencerActive );
		}
	}

	public bool HasAmmo()
	{
		return m_CurrentAmmoCount > 0;
	}

	public Transform GetWeaponTransformParent()
	{
		if ( !m_WeaponParentTransform )
		{
			GetParentTransform();
		}
		
		return m_WeaponParentTransform;
	}
	
	public int GetShotsFiredCount()
	{
		// Random.Range with ints excludes the upper bound, hence the +1; with min 1 and max 3 the
		// result is 1, 2 or 3.
		return UnityEngine.Random.Range( m_ShotsPerAttackMin, m_ShotsPerAttackMax+1 );
	}

	/// <summary>
	/// Detaches the weapon from the hand and turns it into a falling physics object; the weapon
	/// needs a collider and a rigidbody.
	/// </summary>
	public void ReleaseWeapon()
	{
		if( m_CurrWeaponObject.animation ) m_CurrWeaponObject.animation.enabled = false;
		m_CurrWeaponObject.transform.parent = null;
		m_CurrWeaponObject.collider.enabled = true;
		m_CurrWeaponObject.rigidbody.isKinematic = false;
		m_CurrWeaponObject.rigidbody.useGravity = true;
		m_CurrWeaponObject.rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		m_CurrWeaponObject.GetComponent<CWeaponData>().enabled = true;	
	}

	public CCharSkills.ECharSkills GetCurrWeaponSkillType()
	{
		switch( m_WeaponType )
		{
		case EWeaponType.ASSAULT_RIFLE:
			return CCharSkills.ECharSkills.RIFLES;
		case EWeaponType.LIGHT_MACHINE_GUN:
			return CCharSkills.ECharSkills.LMACHINE_GUNS;
		case EWeaponType.PISTOL:
			return CCharSkills.ECharSkills.PISTOLS;
		case EWeaponType.SHOTGUN:
			return CCharSkills.ECharSkills.SHOTGUNS;
		case EWeaponType.SNIPER_RIFLE:
			return CCharSkills.ECharSkills.SNIPER_RIFLES;
		default:
			return CCharSkills.ECharSkills.NONE;
		}
	}
	
	public float GetWeaponBonusHitProbValue()
	{
		return m_UpgradeHitProbBonus;
	}

	public bool HasMaxAmmo()
	{
		return m_CurrentAmmoCount == m_MaxAmmoCount;
	}
	
	/// <summary>
	/// Sums every bought upgrade of the weapon's armory item: hit probability and magazine values
	/// add up, and any silencer upgrade makes the silencer available. When the armory has no item
	/// for the weapon, it returns before the reset, so earlier bonuses stay.
	/// </summary>
	void GetWeaponUpgradeBonuses()
	{
		//Bonus based on upgrades
		CInvItemDef invItemDef = CArmory.GetItemForWeapon( m_Weapon );
		if ( !invItemDef )
		{
			return;
		}
		int upgrades_count = CArmory.GetArmoryItemMaxUpgradesCount( invItemDef );
		m_UpgradeHitProbBonus = 0.0f;
		m_UpgradeExtraAmmo = 0;
		m_UpgradeSilencerAvailable = false;
		for( int i = 0; i < upgrades_count; i++ )
		{
			if( CArmory.IsArmoryItemUpgradeBought( invItemDef, i ) )
			{
				CItemUpgrade itemUpgrade = CArmory.GetArmoryItemUpgrade( invItemDef, i );
				if ( !itemUpgrade )
				{
					continue;
				}
				
				if ( itemUpgrade.m_UpgradeType == CItemUpgrade.EUpgradeType.RAISE_HIT_PROB )
				{
					m_UpgradeHitProbBonus += itemUpgrade.m_UpgradeValue;
				}
				else if ( itemUpgrade.m_UpgradeType == CItemUpgrade.EUpgradeType.RAISE_MAGAZINE_CAPACITY )
				{
					m_UpgradeExtraAmmo += (int)(itemUpgrade.m_UpgradeValue);
				}
				else if ( itemUpgrade.m_UpgradeType == CItemUpgrade.EUpgradeType.SILENCER )
				{
					m_UpgradeSilencerAvailable = true;
				}
			}
		}
		// Without a bought silencer upgrade, any attached silencer is removed.
		if ( !m_UpgradeSilencerAvailable )
		{
			m_SilencerActive = false;
		}
	}

	//HACK HACK HACK!!! muy cutre ..
	public void SetTutorialLvlAmmo()
	{
		// Removes one round through AdjustAmmoCount, so clamping and HUD updates still apply.
		AdjustAmmoCount( -1 );
	}
	
	/// <summary>
	/// TERRORIST characters spot at 25 units; every other type spots at 26.
	/// </summary>
	public void SetMaxSpotDistance()
	{
		CCharacter charac = gameObject.GetComponent<CCharacter>();
		if ( charac.GetCharType() == ECharType.TERRORIST )
		{
			charac.GetSensesComponent().SetMaxSpotDist( 25.0f );
		}
		else
		{
			charac.GetSensesComponent().SetMaxSpotDist( 26.0f );
		}
	}
}
