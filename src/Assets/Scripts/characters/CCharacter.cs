/*
 * Acts as the central MonoBehaviour for one character. Awake caches the sibling components and
 * finds the body, head, helmet, shadow and bone objects. It then creates head and chest body
 * targets and sorts this character's colliders into hit-zone and ragdoll lists. Start is a
 * coroutine that waits for loading and for an active character, then picks the sleeping or idle
 * state, the visual mode and the start position. Damage enters through the two Hit overloads, and
 * visual modes go through SetCharacterVisualMode, which keeps a forced override apart from the
 * last requested mode. Start and the visual-mode code rely on the fields that Awake fills, so
 * Awake has to run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*	HOW THE CHARACTER CLASSES ARE ARRANGED!

	CCharacter - Contains pointers to all essential components, as well as all functions used to 
	modify and configure effects on these components. If a character needs to know something
	about another character, it must access the necessary data through this class. This is 
	where the individual characters are initialized, and various variables are set with data from CLevelInit.
	
	CCharState - Base class for both operators and terrorists. Classes inherit from
	this and also from monobehaviour, these state manager classes have all the data and most of 
	the code for modifying the state. Can be interrupted and have code changed using CCharAction.
	
	CCharAction - Base class for many types of character actions. They can be of several forms, and
	their usage it not mandatory but in general it is the best way to execute a task as it ensures interruptability 
	compatiblity with the mode.
	
	CCharTasks - Simple and small code segments that does not take during but does so much as initializing
	an animation or setting a variable. No real interruptability expected from these but have shown to be
	very useful in certain occasions.
	
	CCharMovement - All movement functons.
	CCharAnimation - All functions involving animation, including all effects to change the animations.	
*/

public class CCharacter : MonoBehaviour {
	// per character info
	
	public float m_InitCamDist = 0.6f;
	public float m_InitCamHorAngle = 90.0f;
	/// <summary>
	/// Radius in world units around the placed position in which a terrorist may be moved to
	/// another walk spot at start. Zero or less turns off both the move and the editor gizmo, and
	/// GetPossibleStatSpots requires a spot to be strictly closer than this.
	/// </summary>
	public float m_UseRandomStartPosDist = 7.5f;
	
	/// <summary>
	/// Start forces this to true when m_SpawnGroupName is set, and clears it again for an already
	/// spawned character, for operators in generated missions or in the exploration-zone mode of
	/// Scene_0_0.
	/// </summary>
	public bool 	m_StartInSleepMode;
	public bool 	m_StartInAwareMode;
	public bool		m_CopyAnimsFromMaster;
	/// <summary>
	/// -1 means no countdown is running. RefreshTurnsToSpawn only counts down while the value is
	/// positive and wakes the character when it reaches 0.
	/// </summary>
	private int		m_TurnsToSpawn = -1;
	/// <summary>
	/// Set by WakeUpChar. Start reads it to take a sleeping character back out of the spawner.
	/// </summary>
	private bool	m_HasSpawned;
	
	/// <summary>
	/// Name given to the child object created lazily by GetSelectionRevealer.
	/// </summary>
	private const 	string c_SelectionRevealerGOName = "FOW selection revealer";
	
	private CCameraGame						m_AttachedCameraScript;

	/// <summary>
	/// Awake moves the character onto this envelope's x and z, keeps its own height, and registers
	/// it as the current cover envelope.
	/// </summary>
	public CCoverEnvelope					m_StartsAtEnvelope; // set in level editor
	private Transform 						m_Transform;
	private GameObject						m_Body;
	private GameObject 						m_Head;
	private GameObject 						m_Helm;
	/// <summary>
	/// Found in Awake by a scene path built from "_Characters/", this object's name and s_HeadPath.
	/// </summary>
	private GameObject 						m_HeadBone;
	private GameObject 						m_BlobShadow;
	private GameObject 						m_SpineBone;
	private Transform 						m_HeadBoneTransform;
	private Transform 						m_SpineBoneTransform;
	/// <summary>
	/// Can only become true in debug builds, through ToggleGodMode.
	/// </summary>
	private bool 							m_IsInvincible;
	/// <summary>
	/// Filled by SetOperatorFaces for operators only and stays 0 on other characters. -1 means the
	/// manager did not find this object among the operators.
	/// </summary>
	private int 							m_OperatorIdx;
	private Transform						m_RightHandTransform;
	private Transform						m_LeftHandTransform;
	
	// components
	private CCharMovement 					m_CCharMovement;
	private CCharAnimation 					m_CCharAnimation;
	private CCharStateManager 				m_CCharStateManager;
	private CCharWeaponManager 				m_CCharWeaponManager;
	private CCharPatrolling 				m_CCharPatrolling;
	private CCharAI 						m_CCharAI;
	private CCharData 						m_CCharData;
	private CCharInventory 					m_CCharInv;
	private CCharTalk 						m_CCharTalk;
	private CCharVisAdjust 					m_CCharVisAdjust;
	private CCharSkills						m_CCharSkills;
	private CCharInteractionIcons			m_CCharInteractionIcons;
	private CCharActionShoot				m_CCharActionShoot;
	private CCharActionKnifeAttack			m_CCharActionKnifeAttack;
	private CCharActionThrowGrenade			m_CCharActionThrowGrenade;
	private CCharIdleState					m_CCharIdleState;
	private CCharActionManager				m_CCharActionManager;
	private CCharActionCameras				m_CCharActionCameras;
	private CCharRing						m_CCharRing;
	/// <summary>
	/// Created on first call to GetSelectionRevealer and reused afterwards.
	/// </summary>
	private FOWRevealer						m_SelectionRevealer;
	
	private NavMeshAgent					m_NavMeshAgent;
	
	// states
	private static string 					s_SpinePath = "/Hips/Spine"; 
	private static string 					s_HeadPath = "/Hips/Spine/Spine1/Spine2/Neck/Head"; 
	/// <summary>
	/// Written by SetCharActionInterrupted together with pausing movement and animation. Hit stops
	/// the character's movement on death when this is set.
	/// </summary>
	private bool							m_CharActionInterrupted;
	
	/// <summary>
	/// Colliders on this character's rigidbody parts that are not hit zones, filled once by
	/// FillColliderArrays and switched by ToggleRagdollBasedColliders.
	/// </summary>
	private List<Collider>					m_RagdolBasedColliders = new List<Collider>();
	/// <summary>
	/// Colliders on body targets or body-part colliders, switched by ToggleHitZoneBasedColliders.
	/// </summary>
	private List<Collider>					m_HitZoneBasedColliders = new List<Collider>();
	/// <summary>
	/// Head and chest targets from CreateBodyTarget plus any added through AddBodyTarget.
	/// GetBodyTarget returns the first one of a matching type.
	/// </summary>
	private List<CCharBodyTarget>			m_BodyTargets = new List<CCharBodyTarget>();
	
	public  string 							m_SpawnGroupName; // set from editor
	private GameObject						m_HealingZone;
	/// <summary>
	/// Starts at INVISIBLE. ChangeCharacterVisualMode reads it so that a switch from GHOST to
	/// INVISIBLE fades out instead of vanishing.
	/// </summary>
	private ECharVisualMode					m_PrevVisualMode = ECharVisualMode.INVISIBLE;
	private ECharVisualMode					m_CurrentVisualMode;
	/// <summary>
	/// NONE means no override is active. Any other value blocks unforced mode changes until
	/// ResetForcedVisMode runs.
	/// </summary>
	private ECharVisualMode					m_ForcedVisMode = ECharVisualMode.NONE;
	/// <summary>
	/// The mode most recently requested without force, or the mode that was current when a force
	/// began. ResetForcedVisMode restores it.
	/// </summary>
	private ECharVisualMode					m_UnforcedVisMode = ECharVisualMode.NONE;
	/// <summary>
	/// Objects whose layer, material and renderer state the visual modes change.
	/// AddToRenderedChildren keeps it free of duplicates.
	/// </summary>
	private List<GameObject> 				m_RenderedChildren = new List<GameObject>();
	/// <summary>
	/// The roof object this character is under. GetHasHiddenRoof treats null as no roof.
	/// </summary>
	private GameObject 						m_SetHasHiddenRoof;
	/// <summary>
	/// Stored by SetTerminalHitInfo and handed back unchanged by GetTerminalHitInfo. Before the
	/// first set, the defaults are returned.
	/// </summary>
	private Rigidbody						m_TerminalHitRBHit;
	private Vector3							m_TerminalHitDir;
	private float 							m_TerminalHitForce;
	/// <summary>
	/// Set at the end of StoreComponentPtrs, so it stays false for characters whose Awake returned
	/// early.
	/// </summary>
	private bool 							m_CharIsFullyInited;
	
	/// <summary>
	/// NOT_DEF means no forced state. Start applies any other value once through SetForcedState,
	/// which resets it.
	/// </summary>
	private ECharStates						m_ForceInitState = ECharStates.NOT_DEF;
	private bool							m_HasBeenLooted;
	/// <summary>
	/// Seconds a dead body stays shown before HideDeadBodyCor starts waiting for it to be off
	/// screen.
	/// </summary>
	private float							m_DeadBodyRemainsTime = 30.0f;
	private bool							m_HasHandgun;
	
