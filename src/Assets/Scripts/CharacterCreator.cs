/*
 * Builds fully assembled character GameObjects from Resources prefabs and rebuilds existing ones
 * in place. Create picks a prefab by type, variant and a static LOD flag, parents it under a
 * shared "_Characters" root, and attaches the character components, borrowed animation clips, a
 * blob shadow, a trigger capsule and a ragdoll. Operators also get a fog-of-war revealer, and each
 * type gets its own name and tag. RefreshExistingChars sets the LOD flag and passes every child of
 * the root that carries CCharacter to RefreshExistingChar. That method builds a replacement
 * through Create, copies per-character settings, repoints trigger zone references, destroys the
 * old object, then restores its name, transform and active state.
 */
using UnityEngine;
using System.Collections.Generic;



public class CCharacterCreator : MonoBehaviour
{
	/// <summary>
	/// Static and defaulting to false; RefreshExistingChars sets it, and the value then holds for
	/// every later Create call.
	/// </summary>
	private static bool s_UseLOD = false;

	/// <summary>
	/// Variant only matters for TERRORIST: 0 and 1 choose LOD-aware prefabs, 3 the worker set, and
	/// any other value, 2 included, the boss set. The returned object sits under the root at the
	/// prefab's own position, so callers place it afterwards.
	/// </summary>
	public static GameObject Create( ECharType char_type, EWeaponList weapon, int variant = 0 )
	{
		// If char_type matches none of the switch cases below, idx stays -1 and the object keeps
		// its instantiated name and default tag.
		int idx = -1;

		// Finds or creates the shared root at the origin; RefreshExistingChars later looks
		// characters up through this same object.
		GameObject obj_char_root = GameObject.Find( "_Characters" );
		if ( obj_char_root == null )
		{
			obj_char_root = new GameObject( "_Characters" );
			obj_char_root.transform.position = Vector3.zero;
		}

		GameObject the_char = null;
		GameObject anim_clips_storage = null;

		if (char_type == ECharType.TERRORIST )
		{
			if (variant == 0)
			{
				if (s_UseLOD)
				{
					the_char = Instantiate( 
						Resources.Load("Prefabs/Characters/NigerSoldier_Anim_LOD"  ) ) as GameObject;
				}
				else
				{
					the_char = Instantiate( 
						Resources.Load("Prefabs/Characters/NigerSoldier_Anim" ) ) as GameObject;
				}						
			}
			else if (variant == 1)
			{
				if (s_UseLOD)
				{
					the_char = Instantiate( Resources.Load("Prefabs/Characters/PKKsoldier_LOD" ) ) as GameObject;
				}
				else
				{
					the_char = Instantiate( Resources.Load("Prefabs/Characters/PKKsoldier" ) ) as GameObject;
				}										
			}
			else if (variant == 3)
			{
				the_char = Instantiate( Resources.Load("Prefabs/Characters/Worker_Terrorist_Yellow_Set" ) ) as GameObject;	
			}
			else
			{
				the_char = Instantiate( Resources.Load("Prefabs/Characters/BossSet" ) ) as GameObject;	
			}

			// Resources.Load without Instantiate returns the prefab asset itself, used only as a
			// source of clips. Terrorists always get these clips; other types get them only in LOD
			// mode.
			anim_clips_storage = (Resources.Load("Prefabs/Characters/Soldier_Anim") as GameObject);	
		}
		else
		{
			if (s_UseLOD)
			{
				anim_clips_storage = (Resources.Load("Prefabs/Characters/Soldier_Anim") as GameObject);	
				the_char = Instantiate(Resources.Load("Prefabs/Characters/Soldier_Anim_LOD" ) ) as GameObject;
			}
			else
			{
				the_char = Instantiate( Resources.Load("Prefabs/Characters/Soldier_Anim" ) ) as GameObject;
			}
		}

		the_char.transform.parent = obj_char_root.transform;



		// camera pivot point for vehicles
		GameObject pivot = new GameObject( "Pivot");
		pivot.transform.parent = the_char.transform;
		pivot.AddComponent<CCharCameraPivot>();

		// add navigation agent
		NavMeshAgent nma = the_char.AddComponent<NavMeshAgent>();
		nma.angularSpeed = 650.0f;
		nma.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;

		// add visual adjustment component
		the_char.AddComponent<CCharVisAdjust>();

		// add complete movement component
		the_char.AddComponent<CCharMovement>();

		// add character state manager
		the_char.AddComponent<CCharStateManager>();

		// add complete animation management component
		the_char.AddComponent<CCharAnimation>();

		// add talk component
		the_char.AddComponent<CCharTalk>();

		// add idle state component
		the_char.AddComponent<CCharIdleState>();

		// add action manager component
		the_char.AddComponent<CCharActionManager>();

		// add inventory component
		the_char.AddComponent<CCharInventory>();

		// add interaction icons component
		the_char.AddComponent<CCharInteractionIcons>();

		// add skills component
		the_char.AddComponent<CCharSkills>();

		// add ring component
		the_char.AddComponent<CCharRing>();

		// add shoot action component
		the_char.AddComponent<CCharActionShoot>();

		// add knife attack component
		the_char.AddComponent<CCharActionKnifeAttack>();

		// add reload component
		the_char.AddComponent<CCharActionReload>();

		// add grenade throw component
		the_char.AddComponent<CCharActionThrowGrenade>();


		// add patrolling component
		the_char.AddComponent<CCharPatrolling>();

		// add character data component
		CCharData ch_data = the_char.AddComponent<CCharData>();
		ch_data.m_Weapon = weapon;

		// add AI synchronization component
		the_char.AddComponent<CCharAI>();

		// add weapon manager
		the_char.AddComponent<CCharWeaponManager>();

		// add (unique) character component
		the_char.AddComponent<CCharacter>();

		// Assumes every chosen prefab carries an Animation component.
		the_char.animation.animatePhysics = true;



		// Copies each clip from the storage prefab into the new character's Animation under the
		// same state name. It is skipped when no storage was loaded, which happens for
		// non-terrorists outside LOD mode.
		if (anim_clips_storage)
		{		
			// inject the old animations
			foreach( AnimationState a1 in anim_clips_storage.animation )
			{
				the_char.animation.AddClip( anim_clips_storage.animation[a1.name].clip, a1.name );
			}
		}



		// create blob shadow
		GameObject blob_shadow = Instantiate( Resources.Load("Prefabs/Characters/Soldier_shadow_fixed" ) ) as GameObject;
		blob_shadow.transform.parent = the_char.transform;
		blob_shadow.transform.localPosition = new Vector3( 0.0f, 0.015f, 0.0f );
		blob_shadow.name = "BlobShadow";

		// add controller layer
		the_char.AddComponent<CPhysicalLayers>();
		// RefreshExistingChar later overwrites this flag with the old character's value.
		the_char.GetComponent<CPhysicalLayers>().m_Character = true;

		switch (char_type)
		{
		case ECharType.OPERATOR:
			idx = CTools.GetFreeCharIdx( "Operator" );
			// Free indices 0 to 4 give normal names; any index of 5 or more still creates the
			// operator, but with an "Operator_INVALID" prefix.
			if (idx >= 5)
			{
				the_char.name = "Operator_INVALID" + idx;
			}
			else
			{
				the_char.name = "Operator" + idx;
			}		
			the_char.tag = "CharacterOperator";

			// Only operators get a revealer child, 1.7 units above the character's origin.
			GameObject fow_rev_child_obj = new GameObject("FOW Revealer");
			fow_rev_child_obj.transform.parent = the_char.transform;
			fow_rev_child_obj.transform.localPosition = new Vector3(0, 1.7f, 0);
			fow_rev_child_obj.AddComponent<FOWRevealer>();
			fow_rev_child_obj.GetComponent<FOWRevealer>().range = new Vector2(2, 26);
			fow_rev_child_obj.GetComponent<FOWRevealer>().lineOfSightCheck = FOWSystem.LOSChecks.EveryUpdate;
			fow_rev_child_obj.GetComponent<FOWRevealer>().isActive = true;

			break;
		case ECharType.TERRORIST:
			idx = CTools.GetFreeCharIdx( "Terrorist" );
			the_char.name = "Terrorist" + idx;		
			the_char.tag = "CharacterTerrorist";

			break;
		case ECharType.CIVILIAN:
			idx = CTools.GetFreeCharIdx( "Civilian" );
			the_char.name = "Civilian" + idx;		
			the_char.tag = "CharacterCivilian";

			break;
		}

		// set light probes, if possible
		foreach ( Transform t in the_char.transform )
		{
			if (t.renderer != null )
			{
				t.renderer.useLightProbes = true;
			}
		}

		// add controller collider
		CapsuleCollider controller_coll = the_char.AddComponent<CapsuleCollider>();
		controller_coll.radius = 0.4f;controller_coll.height = 2.14f;
		controller_coll.center = new Vector3(0.0f, 0.81f, 0.05f);
		// A trigger, so it reports overlaps without pushing other colliders.
		controller_coll.isTrigger = true;


		// set character type
		ch_data.SetCharType( char_type );

		CRagdollCreator.CreateRagdoll( the_char );

		if (Application.isPlaying)
		{
			// Runs only in play mode; creating characters in the editor skips re-registration.
			CCharacterManager.StoreAllExistingCharacters(true);
		}

		return the_char;
	}