	/*********************************
	* Component manager functons
	*********************************/	
	
	public CCameraGame GetAttachedCam()
    {
        return m_AttachedCameraScript;
    }

	public void SetAttachedCam(CCameraGame cam)
	{
		m_AttachedCameraScript = cam;
    }
	
	public CCharMovement GetMovementComponent()
	{
		return m_CCharMovement;
	}
	
	public CCharAnimation GetAnimationComponent()
	{
		return m_CCharAnimation;
	}
	
	public CCharStateManager GetStateManagerComponent()
	{
		return m_CCharStateManager;
	}
	
	public CCharTalk GetCharTalkComponent()
	{
		return m_CCharTalk;
	}
	
	public CCharWeaponManager GetWeaponManagerComponent()
	{
		return m_CCharWeaponManager;
	}
	
	public CCharPatrolling GetPatrollingComponent()
	{
		return m_CCharPatrolling;
	}
	
	public CCharAI GetAIComponent()
	{
		return m_CCharAI;
	}
	
	public CCharIdleState GetIdleStateComponent()
	{
		return m_CCharIdleState;
	}
	
	public CCharInventory GetInventoryComponent()
	{
		return m_CCharInv;
	}
	
	public CCharInteractionIcons GetCCharInteractionIconsComponent()
	{
		return m_CCharInteractionIcons;
	}
	
	/// <summary>
	/// Goes through the AI component, so it needs that component to exist on the character.
	/// </summary>
	public CCharSenses GetSensesComponent()
	{
		return GetAIComponent().GetSenses();
	}
	
	public CCharActionThrowGrenade GetCharActionThrowGrenadeComponent()
	{
		return m_CCharActionThrowGrenade;
	}
	
	public CCharActionShoot GetCharActionShootComponent()
	{
		return m_CCharActionShoot;
	}
	
	public CCharActionKnifeAttack GetCharActionKnifeAttackComponent()
	{
		return m_CCharActionKnifeAttack;
	}
	
	public CCharSkills GetSkillComponent()
	{
		return m_CCharSkills;
	}
	
	public CCharVisAdjust GetVisAdjustComponent()
	{
		return m_CCharVisAdjust;
	}
	
	public CCharRing GetCharRing()
	{
		return m_CCharRing;
	}
	
	public CCharActionManager GetActionManagerComponent()
	{
		return m_CCharActionManager;
	}
	
	/// <summary>
	/// The action cameras component sits on a child object that StoreComponentPtrs instantiates,
	/// not on this object.
	/// </summary>
	public CCharActionCameras GetActionGamerasComponent()
	{
		return m_CCharActionCameras;
	}
	
	public CCharData GetCharDataComponent() 
	{
		return m_CCharData;
	}
	
	/*******************************************
	*  Main init functions trigged by Unity
	******************************************/
	void Awake()
	{
		// all term characters should be children of this spesific gameobject
		if(gameObject.transform.parent == null) gameObject.transform.parent = GameObject.Find("_Characters").transform;
		
		// Reparenting under _Characters happens before this check, so characters in non-playable
		// levels are still grouped but get none of the setup below.
		if(CLevelInit.IsPlayableLvl() == false) return;
		
		// In levels whose name contains "2_4", the named objects are deactivated before any
		// component is cached. Unity does not run Start on an inactive object, so they take no
		// further part.
		if(Application.loadedLevelName.Contains("2_4")) {
			if(gameObject.name == "Terrorist9" || gameObject.name == "Terrorist13") { // snipers
				gameObject.SetActive(false);	
				return;
			}
			if(CTools.IsDemo() && gameObject.name == "Terrorist16") { // extra terrorist at debug gate
				gameObject.SetActive(false);	
				return;
			}
		}
		
		// Must come first because the cover-envelope step and the weapon equip further down use
		// the cached components.
		StoreComponentPtrs();
		m_Transform = this.transform;
		
		// Keeps the character's own height and copies only x and z from the envelope.
		if(m_StartsAtEnvelope) {
			m_CCharMovement.SetCurrCoverEnv(m_StartsAtEnvelope);
			this.transform.position = new Vector3(m_StartsAtEnvelope.transform.position.x, this.transform.position.y, m_StartsAtEnvelope.transform.position.z);
		}
		
		// setup and prep choosen auxillary gameObjects
		m_Body = (this.transform.Find("Body")).gameObject;
		m_Head = (this.transform.Find("Heads")).gameObject;
		// The helmet is optional and stays null when no child is named "Helmet". Every later use
		// checks for null.
		m_Helm = (this.transform.Find("Helmet") == null) ? null : this.transform.Find("Helmet").gameObject;
		if(m_Helm) m_Helm.renderer.receiveShadows = false;	
		m_Body.renderer.receiveShadows = false;
		m_Head.renderer.receiveShadows = false;
		
		// Looks for a child named "BlobShadow" first and falls back to the instantiated shadow
		// prefab's name. If neither exists, m_BlobShadow stays null.
		Transform t = this.transform.Find("BlobShadow");
		if(t != null) m_BlobShadow = t.gameObject;
		else {
			t = this.transform.Find("Soldier_shadow_fixed(Clone)");
			if(t != null) m_BlobShadow = t.gameObject;
		}
		
		// Global path lookup, unlike the hand lookups below, which search relative to this
		// transform.
		m_SpineBone = GameObject.Find("_Characters/" + gameObject.name + s_SpinePath);
		m_SpineBoneTransform = m_SpineBone.transform;
		m_HeadBone = GameObject.Find("_Characters/" + gameObject.name + s_HeadPath);
		m_HeadBoneTransform = m_HeadBone.transform;
		
		m_RightHandTransform = transform.Find("Hips/Spine/Spine1/Spine2/RightShoulder/RightArm/RightForeArm/RightHand");
		m_LeftHandTransform = transform.Find("Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm/LeftForeArm/LeftHand");
		
		// Body targets are created before FillColliderArrays, which sends colliders on objects
		// carrying CCharBodyTarget to the hit-zone list.
		CreateBodyTarget(ECharBodyTargetTypes.HEAD);
		CreateBodyTarget(ECharBodyTargetTypes.CHEST);
		// Adds a kinematic rigidbody without gravity only if the root has none.
		AddRigidBodyComponent();
		CBodyPartsCreator.Create(this.gameObject);
		
		// Runs after the body parts are created so that their colliders are included when the
		// lists are sorted.
		FillColliderArrays();		
		
		m_CCharWeaponManager.EquipStoredWeapon();
		
		// Replaces this character's animation clips with those of the master operator object.
		if(m_CopyAnimsFromMaster) GetAnimationsFromMasterChar();
	}

	/// <summary>
	/// Runs as a coroutine because it waits on loading and on character selection before setting
	/// the initial state. The early yields mean that other characters' Awake and Start calls may
	/// already have run by the time the rest executes.
	/// </summary>
	IEnumerator Start()
	{
		// disable characters loaded into scene, but are not part of the level
		if(string.IsNullOrEmpty(m_SpawnGroupName) == false)
		{
			// Characters with a spawn group are registered with the spawner and start asleep until
			// woken.
			CCharacterSpawner.AddChar(this);
			m_StartInSleepMode = true;
		}
		
		// THIS IS AN IMPORTANT FIX TO MAKE THINGS WORK ON SLOW iOS DEVICES
		if(CTransLevelData.ShouldLoadeSavedGameOnInit()) { // this should never be called when loading a save game
			// When a saved game is being loaded on init, waits frame by frame until loading
			// reports done.
			while(CLoadGame.IsLoadingDone() == false) {
				yield return 0;
			}
		}
		
		// this fix the problem of loading time when AM_On = false;
		while(CCharacterManager.GetActiveCharIdx() == -1) {
			yield return new WaitForFixedUpdate();
		}
		
		if(CLevelInit.IsPlayableLvl() == false) yield break;
		
		// for cases where several lvl files are used in uniom (maps)
		if(m_StartInSleepMode && m_HasSpawned == true) {
			CCharacterSpawner.RemoveChar(this);
			m_StartInSleepMode = false;
		}
		
		// Needs the weapon object, which Awake equipped, because the weapon and its attachments
		// are added to the rendered list.
		StoreRenderedChildren();
		
		// With BasedOnRenderers, Unity stops sampling the animation while none of the character's
		// renderers is visible.
		this.gameObject.animation.cullingType =  AnimationCullingType.BasedOnRenderers;
		
		// Operators only: some level modes cancel sleeping, items are moved into the inventory,
		// the head material is set and the stance is standing.
		if(this.gameObject.tag == "CharacterOperator") { // ops only
			if(Application.loadedLevelName.Contains("Scene_0_0")) {
				if(CTransLevelData.GetLevelMode() == CTransLevelData.ELevelMode.EXP_ZONES) {
					m_StartInSleepMode = false;			
				}
			}
			if(m_StartInSleepMode && CLevelInit.IsGeneratedMission()) {
				m_StartInSleepMode = false;	
			}
			
			/* this procedure put all stored items in operator items*/
			m_CCharData.GetEquippedItemsToInv();
			
			SetOperatorFaces();
			GetMovementComponent().SetIsStanding(true);
		}
		// Only awake operators start visible. Terrorists and sleeping operators start INVISIBLE.
		if(this.gameObject.tag == "CharacterOperator" && m_StartInSleepMode == false) {
			SetCharacterVisualMode(ECharVisualMode.NORMAL);
		}else{
			SetCharacterVisualMode(ECharVisualMode.INVISIBLE);
		}
			
		// Sleeping characters only get the SLEEPING state. Awake ones also run the idle-state
		// setup, and the operator HUD buttons are refreshed for sleepers.
		if(m_StartInSleepMode) {
			m_CCharStateManager.InitState(ECharStates.SLEEPING);
			CGUIHUD.RefreshOperatorButtons();
		}else{
			m_CCharStateManager.InitState(ECharStates.IDLE);
			m_CCharIdleState.InitIdleState();
		}
		
		// ok lets disable all colliders on ragdoll skeleton if character is not dead
		CCharacterManager.ToggleCharColliders(this, false);
		
		// Terrorists begin in the OVERWATCH special state.
		if( GetCharType() == ECharType.TERRORIST) {
			m_CCharStateManager.SetCurrentSpecialState(ESpecialStates.OVERWATCH); 
		}
		
		// used to be able to start the same level in special modes
		if(m_ForceInitState != ECharStates.NOT_DEF && m_ForceInitState != m_CCharStateManager.GetCharState()) {
			SetForcedState(m_ForceInitState);
		}
		
		// The half-second pause comes after the state setup and before the dead check and the
		// start-position move.
		yield return new WaitForSeconds(0.5f);
		
		// used upon death inside start of level to begin the level with the terrorist being dead!
		if(m_CCharStateManager.GetCharState() == ECharStates.DEAD) {
			// A character that is dead at this point is removed from the kill-trigger list, and
			// the rest of the setup is skipped.
			CKillTrigger.RemoveCharFromList(this);
			yield break;
		}
		
		// Rnd start pos thing
		if(m_UseRandomStartPosDist > 0.0f && tag == "CharacterTerrorist" && CTransLevelData.ShouldLoadeSavedGameOnInit() == false) {
			// Only for terrorists with a positive radius, and never when a saved game is loaded on
			// init, so loaded positions are kept.
			MoveToRandomOtherStartPos();
		}
		
		// Only the active character keeps its NavMeshAgent enabled.
		if(CCharacterManager.GetActiveCharGO() != this.gameObject) m_NavMeshAgent.enabled = false;
	
		m_CCharRing.Refresh(false, false);
		m_CCharWeaponManager.SetMaxSpotDistance();
		
		// Runs after the random start move, which may have stored a different weapon in the data
		// component.
		if(GetCharType() == ECharType.TERRORIST) m_CCharInv.SetEnemyInitalEquipment();
		
		ToggleBlobShadow();
		
		if(m_StartInAwareMode == true) {
			m_CCharAI.SetAwareOfEnemy(true, true, true);
		}
	}
	
	/// <summary>
	/// Caches every sibling component the getters return. It also instantiates the ActionCameras
	/// prefab as a child at zero local offset and rotation and takes its component. The
	/// fully-inited flag is set last, so it stays false for characters whose Awake returned before
	/// this call.
	/// </summary>
	private void StoreComponentPtrs()
	{
		m_CCharMovement = this.gameObject.GetComponent<CCharMovement>();
		m_CCharStateManager = this.gameObject.GetComponent<CCharStateManager>();
		m_CCharInv = this.gameObject.GetComponent<CCharInventory>();
		m_CCharAnimation = this.gameObject.GetComponent<CCharAnimation>();
		m_CCharData = this.gameObject.GetComponent<CCharData>();
		m_CCharWeaponManager = this.gameObject.GetComponent<CCharWeaponManager>();
		m_CCharInteractionIcons = this.gameObject.GetComponent<CCharInteractionIcons>();
		m_CCharAI = this.gameObject.GetComponent<CCharAI>();
		m_CCharPatrolling = this.gameObject.GetComponent<CCharPatrolling>();
		m_CCharTalk = this.gameObject.GetComponent<CCharTalk>();
		m_CCharSkills = this.gameObject.GetComponent<CCharSkills>();
		m_CCharVisAdjust = this.gameObject.GetComponent<CCharVisAdjust>();
		m_CCharRing = this.gameObject.GetComponent<CCharRing>();
		m_CCharActionManager = this.gameObject.GetComponent<CCharActionManager>();
		
		GameObject newGO = Instantiate(Resources.Load("Prefabs/Characters/ActionCameras")) as GameObject;
		newGO.transform.parent = transform;
		newGO.transform.localPosition = Vector3.zero;
		newGO.transform.localRotation = Quaternion.identity;
		newGO.name = "ActionCameras";
		newGO.SetActive(true);
		m_CCharActionCameras = newGO.GetComponent<CCharActionCameras>();
		
		m_CCharIdleState = this.gameObject.GetComponent<CCharIdleState>();
		m_CCharActionShoot = this.gameObject.GetComponent<CCharActionShoot>();
		m_CCharActionKnifeAttack = this.gameObject.GetComponent<CCharActionKnifeAttack>();
		m_CCharActionThrowGrenade = this.gameObject.GetComponent<CCharActionThrowGrenade>();
		m_NavMeshAgent = this.gameObject.GetComponent<NavMeshAgent>();
		
		m_CharIsFullyInited = true;
	}
	
	public void WakeUpAfterTurns(int turns)
	{
		m_TurnsToSpawn = turns;
	}
	
	/// <summary>
	/// Counts down one turn per call while the value is positive. For example, after
	/// WakeUpAfterTurns(2) the first call leaves 1 and the second leaves 0 and calls WakeUpChar.
	/// After that, or when the value is 0 or -1, calls do nothing.
	/// </summary>
	public void RefreshTurnsToSpawn()
	{
		if(m_TurnsToSpawn > 0) {
			m_TurnsToSpawn--;
			if(m_TurnsToSpawn == 0) {
				WakeUpChar();		
			}
		}
	}
	
	/// <summary>
	/// Moves a terrorist to a random free walk spot near its placed position, takes the spot's
	/// rotation and marks the spot used, so later terrorists cannot pick it.
	/// </summary>
	private void MoveToRandomOtherStartPos()
	{
		List<CCharWalkSpot> possibleSpots = GetPossibleStatSpots(this);
		
		if(possibleSpots.Count == 0) return;
		
		// small chance to keep the original position
		if(Random.Range(0, possibleSpots.Count + 3) == possibleSpots.Count) return;
		
		int chosenRndIdx = Random.Range(0, possibleSpots.Count);
		
		gameObject.transform.position = possibleSpots[chosenRndIdx].transform.position;
		gameObject.transform.rotation = possibleSpots[chosenRndIdx].transform.rotation;
		possibleSpots[chosenRndIdx].m_HasBeenUsedAsStartPosition = true;
		
		// check if we should equip a diff weapon, to match the selspot
		if(possibleSpots[chosenRndIdx].m_UseWithWeapon != EWeaponGroup.NOT_DEF) {
			// A spot can require a weapon group. A random weapon from that group is then stored in
			// the character data.
			gameObject.GetComponent<CCharData>().SetWeapon(CWeaponList.GetRandWeaponFromWeaponGroup(possibleSpots[chosenRndIdx].m_UseWithWeapon));
		}
		
		CCharacterManager.ClearGlobalVisibilities();
	}
	
	/// <summary>
	/// Scans every CCharWalkSpot in the scene. It keeps those not excluded from terrorist starts,
	/// not already used, and closer than the character's m_UseRandomStartPosDist. The editor gizmo
	/// also uses it.
	/// </summary>
	public static List<CCharWalkSpot> GetPossibleStatSpots(CCharacter chr)
	{
		Vector3 charPos = chr.transform.position;
		
		CCharWalkSpot[] allStartPositions = FindObjectsOfType(typeof(CCharWalkSpot)) as CCharWalkSpot[];
		List<CCharWalkSpot> possibleSpots = new List<CCharWalkSpot>();
	
		for(int i = 0; i < allStartPositions.Length; i++) {
			if(allStartPositions[i].m_DontUseAsTerroristRandStartSpot == false 
				&& allStartPositions[i].m_HasBeenUsedAsStartPosition == false
				&& Vector3.Distance(charPos, allStartPositions[i].transform.position) < chr.m_UseRandomStartPosDist) {
				possibleSpots.Add(allStartPositions[i]);
			}
		}
		
		return possibleSpots;
	}
	