	/// <summary>
	/// The parameter defaults to false, so calling this without an argument also switches later
	/// Create calls back to non-LOD prefabs.
	/// </summary>
	public static void RefreshExistingChars(bool useLOD = false)
	{
		s_UseLOD = useLOD;

		GameObject obj_char_root = GameObject.Find( "_Characters" );

		// Snapshots the children first, because each refresh destroys one child and adds another
		// under the same root while this loop runs. The new characters are not in the snapshot, so
		// they are not refreshed again.
		List<GameObject> refresh_target_list = new List<GameObject>();

		foreach ( Transform t in obj_char_root.transform )
		{
			refresh_target_list.Add( t.gameObject );
		}

		foreach ( GameObject go in refresh_target_list )
		{
			// Children without CCharacter are left untouched.
			if ( go.GetComponent<CCharacter>() )
			{
				RefreshExistingChar( go );
			}
		}
	}


	/// <summary>
	/// Only the settings copied below carry over; anything else on the old character starts from
	/// Create's defaults. With keepOld true, both objects stay in the scene under the same name.
	/// </summary>
	public static GameObject RefreshExistingChar( GameObject old_char, bool keepOld = false )
	{
		// store important data
		Vector3 position = old_char.transform.position;
		Quaternion rotation = old_char.transform.rotation;
		bool activity_state = old_char.activeInHierarchy;

		Debug.Log( "Refreshing " + old_char.name);

		// the character type
		ECharType char_type = ECharType.OPERATOR;

		// Type comes from the tag alone; any tag other than the operator and terrorist tags,
		// untagged included, rebuilds as CIVILIAN.
		if (old_char.tag == "CharacterOperator")
		{
			char_type = ECharType.OPERATOR;
		}
		else if (old_char.tag == "CharacterTerrorist")
		{
			char_type = ECharType.TERRORIST;
		}
		else
		{
			char_type = ECharType.CIVILIAN;
		}


		// store important data
		string name = old_char.name;

		// Fallback when the old character has no weapon manager; the CCharData weapon copy below
		// overwrites the new character's weapon either way.
		EWeaponList weapon = EWeaponList.WEAP_M4A1_CARBINE;
		
		if ( old_char.GetComponent<CCharWeaponManager>() )
		{
			weapon = old_char.GetComponent<CCharWeaponManager>().GetWeapon();
		}

		// model variant
		int var = 0;

		// Maps the stored variant to Create's variant index; for example BOSS gives 2, which falls
		// into Create's last terrorist branch and loads the boss set. Unlisted variants give 0.
		if ( old_char.GetComponent<CCharVisAdjust>().m_CharVariant == CCharVisAdjust.ECharacterVariant.ARAB_MERCENARY )
		{
			var = 1;
		}
		else if (old_char.GetComponent<CCharVisAdjust>().m_CharVariant == CCharVisAdjust.ECharacterVariant.BOSS )
		{
			var = 2;
		}
		else if (old_char.GetComponent<CCharVisAdjust>().m_CharVariant == CCharVisAdjust.ECharacterVariant.TERR_WORKER )
		{
			var = 3;
		}

		// create completely new character
		GameObject new_char = Create( char_type, weapon, var );


		// set model variant
		new_char.GetComponent<CCharVisAdjust>().m_CharVariant = old_char.GetComponent<CCharVisAdjust>().m_CharVariant;


		// restore inventory items
		for ( int i = 0; i < old_char.GetComponent<CCharData>().m_InventoryItems.Length; i++ )
		{				
			// Indexes the new arrays by the old array's length, so the new character's inventory
			// arrays must be at least as long.
			new_char.GetComponent<CCharData>().m_InventoryItems[i] = old_char.GetComponent<CCharData>().m_InventoryItems[i];
			new_char.GetComponent<CCharData>().m_InventoryItemCount[i] = old_char.GetComponent<CCharData>().m_InventoryItemCount[i];
		}

		// weapon gets copied

		new_char.GetComponent<CCharData>().m_Weapon = old_char.GetComponent<CCharData>().m_Weapon;

		// spawn group copies

		new_char.GetComponent<CCharacter>().m_SpawnGroupName = old_char.GetComponent<CCharacter>().m_SpawnGroupName;

		// if this character starts dormant

		new_char.GetComponent<CCharacter>().m_StartInSleepMode = old_char.GetComponent<CCharacter>().m_StartInSleepMode;


		// if this is stumbling character
		new_char.GetComponent<CCharMovement>().m_IsImpaired = old_char.GetComponent<CCharMovement>().m_IsImpaired;

		// copy patrol data
		new_char.GetComponent<CCharPatrolling>().m_PatrolMode = old_char.GetComponent<CCharPatrolling>().m_PatrolMode;
		new_char.GetComponent<CCharPatrolling>().m_CharPatrolPathLoopMode = old_char.GetComponent<CCharPatrolling>().m_CharPatrolPathLoopMode;
		
		// copy walk waypoints

		new_char.GetComponent<CCharPatrolling>().m_WalkWaypoints = new CCharWalkSpot[old_char.GetComponent<CCharPatrolling>().m_WalkWaypoints.Length];
		// The array is new, but its elements are the same CCharWalkSpot references the old
		// character used.
		for (int i = 0; i < old_char.GetComponent<CCharPatrolling>().m_WalkWaypoints.Length; i++ )
		{
			new_char.GetComponent<CCharPatrolling>().m_WalkWaypoints[i] = old_char.GetComponent<CCharPatrolling>().m_WalkWaypoints[i];
		}

		// restore fow revealer settings

		Transform t = old_char.transform.FindChild("FOW Revealer");
		// Only line-of-sight mode and active state are copied; range keeps the value Create sets.
		if (t)
		{
			FOWRevealer old_fow = t.GetComponent<FOWRevealer>();
			// This lookup finds a revealer only when the new character is an OPERATOR, the one
			// type Create gives a revealer.
			FOWRevealer new_fow = new_char.transform.FindChild("FOW Revealer").GetComponent<FOWRevealer>();

			new_fow.lineOfSightCheck = old_fow.lineOfSightCheck;
			new_fow.isActive = old_fow.isActive;
		}

		// copy AI stuff

		new_char.GetComponent<CCharAI>().m_AIBehaviourType = old_char.GetComponent<CCharAI>().m_AIBehaviourType;
		new_char.GetComponent<CCharAI>().m_AIBehaviourSpecialType = old_char.GetComponent<CCharAI>().m_AIBehaviourSpecialType;
		new_char.GetComponent<CCharAI>().m_SpecialBehaviourDestination = old_char.GetComponent<CCharAI>().m_SpecialBehaviourDestination;
		new_char.GetComponent<CCharAI>().m_ScriptedBehaviour = old_char.GetComponent<CCharAI>().m_ScriptedBehaviour;


		// copy the controller layer settings

		new_char.GetComponent<CPhysicalLayers>().m_CameraLineOfSight = old_char.GetComponent<CPhysicalLayers>().m_CameraLineOfSight;
		new_char.GetComponent<CPhysicalLayers>().m_CameraCollision = old_char.GetComponent<CPhysicalLayers>().m_CameraCollision;
		new_char.GetComponent<CPhysicalLayers>().m_CoverGenerator = old_char.GetComponent<CPhysicalLayers>().m_CoverGenerator;
		new_char.GetComponent<CPhysicalLayers>().m_CoverEnvelope = old_char.GetComponent<CPhysicalLayers>().m_CoverEnvelope;
		new_char.GetComponent<CPhysicalLayers>().m_Character = old_char.GetComponent<CPhysicalLayers>().m_Character;


		// replace references to this object
		ReplaceCharPointers( old_char, new_char );



		// destroy the old one
		if (!keepOld)
		{
			// DestroyImmediate also works outside play mode. It runs after ReplaceCharPointers, so
			// trigger zones are repointed while the old object still exists.
			DestroyImmediate( old_char );
		}

		// restore old name
		new_char.name = name;

		// restore old transformation
		new_char.transform.position = position;
		// Applied last because Create leaves the new character at its prefab's position.
		new_char.transform.rotation = rotation;

		// restore old state
		new_char.SetActive( activity_state );

		return new_char;
	}

	/// <summary>
	/// Scans every CTriggerZone in the scene and swaps each matching entry in its show and hide
	/// arrays for the new object; entries that do not match are kept.
	/// </summary>
	public static void ReplaceCharPointers( GameObject old_char, GameObject new_char )
	{
		CTriggerZone[] all_trigger_zones = FindObjectsOfType( typeof(CTriggerZone) ) as CTriggerZone[];
		foreach ( CTriggerZone tz in all_trigger_zones )
		{
			for (int j = 0; j < tz.m_ShowGOs.Length; j++)
			{
				if( tz.m_ShowGOs[j] == old_char )
				{
					tz.m_ShowGOs[j] = new_char;
				}
			}
			for (int j = 0; j < tz.m_HideGOs.Length; j++)
			{
				if( tz.m_HideGOs[j] == old_char )
				{
					tz.m_HideGOs[j] = new_char;
				}
			}
		}
	}
}


/// <summary>
/// A dictionary keyed by character; the subclass adds no members of its own.
/// </summary>
public class CCharacterVisDictionaryGlobal : Dictionary<CCharacter, TCharacterVisGlobal>
{
}


public class CCharacterVisDictionaryLocal : Dictionary<CCharacter, TCharacterVisLocal>
{
}