	/// <summary>
	/// Marks the character as spawned and puts it into the idle state. Only operators are made
	/// visible here and refresh the HUD buttons. Terrorists keep their current visual mode.
	/// </summary>
	public void WakeUpChar()
	{
		SetHasSpawned(true);
		m_CCharStateManager.InitState(ECharStates.IDLE);
		m_CCharIdleState.InitIdleState();
		if(GetCharType() == ECharType.OPERATOR)
		{
			SetCharacterVisualMode(ECharVisualMode.NORMAL);
			CGUIHUD.RefreshOperatorButtons(false, true);
		}
	}
	
	/// <summary>
	/// Iterating a Transform visits only its direct children. Renderers tagged WalkArea or CharRing
	/// are left out, and the current weapon and its attachments are added after them.
	/// </summary>
	private void StoreRenderedChildren()
	{
		foreach(Transform child in transform) 
		{
			if(child.renderer != null && child.tag != "WalkArea" && child.tag != "CharRing") {
				AddToRenderedChildren(child.gameObject);
			}
		}
		AddToRenderedChildren(GetCurrWeaponGO());
		
		List<GameObject> weaponGOAttachments = m_CCharWeaponManager.GetWeaponGOAttachments();
		foreach(GameObject go in weaponGOAttachments) {
			AddToRenderedChildren(go);
		}
	}
	
	public void AddToRenderedChildren(GameObject go)
	{
		if(m_RenderedChildren.Contains(go) == false) m_RenderedChildren.Add(go);
	}
	
	public void RemoveFromRenderedChildren(GameObject go)
	{
		m_RenderedChildren.Remove(go);
	}
	
	/// <summary>
	/// Checks every collider in the scene and keeps those whose parent character is this one. The
	/// collider on the object that holds CCharacter itself is skipped. Hit-zone components take
	/// priority over having a rigidbody, and colliders matching neither go into no list.
	/// </summary>
	private void FillColliderArrays()
	{
		Collider[] colliders = FindObjectsOfType(typeof(Collider)) as Collider[];
		
		foreach(Collider col in colliders) {
			CCharacter ccgo = CTools.GetGOParentCharacter(col.gameObject);
			if(ccgo != this) continue;
			
			if(col.gameObject.GetComponent<CCharacter>() != null) continue;
			
			if(col.gameObject.GetComponent<CCharBodyTarget>() != null
				|| col.gameObject.GetComponent<CBodyPartCollider>() != null) {
				m_HitZoneBasedColliders.Add(col);
			}else if(col.gameObject.GetComponent<Rigidbody>() != null) {
				m_RagdolBasedColliders.Add(col);
			}
		}
	}
	
	/// <summary>
	/// Instantiates the body target prefab, parents it to the head or spine bone with a fixed local
	/// offset, sets its type and registers it. Only HEAD and CHEST are handled. Any other type
	/// returns before parenting or registering.
	/// </summary>
	public void CreateBodyTarget(ECharBodyTargetTypes type)
	{
		GameObject newGO = Instantiate(Resources.Load("Prefabs/Characters/BodyTarget")) as GameObject;
		GameObject parentGO = null;
		Vector3 localPos = Vector3.zero;
		
		newGO.name = "BodyTarget(" + type + ") - " + gameObject.name;
		
		switch(type) {
			case ECharBodyTargetTypes.HEAD : {
				parentGO = transform.Find("Hips/Spine/Spine1/Spine2/Neck/Head").gameObject;
				localPos = new Vector3(0.0f, 0.1f, 0.0f);
				break;	
			}
			case ECharBodyTargetTypes.CHEST : {
				parentGO = transform.Find("Hips/Spine/Spine1/Spine2").gameObject;
				localPos = new Vector3(-0.013f, 0.098f, 0.093f);
				break;	
			}
			default: return;
		}
		
		newGO.transform.parent = parentGO.transform;
		newGO.transform.localPosition = localPos;
		
		CCharBodyTarget bt = newGO.GetComponent<CCharBodyTarget>();
		bt.m_TargetType = type;
		
		m_BodyTargets.Add(bt);
	}
	
	public void AddBodyTarget(CCharBodyTarget go)
	{
		m_BodyTargets.Add(go);
	}
	
	public void ToggleGodMode(bool state)
	{
		// In non-debug builds the request is ignored and the flag keeps its value.
		if(UnityEngine.Debug.isDebugBuild == false) return;
		m_IsInvincible = state;
	}
	
	public bool GodModeActive()
	{
		return m_IsInvincible;
	}
	
	public Vector3 GetBodyTargetPosition(ECharBodyTargetTypes type)
	{
		 return GetBodyTarget(type).transform.position;
	}
	
	/// <summary>
	/// Returns the first target of the given type, or null when there is none.
	/// </summary>
	public GameObject GetBodyTarget(ECharBodyTargetTypes type)
	{
		foreach(CCharBodyTarget target in m_BodyTargets) {
			if(target.m_TargetType == type) return target.gameObject;
		}
		
		return null;
	}
	
	/* Called by CRocketBullet
	 * everytime a rocket bullet hits a char 
	 */
   	public void Hit(int dmg, GameObject attacker, float delay, Vector3 direction, bool isCrit = false, EHitDamageType dmgType = EHitDamageType.NOT_DEF)
	{
		// Delays the hit by the given seconds through HitDelayed, which then calls the bool
		// overload. Its return value is not passed back.
		StartCoroutine(HitDelayed(dmg, attacker, delay, direction, isCrit, dmgType));
	}
	
	private IEnumerator HitDelayed(int dmg, GameObject attacker, float delay, Vector3 direction, bool isCrit, EHitDamageType dmgType)
	{
		 yield return new WaitForSeconds(delay);
		 Hit(dmg, attacker, direction, isCrit, dmgType);
	}
	
	/* Called by CChestBodyPartCollider
	 * everytime a chest collider is hit
	 */
	public bool Hit(int dmg, GameObject attacker, Vector3 direction, bool isCrit = false, EHitDamageType dmgType = EHitDamageType.NOT_DEF)
	{
		if(GetCharState() == ECharStates.DEAD || GetCharState() == ECharStates.INCAPACITATED || GetCharState() == ECharStates.SLEEPING) {
			return false;
		}
		
		ECharType charType = m_CCharData.GetCharType();
		// In the tutorial before stage 5, operators take zero damage, but the hit still plays a
		// sound and the hit jerk.
		if(GetCharType() == ECharType.OPERATOR && CTutorial.IsActive() && CTutorial.GetCurrTutorialStage() < 5) {
			dmg = 0;
		}
		
		// Damage numbers fly out only for non-zero damage, with a crit label when isCrit is set.
		if(dmg != 0) {
			if (isCrit)	{
	        	CGUIFlyOutText.CreateFlyOutText(this, string.Empty + dmg + " (" + CText.GetText("INGAME_CRIT_HIT") + ")", CGUIFlyOutText.EFlyOutTextType.DAMAGE_DEALT_CRIT, 1.0f);
			}else {
				CGUIFlyOutText.CreateFlyOutText(this, string.Empty + dmg, CGUIFlyOutText.EFlyOutTextType.DAMAGE_DEALT, 1.0f);
			}
		}
		
		// AdjustHP returning false is treated as death, and the jerk animation plays only for
		// survivors.
		bool isDead = !m_CCharData.AdjustHP(-dmg);
		if(isDead == false) GetAnimationComponent().ShowHitJerk(direction);
		
		// Random.Range(1,4) gives a speech variant from 1 to 3 for this operator's name. Other
		// characters play the generic hit sound.
		if(charType == ECharType.OPERATOR) CSpeech.PlaySpeech("ingame_talk_hit_" + Random.Range(1,4) + "_" + CCharacterManager.GetNameForGO(gameObject, true), null, 0.4f);
		else CGameSounds.PlayGameSound(EGameSounds.CHAR_HIT, gameObject);
		
		// character is dead
		if(isDead) {
			// A dead terrorist gets a DEAD action that may interrupt the current action, and is
			// cleared as the selected enemy.
			if(charType == ECharType.TERRORIST) {
				if(m_CharActionInterrupted) { 
					m_CCharMovement.StopChar(true);
				}
				TCharAction ca = new TCharAction();
				ca.Action = ECharActions.DEAD;
				ca.CanInterruptCurrAction = true;
				m_CCharActionManager.InitAction(ca);
				
				// disables radar anim
				if(CCharacterManager.GetSelectedEnemy() == this) CCharacterManager.SetSelectedEnemy(null);
				
				// Ok that might hapen at the same time
				if(charType == ECharType.OPERATOR) CCharacterManager.GetActiveOperatorsCount();
				
				// achivment stuff
				if(attacker && attacker.GetComponent<CCharacter>().GetCharType() == ECharType.OPERATOR) {
					// Kill achievements need an operator as attacker and a damage type other than
					// mortar shell or NOT_DEF.
					if(dmgType != EHitDamageType.MORTAR_SHELL && dmgType != EHitDamageType.NOT_DEF) { // mines has separate achivment
						CAchievements.AchievementEventActivated(CAchievements.EAchievement.KILLER);
						CAchievements.AchievementEventActivated(CAchievements.EAchievement.MASTER_KILLER);
						CAchievements.AchievementEventActivated(CAchievements.EAchievement.UBER_MASTER_KILLER);	
					}
				}
				
				// Counts the kill in the stats for shot, grenade, mine and knife. Other damage
				// types add no stat.
				switch(dmgType) {
					case EHitDamageType.SHOT : { CStats.AdjValue(EStats.OPERATORS_ENEMIES_KILLED_SHOT, 1); break; }
					case EHitDamageType.GRENADE_EXPLOSION : {
						CStats.AdjValue(EStats.OPERATORS_ENEMIES_KILLED_GRENADE, 1);
						break;
					}
					case EHitDamageType.MINE_EXPLOSION : {
						CStats.AdjValue(EStats.OPERATORS_ENEMIES_KILLED_MINE, 1);
						// achivment stuff
						if(attacker && attacker.GetComponent<CCharacter>().GetCharType() == ECharType.OPERATOR) {
							CAchievements.AchievementEventActivated(CAchievements.EAchievement.MINE_KILL);
						}
						break;
					}
					case EHitDamageType.CLOSE_COMBAT : {
						CStats.AdjValue(EStats.OPERATORS_ENEMIES_KILLED_KNIFE, 1);
						
						// achivment stuff
						if(attacker && attacker.GetComponent<CCharacter>().GetCharType() == ECharType.OPERATOR) {
							CAchievements.AchievementEventActivated(CAchievements.EAchievement.ASSASSIN);
							CAchievements.AchievementEventActivated(CAchievements.EAchievement.MASTER_ASSASSIN);
						}
						break;
					}
				}
			}else{ // operator
				// Operators are not killed: they enter the INCAPACITATED state, and a matching
				// action is queued that may interrupt the current one.
				m_CCharStateManager.InitState(ECharStates.INCAPACITATED);
				
				TCharAction ca = new TCharAction();
				ca.Action = ECharActions.INCAPACITATED;
				ca.CanInterruptCurrAction = true;
				m_CCharActionManager.InitAction(ca);
			}
			
		}else if(charType == ECharType.OPERATOR){
			// A surviving operator's HUD button shows a hit effect.
			CGUIHUD.ShowOperatorButtonHitEffect(CCharacterManager.GetOperatorIdxForGO(gameObject));
		}
		
		return isDead;
	}
	
	public void SetTerminalHitInfo(Rigidbody rb_hit, Vector3 hit_direction, float force){
		m_TerminalHitRBHit = rb_hit;
		m_TerminalHitDir = hit_direction;
		m_TerminalHitForce = force;
	}
	
	public void GetTerminalHitInfo(out Rigidbody rb_hit, out Vector3 hit_direction, out float force){
		rb_hit = m_TerminalHitRBHit;
		hit_direction = m_TerminalHitDir;
		force = m_TerminalHitForce;
	}
	/**************************
	* getter and setters
	**************************/
	public Transform GetTransform()
	{
		return m_Transform;
	}
	
	public GameObject GetHead()
	{
		return m_Head;
	}
	
	public GameObject GetHelm() {
		return m_Helm;
	}
	
	public GameObject GetHeadBone()
	{
		return m_HeadBone;
	}
	
	public GameObject GetSpineBone()
	{
		return m_SpineBone;
	}
	
	public Vector3 GetHeadBonePosition()
	{
		return m_HeadBoneTransform.position;
	}

	public Vector3 GetSpineBonePosition()
	{
		return m_SpineBoneTransform.position;
	}
	
	/// <summary>
	/// Does nothing when the body or head is missing. Otherwise it toggles the body, head, helmet,
	/// shadow, weapon and attachment renderers along with the animation component.
	/// </summary>
	public void ToggleCharVisibility(bool visible)
	{
		if(m_Body == null || m_Head == null) return;
		m_Body.renderer.enabled = visible;
		m_Head.renderer.enabled = visible;
		if(m_Helm) m_Helm.renderer.enabled = visible;
		animation.enabled = visible;
		if(m_BlobShadow != null) m_BlobShadow.renderer.enabled = visible;
		
		GetCurrWeaponGO().renderer.enabled = visible;
		foreach(GameObject go in GetCurrWeaponGOAttachments()) {
			go.renderer.enabled = visible;
		}
	}
	
	/// <summary>
	/// The field is nulled so that ToggleCharVisibility skips the shadow afterwards.
	/// </summary>
	public void DestroyBlobShadow()
	{
		Destroy(m_BlobShadow);
		m_BlobShadow = null;
	}
	
	public ECharType GetCharType()
	{
		return m_CCharData.GetCharType();
	}
	
	private void SetOperatorFaces()
	{
		m_OperatorIdx = CCharacterManager.GetOperatorIdxForGO(gameObject);
		if(m_OperatorIdx != -1) {
			SetHeadTexture(m_OperatorIdx);
		}
	}
	
	/// <summary>
	/// Only direct children named SoldierHead are changed. Operator indices 0 to 3 each load a
	/// fixed head material from Resources, and any other index leaves the material as it is.
	/// </summary>
	public void SetHeadTexture(int operator_idx) {
		string renderMat = "none";
		foreach (Transform child in this.transform)
		{
        	if (child.gameObject.name == "SoldierHead") {			
				switch(operator_idx){
					case 0:
						renderMat = "Armafinity_Marco";
						break;
					case 1:
						renderMat = "Armafinity_Ian";
						break;
					case 2:
						renderMat = "Armafinity_Derek";
						break;
					case 3:
                        renderMat = "Armafinity_Stanley";
						break;
				}
				if(renderMat != "none"){
					child.gameObject.renderer.material = Resources.Load("Prefabs/Characters/Materials/" + renderMat, typeof(Material)) as Material; 
				}
			}
		}
	}
	
	public void AddRigidBodyComponent()
	{
		if(this.gameObject.GetComponent<Rigidbody>() == null) {
			Rigidbody rigidBod = this.gameObject.AddComponent<Rigidbody>();
			rigidBod.useGravity = false;
			rigidBod.isKinematic = true;
		}
	}
	
	/// <summary>
	/// Sets isTrigger on the capsule collider of every operator and terrorist in the manager's
	/// lists.
	/// </summary>
	public static void ToggleCharsCapsuleIsTrigger(bool enable)
	{
		List<CCharacter> chars = CCharacterManager.GetOperatorsList();
		foreach(CCharacter chr in chars) {
			chr.gameObject.GetComponent<CapsuleCollider>().isTrigger = enable;
		}
		List<CCharacter> terrs = CCharacterManager.GetTerroristsList();
		foreach(CCharacter chr in terrs) {
			chr.gameObject.GetComponent<CapsuleCollider>().isTrigger = enable;
		}
	}
	
	/// <summary>
	/// Visibility is judged by the body renderer alone.
	/// </summary>
	public bool GetCharVisibility()
	{
		return m_Body.renderer.enabled;
	}
	
	public GameObject GetCurrWeaponGO()
	{
		return m_CCharWeaponManager.GetWeaponGO();
	}
	
	public List<GameObject> GetCurrWeaponGOAttachments()
	{
		return m_CCharWeaponManager.GetWeaponGOAttachments();
	}
	
	public ECharStates GetCurrState()
	{
		return m_CCharStateManager.GetCharState();
	}
	
	public ECharStates GetCharState()
	{
		return m_CCharStateManager.GetCharState();
	}
	
	/// <summary>
	/// Unlike EnableCharSelectCollider, this tolerates a missing capsule collider.
	/// </summary>
	public void ToggleCharCollision(bool enable)
	{
		CapsuleCollider col = this.gameObject.GetComponent<CapsuleCollider>();
		if(col != null) col.enabled = enable;
	}
	
	public void EnableCharSelectCollider(bool enable)
	{
		CapsuleCollider col = this.gameObject.GetComponent<CapsuleCollider>();
		col.enabled = enable;
	}
	
	/// <summary>
	/// Switches only the components listed here. Talk, skills, inventory and the action components
	/// keep their state.
	/// </summary>
	public void EnableCharScripts(bool enable)
	{
		m_CCharAnimation.enabled = enable;
		m_CCharData.enabled = enable;
		m_CCharAI.enabled = enable;
		m_CCharMovement.enabled = enable;
		m_CCharPatrolling.enabled = enable;
		m_CCharStateManager.enabled = enable;
		m_CCharWeaponManager.enabled = enable;
		m_NavMeshAgent.enabled = enable;
	}
	
	/// <summary>
	/// An incapacitated operator first gets a zero-AP return-from-incapacitated action. Morphine
	/// then sets AP to 1 before HP is added, and in the Scene_0_0 tutorial the heal completes an
	/// objective and advances the tutorial step.
	/// </summary>
	public void HealOperator(int addHP, bool usingMorphine = false)
	{
		if(GetCurrState() == ECharStates.INCAPACITATED) {
			TCharAction ca = new TCharAction();
			ca.Action = ECharActions.RETURN_FROM_INCAPACITATED;
			ca.APCost = 0;
			GetActionManagerComponent().InitAction(ca);
		}
		
		if(usingMorphine) {
			GetCharDataComponent().SetAP(1);
		}
		GetCharDataComponent().AdjustHP(addHP);
		
		// tutorial
		if(Application.loadedLevelName.Contains("Scene_0_0") && CTutorial.IsActive()) {
			CGameEvents.ProcessGameEvents(EGameEvent.OBJECTIVE_COMPLETED, "Obj_HealMarco");
			CGameEvents.ProcessGameEvents(EGameEvent.SHOW_DIALOG, "Dlg_Tut6");
			CTutorial.NextTutorialStep();
		}
	}
	
	/// <summary>
	/// Enables the ragdoll colliders and stops the NavMeshAgent from driving the position and
	/// rotation before switching the ragdoll on. The root rigidbody stays kinematic while the limbs
	/// move.
	/// </summary>
	public void TurnToRagdoll()
	{
		NavMeshAgent agent = gameObject.GetComponent<NavMeshAgent>();
		
		CCharacterManager.ToggleCharColliders(this, true);
		
		agent.updateRotation = false;
		agent.updatePosition = false;
		CRagdollCreator.ToggleRagdoll(gameObject, true);
		gameObject.GetComponent<Rigidbody>().isKinematic = true;
		
		// disable rigid bodies after 3 seconds, to remove bugs
		StartCoroutine(DisableRigidBodyCor());
	}
	
	private IEnumerator DisableRigidBodyCor()
	{
		yield return new WaitForSeconds(3.0f);
		CRagdollCreator.ToggleRagdoll(gameObject, false);
	}
	
	/// <summary>
	/// Also tells the manager to give the normal visual mode to characters under that roof.
	/// </summary>
	public void SetHasHiddenRoof(GameObject roofGO)
	{
		m_SetHasHiddenRoof = roofGO;
		
		CCharacterManager.SetNormalVisModeToCharsUnderRoof(roofGO);
	}
	
	public bool GetHasHiddenRoof()
	{
		return m_SetHasHiddenRoof != null;
	}
	
	public GameObject GetHiddenRoof()
	{
		return m_SetHasHiddenRoof;
	}
	
	public void SetHealingZone(GameObject healingzone){
		m_HealingZone = healingzone;
	}
	
	public void RemoveHealingZone(){
		if(m_HealingZone != null){
			m_HealingZone.GetComponent<CTriggerZone>().Remove();
			m_HealingZone = null;
		}
	}
	
	public void HideDeadBodyTimer()
	{
		StartCoroutine(HideDeadBodyCor());
	}
	
	/// <summary>
	/// Counts down once per second from m_DeadBodyRemainsTime. The first time looting is seen, the
	/// remainder is raised to at least 5 seconds: looted at 2 seconds left gives 5 more, while
	/// looted at 20 seconds left changes nothing. It then waits until the body is off screen and
	/// hides it only if the character is still dead.
	/// </summary>
	public IEnumerator HideDeadBodyCor()
	{
		float time_to_stay_looted = 5.0f;
		float remaining_time = m_DeadBodyRemainsTime;
		bool loot_time_applied = false;
		
		while(remaining_time > 0.0f){
			yield return new WaitForSeconds(1.0f);
			remaining_time--;
			if(m_HasBeenLooted && loot_time_applied == false){
				loot_time_applied = true;
				if(remaining_time < time_to_stay_looted) remaining_time = time_to_stay_looted;
			}
		}
		while(m_Body.renderer.isVisible == true){
			yield return new WaitForFixedUpdate();
		}
		if(GetCharState() == ECharStates.DEAD){
			ToggleCharVisibility(false);
		}
	}
	
	public void ToggleRagdollBasedColliders(bool state)
	{
		foreach(Collider col in m_RagdolBasedColliders) {
			col.enabled = state;
		}
	}
	
	public void ToggleHitZoneBasedColliders(bool state)
	{
		foreach(Collider col in m_HitZoneBasedColliders) {
			col.enabled = state;
		}
	}
	
	public static void AdjustAllCharCapsules()
	{
		List<CCharacter> chars = CCharacterManager.GetOperatorsList();
		foreach(CCharacter chr in chars) {
			chr.AdjustCharCapsule();
		}
		List<CCharacter> terrs = CCharacterManager.GetTerroristsList();
		foreach(CCharacter chr in terrs) {
			chr.AdjustCharCapsule();
		}
	}
	
	/// <summary>
	/// A globally active destination ghost takes priority over stance. The three capsule sizes give
	/// ghost height 0.7, standing height 2.14 and crouched height 1.6.
	/// </summary>
	public void AdjustCharCapsule()
	{
		CapsuleCollider capsule = this.gameObject.GetComponent<CapsuleCollider>();
		if(CCharDestGhost.GhostActive()) {
			capsule.height = 0.7f;
			capsule.center = new Vector3(0.0f, 0.0f, 0.05f);
		}else if(m_CCharMovement.IsStanding()) {
			capsule.height = 2.14f;
			capsule.center = new Vector3(0.0f, 0.81f, 0.05f);
		}else{
			capsule.height = 1.6f;
			capsule.center = new Vector3(0.0f, 0.43f, 0.05f);	
		}
	}
	
	public ECharVisualMode GetCurrenCharVisMode()
	{
		return m_CurrentVisualMode;
	}
	
	public ECharVisualMode GetPrevCharVisMode()
	{
		return m_PrevVisualMode;
	}
	
	/// <summary>
	/// Sets the global condition ActCharCanReload to true only when the current ammo is below the
	/// maximum.
	/// </summary>
	public void RefreshCharConditions()
	{
		if(m_CCharWeaponManager.GetAmmoCount() < m_CCharWeaponManager.GetAmmoMaxCount()) {
			CConditions.Set("ActCharCanReload", true);
		}else{
			CConditions.Set("ActCharCanReload", false);
		}
	}
	
	public static void ResetAllForcedVisModes()
	{
		foreach(CCharacter chr in CCharacterManager.GetOperatorsList()) {
			chr.ResetForcedVisMode();
		}
		
		foreach( CCharacter chr in CCharacterManager.GetTerroristsList()) {
			chr.ResetForcedVisMode();
		}
	}
	
	/// <summary>
	/// Clears the override and reapplies the mode last requested without force.
	/// </summary>
	public void ResetForcedVisMode() { // overridden by UI HITs
		m_ForcedVisMode = ECharVisualMode.NONE;
		SetCharacterVisualMode(m_UnforcedVisMode);
	}
	
	public ECharVisualMode GetForcedVisMode()
	{
		return m_ForcedVisMode;	
	}

	/// <summary>
	/// With forced set, the first override saves the current mode as the unforced one, and
	/// repeating the same forced mode returns early. Without force, the mode is only remembered
	/// while an override is active. For example: NORMAL, then forced GHOST shows GHOST; an unforced
	/// INVISIBLE changes nothing on screen; ResetForcedVisMode then applies INVISIBLE.
	/// </summary>
	public void SetCharacterVisualMode(ECharVisualMode mode, bool forced = false) // overriding forcedvismode param
	{		
		// Cutscene mode turns every requested mode into INVISIBLE, forced or not.
		if( CCutscenesManager.IsCutsceneModeActive() ) {
			mode = ECharVisualMode.INVISIBLE;
		}
		
		if(forced) {
			if(m_ForcedVisMode == mode) return;
			
			if(m_ForcedVisMode == ECharVisualMode.NONE) m_UnforcedVisMode = m_CurrentVisualMode;
			m_ForcedVisMode = mode;
		}else{
			m_UnforcedVisMode = mode;
			if(m_ForcedVisMode != ECharVisualMode.NONE) return;
		}
		
		// A dead character can only be switched to INVISIBLE.
		if(GetCharState() == ECharStates.DEAD && mode != ECharVisualMode.INVISIBLE) return;
		
		if(m_CurrentVisualMode == mode) return;
		
		m_PrevVisualMode = m_CurrentVisualMode;
		m_CurrentVisualMode = mode;
		
		ChangeCharacterVisualMode(mode);
	}
	
	/// <summary>
	/// Stores the default materials the first time it runs. It stops any running fade, then sets
	/// the layer and material of each rendered child for the new mode. Dead or sleeping characters
	/// only accept INVISIBLE here.
	/// </summary>
	private void ChangeCharacterVisualMode(ECharVisualMode mode)
	{
		if(m_ChildGOMatsStored == false) {
			StoreBodyPartMaterials();
		}
		
		if(GetCharState() == ECharStates.DEAD || GetCharState() == ECharStates.SLEEPING) {
			if(mode != ECharVisualMode.INVISIBLE) return;
		}
		
		// Stopping by name works because the fade is started by name below. It keeps an old fade
		// from lowering alpha on the new materials.
		StopCoroutine("FadeOutGhostOverlay");
		
		int layer = 0;
		if(mode == ECharVisualMode.GHOST){
			layer = LayerMask.NameToLayer("GhostOverlay");
		}else{
			layer = LayerMask.NameToLayer("Character");
		}
		
		foreach(GameObject child in m_RenderedChildren)
		{
			if(child && child.GetComponent<CCharRing>() != null) continue; // skip the char ring!
			if(child) {
				child.layer = layer;
				switch(mode)
				{
					case ECharVisualMode.GHOST:
						gameObject.animation.enabled = true;
						// Each GHOST switch instantiates a new overlay material per child, chosen
						// by operator or terrorist type. The blob shadow stays hidden.
						if(GetCharType() == ECharType.OPERATOR) child.renderer.material = Instantiate(Resources.Load("Materials/CharGhosOverlayOperator")) as Material;
						else child.renderer.material = Instantiate(Resources.Load("Materials/CharGhosOverlayTerrorist")) as Material;
						
						if(child.name == "BlobShadow"){
							child.renderer.enabled = false;
						}else{
							child.renderer.enabled = true;
						}
					break;
					case ECharVisualMode.NORMAL:
						if(GetCharState() != ECharStates.DEAD) gameObject.animation.enabled = true;
						Material mat;
						// Restores the material saved by StoreBodyPartMaterials for this child.
						// The dead check keeps a dead body's animation off.
						m_BodyPartDefMaterials.TryGetValue(child.gameObject, out mat);
						child.renderer.material = mat;
						child.renderer.enabled = true;
					break;
					case ECharVisualMode.INVISIBLE:
						// The fade is used only when leaving GHOST, when invisible characters are
						// not shown in a debug build, and after the level has run more than 3
						// seconds. Otherwise the child is hidden at once, or gets the debug
						// overlay.
						if(m_PrevVisualMode == ECharVisualMode.GHOST && (CLevelInit.ShowInvisibleChars() == false || UnityEngine.Debug.isDebugBuild == false) && CLevelInit.GetLevelRunTime() > 3.0f) {
							StartCoroutine("FadeOutGhostOverlay");
						}else{
							if(CLevelInit.ShowInvisibleChars() && UnityEngine.Debug.isDebugBuild) {
								child.renderer.material = Instantiate(Resources.Load("Materials/CharGhosOverlayTerrDebug")) as Material;	
							}else {
								child.renderer.enabled = false;
								gameObject.animation.enabled = false;
							}
						}
					break;
				}
			}
			
			m_CCharMovement.UpdateAgentSpeed();
			m_CCharRing.Refresh(false, false);
		}
	}
	
	/// <summary>
	/// Lowers material alpha by the frame time from 1, so the fade takes about one second. It then
	/// disables the renderers and animation and refreshes the ring.
	/// </summary>
	private IEnumerator FadeOutGhostOverlay()
	{
		Color color = Color.white;
		float alpha = 1.0f;
		while(alpha > 0.0f){
			alpha -= Time.deltaTime;
			foreach(GameObject child in m_RenderedChildren) {
				if(child){
					color = child.renderer.material.color;
					color.a = alpha;
					child.renderer.material.color = color;			
				}
			}
			yield return 0;
		}
		foreach(GameObject child in m_RenderedChildren) {
			if(child){
				child.renderer.enabled = false;
			}
		}
		
		gameObject.animation.enabled = false;
		
		m_CCharRing.Refresh(false, false);
	}
	
	public Vector3 GetChestPos()
	{
		return (this.transform.Find("Hips/Spine/Spine1")).position;
	}
	
	/* from middle of chest for emphasis */
	public Rigidbody GetChestRigidBody()
	{
		return this.transform.Find("Hips/Spine/Spine1").gameObject.GetComponent<Rigidbody>();
	}
	
	public Vector3 GetCurrHandPos(bool get_right_hand)
	{
		if(get_right_hand) return m_RightHandTransform.position;
		return m_LeftHandTransform.position;
	}
	
	/// <summary>
	/// Off in non-playable levels. In playable levels it is on when enhanced graphics mode is off,
	/// or on the PS3 platform. In both cases it is placed 0.06 above the root.
	/// </summary>
	public void ToggleBlobShadow()
	{
		// blobshadow is disabled in debug level
		if(CLevelInit.IsPlayableLvl() == false) {
			m_BlobShadow.SetActive(false);
		}else {
			m_BlobShadow.SetActive(!CLevelInit.IsEnhGFXModeEnabled() || Application.platform == RuntimePlatform.PS3);
		}
		m_BlobShadow.transform.localPosition = new Vector3(0.0f, 0.06f , 0.0f);
	}
	
	/// <summary>
	/// Default material for each rendered object, read back by the NORMAL visual mode. Filled on
	/// the first visual-mode change.
	/// </summary>
	private Dictionary<GameObject, Material> m_BodyPartDefMaterials = new Dictionary<GameObject, Material>();
	private bool m_ChildGOMatsStored = false;
	/// <summary>
	/// Rebuilds the map from the direct children with renderers, the current weapon and any weapon
	/// attachments that have a renderer. Entries for objects already present are not replaced.
	/// </summary>
	public void StoreBodyPartMaterials()
	{
		m_BodyPartDefMaterials.Clear();
		
		foreach(Transform child in transform) 
		{
			if(child.renderer != null && m_BodyPartDefMaterials.ContainsKey(child.gameObject) == false) {
				m_BodyPartDefMaterials.Add(child.gameObject, child.renderer.material);
			}
		}
		
		if(m_BodyPartDefMaterials.ContainsKey(GetCurrWeaponGO()) == false) {
			m_BodyPartDefMaterials.Add(GetCurrWeaponGO(), GetCurrWeaponGO().renderer.material);
		}
		
		List<GameObject> weaponGOAttachments = m_CCharWeaponManager.GetWeaponGOAttachments();
		foreach(GameObject go in weaponGOAttachments) {
			if(go.renderer && m_BodyPartDefMaterials.ContainsKey(go) == false) {
				m_BodyPartDefMaterials.Add(go, go.renderer.material);
			}
		}
	
		m_ChildGOMatsStored = true;
	}
	
	/// <summary>
	/// Swaps each stored material's shader for the one mapped to its shader name. Shaders missing
	/// from the map stay as they are.
	/// </summary>
	public void SwitchStoredBodyPartsShaders(Dictionary<string, Shader> fowEquivalents)
	{
		foreach(KeyValuePair<GameObject, Material> go in m_BodyPartDefMaterials) {
			if(fowEquivalents.ContainsKey(go.Value.shader.name)) {
				go.Value.shader = fowEquivalents[go.Value.shader.name];	
			}
		}
	}
	
	public float GetDistToSelEnemy()
	{
		return Vector3.Distance(CCharacterManager.GetSelectedEnemyTrans().position, m_Transform.position);	
	}
	
	/// <summary>
	/// Objects this character has hidden. SetHiddingGosFromLoad can add to it without the duplicate
	/// check that AddGOsHiddenByMe applies.
	/// </summary>
	private List<GameObject> m_GOsHiddenByMe = new List<GameObject>();
	public void AddGOsHiddenByMe(GameObject go)
	{
		if(m_GOsHiddenByMe.Contains(go)) return;
		m_GOsHiddenByMe.Add(go);
	}
	
	public void RemoveGOsHiddenByMe(GameObject go)
	{
		m_GOsHiddenByMe.Remove(go);
	}
	
	public void ReHideHiddenByMe()
	{
		foreach(GameObject go in m_GOsHiddenByMe) {
			go.SetActive(false);
		}
	}
	
	public string GetCharacterTypeScreenName()
	{
		return m_CCharVisAdjust.GetCharTypeScreenName();
	}
	
	/// <summary>
	/// Searches only the operators and returns the first one other than char_to_ignore that lists
	/// the object. Returns null otherwise.
	/// </summary>
	public static CCharacter IsGOHiddenByAnyChar(GameObject go, CCharacter char_to_ignore = null)
	{
		foreach(CCharacter chr in CCharacterManager.GetOperatorsList()) {
			if(chr.m_GOsHiddenByMe.Contains(go) && chr != char_to_ignore) return chr;
		}
		return null;
	}
	
	public static void ShowGOsHiddenByChar(bool show, CCharacter chr)
	{
		foreach(GameObject go in chr.m_GOsHiddenByMe) {
			go.SetActive(show);
		}
	}
	
	/// <summary>
	/// Adds and initialises the vision visual once, when show is true and none exists. A false
	/// value changes nothing here.
	/// </summary>
	public void ShowCharVision(bool show)
	{
		CCharVisionVisual visuals = gameObject.GetComponent<CCharVisionVisual>();
		if(show) {
			if(visuals == null) {
				gameObject.AddComponent<CCharVisionVisual>().Init();
			}
		}
	}
	
	public void SetCanKnifeKillSelEnemyFlag()
	{
	}
	
	// for sneak into enemy base
	void OnDrawGizmosSelected()
	{
		// Editor preview for terrorists with a positive radius: a translucent sphere for the
		// radius and, at each candidate spot, a marker, a box and a red line along the spot's
		// forward direction.
		if(m_UseRandomStartPosDist > 0.0f && tag == "CharacterTerrorist") {	
			List<CCharWalkSpot> possibleSpots = GetPossibleStatSpots(this);
			
			Gizmos.color = new Color(0.0f, 0.75f, 0.0f, 0.1f);
			Gizmos.DrawSphere(gameObject.transform.position, m_UseRandomStartPosDist);
			
			Gizmos.color = Color.white;
			foreach(CCharWalkSpot ccws in possibleSpots) {
				Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.2f);
				Gizmos.DrawIcon(ccws.transform.position + new Vector3(0.0f ,1.0f, 0.0f), "targer_red.png", true);
				Gizmos.DrawCube(ccws.transform.position + new Vector3(0.0f ,1.0f, 0.0f), new Vector3(0.5f ,1.8f, 0.5f));
				Gizmos.color = Color.red;
				Gizmos.DrawLine(ccws.transform.position + new Vector3(0.0f ,0.75f, 0.0f), (ccws.transform.position + new Vector3(0.0f ,0.75f, 0.0f)) + (ccws.transform.forward * 1.0f));
			}
		}
	}
	
	public ECharStates GetForcedInitState()
	{
		return m_ForceInitState;
	}
	
	/// <summary>
	/// Stores a state that Start applies after the default initial state.
	/// </summary>
	public void ForceStateAfterInit(ECharStates forcedInitState)
	{
		m_ForceInitState = forcedInitState;	
	}
	
	// this happen at start only and affects char init state when level starts!
	public void SetForcedState(ECharStates forcedInitState)
	{
		// A forced DEAD hides the character and removes its shadow, agent and colliders, then
		// removes it from the global visibility and terrorist lists. States other than the four
		// handled ones only clear the stored request.
		if(forcedInitState == ECharStates.DEAD) {
			// must be removed before start of level!
			SetCharacterVisualMode(ECharVisualMode.INVISIBLE, false);
			DestroyBlobShadow();
			m_CCharStateManager.InitState(ECharStates.DEAD);
			gameObject.GetComponent<NavMeshAgent>().enabled = false;
			CCharacterManager.ToggleCharColliders(this, false);
			collider.enabled = false;
			CCharacterManager.RemoveTerroristFromGlobVis(this);
			CCharacterManager.RemoveTerroristFromCharList(this);
			CCharacterManager.RefreshTerroristList();
		}else if(forcedInitState == ECharStates.SLEEPING) {
			SetCharacterVisualMode(ECharVisualMode.INVISIBLE, false);
			m_CCharStateManager.InitState(ECharStates.SLEEPING);
		}else if(forcedInitState == ECharStates.IDLE) {
			m_CCharStateManager.InitState(ECharStates.IDLE);
			m_CCharIdleState.InitIdleState();
		}else if(forcedInitState == ECharStates.INCAPACITATED) {
			m_CCharActionManager.CreateAndInitAction(ECharActions.INCAPACITATED, ECharActions.NOTDEF, 0, null, Vector3.zero, 0.0f);
		}
	
		m_ForceInitState = ECharStates.NOT_DEF;
	}
	
	/// <summary>
	/// Clears every clip and copies each clip from the object at "_Characters/Operator1" under the
	/// same name.
	/// </summary>
	public void GetAnimationsFromMasterChar()
	{
		GameObject masterChar = GameObject.Find("_Characters/Operator1");
		
		foreach(AnimationState anim in animation) {
			gameObject.animation.RemoveClip(anim.name);
		}
		
		foreach(AnimationState anim in masterChar.animation) {
			gameObject.animation.AddClip(masterChar.animation[anim.name].clip, anim.name);
		}
	}
	
	// Char visualisation and fog of war stuff
	public FOWRevealer GetSelectionRevealer()
	{
		if (m_SelectionRevealer != null){
			return m_SelectionRevealer;
		}
		GameObject newSelectionRevealerGO = new GameObject(c_SelectionRevealerGOName);
		newSelectionRevealerGO.transform.position = transform.position + (1.7f * Vector3.up);
		newSelectionRevealerGO.transform.parent = transform;
		m_SelectionRevealer = newSelectionRevealerGO.AddComponent<FOWRevealer>();
		m_SelectionRevealer.range = new Vector2(2f,5f);
		m_SelectionRevealer.lineOfSightCheck = FOWSystem.LOSChecks.OnlyOnce;
		m_SelectionRevealer.isActive = false;
		return m_SelectionRevealer;
	}

	public void SetHiddingGosFromLoad(string objFullName)
	{
		// Looks the object up by its full scene name and adds nothing when it is not found.
		GameObject controlObject = GameObject.Find(objFullName);
		if(controlObject){
			m_GOsHiddenByMe.Add(controlObject);
		}
	}

	public void InitRagdollHideCheck()
	{
		StartCoroutine(RagdollHideCheck());
	}

	/// <summary>
	/// Samples the head bone every 0.25 seconds for up to 50 samples, about 12.5 seconds. It hides
	/// the body, heads, helmet and weapon once the head was still at two samples in a row and lies
	/// more than 5 units from where it started. For example, moved, then still (flag set), then
	/// still again gives the hide when far enough away.
	/// </summary>
	private IEnumerator RagdollHideCheck()
	{
		Vector3 initPos = m_HeadBoneTransform.position;
		Vector3 lastPos = initPos;
		bool positionAlreadyChanged = false;
		for(int i = 0; i < 50; i++){			
			yield return new WaitForSeconds(0.25f);
			if(m_HeadBoneTransform.position == lastPos && positionAlreadyChanged == true && Vector3.Distance(m_HeadBoneTransform.position, initPos) > 5.0f){
				if(m_Body)  m_Body.renderer.enabled = false;
				if(m_Head)  m_Head.renderer.enabled = false;
				if(m_Helm)  m_Helm.renderer.enabled = false;
				Transform headTr = transform.Find("Heads");
				
				if(headTr) headTr.gameObject.renderer.enabled = false;
				
				headTr = transform.Find("Heads_v2");
				
				if(headTr) headTr.gameObject.renderer.enabled = false;
				
				if(m_CCharWeaponManager.GetWeaponGO()) m_CCharWeaponManager.GetWeaponGO().renderer.enabled = false;
				break;
			}else{
				positionAlreadyChanged = (lastPos == m_HeadBoneTransform.position)? true: false;
				lastPos = m_HeadBoneTransform.position;
			}
		}
	}
	
	/* called from CCharActionManager - InitAction & KillCurrentAction
	 * methods if the action is supposed to be uninterrupted
	 */
	public void SetCharActionInterrupted(bool state)
	{
		// Pausing movement and animation goes together with the flag, so an interrupted action
		// freezes both.
		m_CharActionInterrupted = state;
		m_CCharMovement.PauseMovement(state);
		m_CCharAnimation.PauseAnimation(state);
	}
	
	/* Getters */
	public List<GameObject> GetGOsHiddenByChar()
	{
		return m_GOsHiddenByMe;
		
	}
	public bool GetCharActionInterrupted()
	{
		return m_CharActionInterrupted;
	}
	
	public GameObject GetBlobShadow()
	{
		return m_BlobShadow;
	}
	
	public static string GetHeadPath()
	{
		return s_HeadPath;
	}

	public void SetTurnsToSpawn(int turns)
	{
		m_TurnsToSpawn = turns;
	}

	public int GetTurnsToSpawn()
	{
		return m_TurnsToSpawn;
	}

	public bool IsAwareOfEnemy()
	{
		return m_CCharAI.IsAwareOfEnemy();
	}
	
	/* Method for external checks to agro terr pistol pickup code*/
	public void SetHasBeenLooted()
	{
		m_HasBeenLooted = true;
	}
	
	public bool GetHasBeenLooted()
	{
		return m_HasBeenLooted;
	}
	
	public bool IsFullyInited()
	{
		return m_CharIsFullyInited;
	}
	
	public int GetOperatorIdx()
	{
		return m_OperatorIdx;
	}
	
	/// <summary>
	/// Only clears the reference, so visibility and hide code skip the helmet. The object itself is
	/// not destroyed.
	/// </summary>
	public void NullHelmet()
	{
		m_Helm = null;	
	}
	
	public float GetInitCamDist()
    {
        return m_InitCamDist;
    }
	
	public float GetInitCamHorAngle()
	{
		return m_InitCamHorAngle;
	}
	
	/* Fast methods for comonly used checks */
	public bool StartsInSleepMode()
	{
		return m_StartInSleepMode;
	}
	
	public string GetSpawnGroupName()
	{
		return m_SpawnGroupName;
	}
	
	public bool HasHandgun()
	{
		return m_HasHandgun;
	}
	
	public void SetHasHandgun(bool hasHandGun)
	{
		m_HasHandgun = hasHandGun;
	}
	
	public void SetHasSpawned(bool hasSpawned)
	{
		// Start reads this to take a sleeping character back out of the spawner list.
		m_HasSpawned = hasSpawned;
	}
	
	public bool HasSpawned()
	{
		return m_HasSpawned;	
	}
}
