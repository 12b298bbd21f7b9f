using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CTriggerZone : MonoBehaviour
{
	public ETriggerStarterType	m_InitedBy;
	public bool				ActivatesWithNoActiveEnemies;
	public bool				m_UseOnce = true;
	public string[]			m_ActiveOnConditions;
	public CTransLevelData.ELevelMode m_ActiveInLevelmode;
	public EGameEvent[]		m_RunEventsOnInit;
	public string[]			m_RunEventsOnInitPar;
	public CMissionObjective[]	m_TiedToObjective;
	public bool				m_ShowObjectiveText;							// only used when m_TiedToObjective is set
	public float			m_EventDelay;
	public GameObject		m_GroupParent;
	/// <summary>
	/// Incremented only after all early returns in InitTriggerEntryActions, but decremented on
	/// every matching exit with no lower bound. It is not kept equal to m_CharsInsideList.Count.
	/// </summary>
	int						m_CharsInside			= 0;
	public bool				m_OnlyBeforeTeamIsDetected;
	public GameObject[]		m_ShowGOs;
	public GameObject[]		m_HideGOs;
	public GameObject[]		m_ShowGOsOnLeave;
	public GameObject[]		m_HideGOsOnLeave;
	public string			m_CutsceneName;
	public string[]			m_ConditionsToSetFalse;
	public string[]			m_ConditionsToSetTrue;
	public bool				m_StopCharOnEnter;
	public bool				m_QuickStateRefresh;							// for stopping caustics near doors
	public List <CCharacter> m_CharsInsideList = new List <CCharacter> ();
	bool					m_IsActive = true;
	float					m_CurrGizmoAlpha = 0.25f;
	int						m_ColliderType = -1;
	bool					m_CenterInEditorWindow;
	public bool				m_IsInsideHouse;
	GameObject				m_HidesRoofGO;
	public GameObject		m_ParentObject;									// if set then we don't spawn near m_ParentObject, but on m_ParentObject
	CCharacter				m_ParentCharacter;

	public bool				m_CreatePOI				= false;				// is this a point of interest, ie a place we have to move to or clear or etc. (used for showing off this zone on the datapad and in-game menu)
	public string			m_POIText;
	public bool				m_ShowAreaInDatapad		= false;				// to highlight it in the datapad.
	GameObject				m_AreaGO;
	CCharacter				m_WaitForCharStopChar;
	public GameObject		m_ValueStorage;
	public GameObject		m_PositionOverride;


	public static void		ResetStaticVars()
	{
		s_IgnoreTriggerEntriesEvents	= false;
	}


	/// <summary>
	/// Static, so one switch covers every zone; ResetStaticVars clears it.
	/// </summary>
	static bool		s_IgnoreTriggerEntriesEvents = false;

	/// <summary>
	/// Runs before any Start, so condition flags are reset before polling begins.
	/// </summary>
	void 	Awake()
	{
		m_CharsInsideList.Clear ();
		InitConditions ();
	}

	// Use this for initialization
	void 			Start()
	{
		// Deactivating the GameObject stops its triggers and coroutines in other level modes.
		if (m_ActiveInLevelmode != CTransLevelData.GetLevelMode ())
		{
			gameObject.SetActive (false);
			return;
		}

		// Only the first hidden object in which a "roof" object is found becomes this zone's roof;
		// it gets a CLevelRoof if it has none.
		for (int	i = 0; i < m_HideGOs.Length; ++i)
		{
			GameObject	roof_go	= CTools.GetGOContainText (m_HideGOs [i].gameObject, "roof", false);
			if (roof_go)
			{
				if (!m_HideGOs [i].gameObject.GetComponent <CLevelRoof> ())
					m_HideGOs [i].gameObject.AddComponent <CLevelRoof> ();
				m_HidesRoofGO	= roof_go;
				break;
			}
		}

		// generate either a cube or a sphere to display in datapad, depending on the collider attached to this go.
		if (m_ShowAreaInDatapad)
		{
			if (gameObject.GetComponent <BoxCollider> ())
			{
				m_AreaGO	= Instantiate (Resources.Load ("Prefabs/GUI/GUIDatapadZoneCube")) as GameObject;
				m_AreaGO.transform.localScale	= gameObject.transform.localScale;
			}
			else
			{
				m_AreaGO	= Instantiate (Resources.Load ("Prefabs/GUI/GUIDatapadZoneSphere")) as GameObject;
				// For example, a collider radius of 1 gives the datapad sphere a scale of 4.
				float	radius	= gameObject.GetComponent <SphereCollider> ().radius * 4.0f;
				m_AreaGO.transform.localScale	= Vector3.one * radius;
			}
			m_AreaGO.transform.rotation		= gameObject.transform.rotation;
			m_AreaGO.transform.parent		= gameObject.transform;
			m_AreaGO.transform.localPosition= Vector3.zero;

			CPS3ShaderSwitch.SwitchRendererShader (m_AreaGO);
		}

		// Forced so a collider set up as solid still acts as a zone.
		collider.isTrigger = true;

		if (m_ActiveOnConditions.Length > 0 && m_ActiveOnConditions [0] != string.Empty && m_ActiveOnConditions [0] != string.Empty)
			StartCoroutine (ConditionCheckLoop ());

		// if tied to an objective that shows its text, then mark this zone as a POI.
		if (m_TiedToObjective.Length > 0 && m_ShowObjectiveText && m_TiedToObjective [0] != null)
		{
			m_CreatePOI	= true;
			m_POIText	= m_TiedToObjective [0].GetObjectiveNameTextId ();
		}
	}

	// keep track of enemies nearby and disable zone till it gets clear.
	IEnumerator		EnemyActivityCheckLoop()
	{
		// False at start so the first pass with no attackers enables the collider and
		// force-triggers.
		bool			zoneIsActive	= false;
		m_CharsInsideList.Clear ();
		m_CharsInside		= 0;

		while (true)
		{
			bool	enemiesActiveNearby	= CCharacterManager.GetAttackingEnemiesCount (transform.position, 10.0f) > 0;

			if (enemiesActiveNearby && zoneIsActive)
			{
				m_CharsInsideList.Clear ();
				m_CharsInside			= 0;
				// With the collider off, OnTriggerExit cannot fire, so the list and counter are
				// cleared here by hand.
				collider.enabled		= false;
				zoneIsActive			= false;
			}
			else
			if (!enemiesActiveNearby && !zoneIsActive)
			{
				collider.enabled		= true;
				zoneIsActive			= true;
				// Replays entry for live operators already standing in the volume.
				ForceTrigger ();
			}

			// A random 0.25–0.75 s wait keeps zones from polling on the same frame.
			yield return new WaitForSeconds (0.25f + Random.value * 0.5f);
		}
	}

	// check conditions and update active flag
	IEnumerator		ConditionCheckLoop()
	{
		// Starts inverted so the first pass applies the particle state.
		bool	prevIsActive	= !m_IsActive;
		float	wait_time		= 0.0f;

		while (true)
		{
			// handle particle when zone status switches
			if (prevIsActive != m_IsActive)
				EnableTargetParticle (m_IsActive);

			if (m_AreaGO && m_AreaGO.activeInHierarchy != m_IsActive)
			{
				m_AreaGO.SetActive (m_IsActive);
			}
			// Particle and area object follow m_IsActive one pass late: 0.5–1 s, or 0.1–0.2 s with
			// m_QuickStateRefresh.
			prevIsActive	= m_IsActive;
			m_IsActive		= AreConditionsTrue ();

			if (m_QuickStateRefresh)
			{
				wait_time	= Random.Range (0.1f, 0.2f);
			}
			else
			{
				wait_time	= Random.Range (0.5f, 1.0f);
			}
			yield return new WaitForSeconds (wait_time);
		}
	}

	bool	AreConditionsTrue()
	{
		for (int	i = 0; i < m_ActiveOnConditions.Length; ++i)
		{
			if (!CConditions.IsTrue (m_ActiveOnConditions [i]))
				return false;
		}
		return true;
	}

	void OnTriggerExit(Collider other)
	{
		CCharacter	_char	= other.gameObject.GetComponent <CCharacter> ();
		// This runs before the null check. A character leaving while the zone waits for it to stop
		// cancels that pending entry and nothing else is done. When nothing is pending, a collider
		// without a CCharacter also matches here and simply returns.
		if (other.GetComponent <CCharacter> () == m_WaitForCharStopChar)
		{
			m_WaitForCharStopChar	= null;
			// Unity's string-based StopCoroutine only stops coroutines started by name, which is
			// why WaitForCharStop is started with a string on entry.
			StopCoroutine ("WaitForCharStop");
			return;
		}

		if (_char == null || CCharacterManager.GetActiveCharGO () == null)
			return;

		// only do stuff for operator chars
		if ((m_InitedBy == ETriggerStarterType.SELECTED_OPERATOR && CCharacterManager.GetActiveCharGO () == other.gameObject) ||
			m_InitedBy == ETriggerStarterType.OPERATOR && _char.GetCharType () == ECharType.OPERATOR ||
			m_InitedBy == ETriggerStarterType.TERRORIST && _char.GetCharType () == ECharType.TERRORIST ||
			m_InitedBy == ETriggerStarterType.ANYONE ||
			m_InitedBy == ETriggerStarterType.ALL_OPERATORS ||
			m_InitedBy == ETriggerStarterType.DEREK && CCharacterManager.GetActiveCharIdx () == 3  ||
			m_InitedBy == ETriggerStarterType.MARCO && CCharacterManager.GetActiveCharIdx () == 1  ||
			m_InitedBy == ETriggerStarterType.IAN && CCharacterManager.GetActiveCharIdx () == 0  ||
			m_InitedBy == ETriggerStarterType.STAN && CCharacterManager.GetActiveCharIdx () == 2 )
		{
			// The counter drops before the connected-zone check, so it drops even when the roof
			// stays hidden.
			--m_CharsInside;

			// While the active character stands in another zone under m_GroupParent, the roof and
			// shown objects are left as they are.
			if (IsActCharInConnectedZone (other.gameObject))
				return;

			if (m_HidesRoofGO)
			{
				_char.GetMovementComponent ().SetRoofCharStandsUnder (null);
				CCameraManager.GetStrategyCamera ().SwitchCameraMode (ECameraStrategyMode.OUTDOOR);
			}

			if (m_HidesRoofGO)
				other.gameObject.GetComponent <CCharacter> ().SetHasHiddenRoof (null);

			SetmGizmoAlpha ();

			ShowGOsOnLeave (_char);
			HideGOsOnLeave (_char);

			m_CharsInsideList.Remove (_char);
		}
	}

	public void		Remove()
	{
		Destroy	(gameObject);
	}

	public void		ClearCharsInsideList()
	{
		m_CharsInsideList.Clear ();
	}

	void 	SetmGizmoAlpha()
	{
		if (m_CharsInside > 0)
			m_CurrGizmoAlpha	= 0.75f;
		else
			m_CurrGizmoAlpha	= 0.25f;
	}

	public void		CenterInEditorWindow()
	{
		m_CenterInEditorWindow	= true;
	}

	// used by the ghost dest to check if we should remove the cutaway of a possible roof
	public	void	GhostDestLeftZone()
	{
		GameObject	standingUnderRoof	= CCharacterManager.GetActiveChar ().GetMovementComponent ().GetRoofCharStandsUnder ();
		GameObject	hiddenRoof			= CCharacterManager.GetActiveChar ().GetHiddenRoof ();
		if (standingUnderRoof && standingUnderRoof == m_HidesRoofGO)
			return;
		if (hiddenRoof == m_HidesRoofGO)
			return;

		ShowGOsOnLeave (null);
		HideGOsOnLeave (null);
	}

	// used by the ghost dest to check if we should add the cutaway of a possible roof
	public	void	GhostDestEnteredZone()
	{
		GameObject	standingUnderRoof	= CCharacterManager.GetActiveChar ().GetMovementComponent ().GetRoofCharStandsUnder ();
		if (standingUnderRoof && standingUnderRoof == m_HidesRoofGO)
			return;

		ShowGOs (null);
		HideGOs (null);
	}

	void OnTriggerEnter(Collider other)
	{
		bool	ignoreTriggerEvents	= false;

		// check if the player is stepping into this zone.
		CCharacter	_char	= other.gameObject.GetComponent <CCharacter> ();
		if (_char == null)
			return;

		if (!AreConditionsTrue ())
			return;

		// Guards against double entry, since ForceTrigger and physics can both call this.
		if (m_CharsInsideList.Contains (_char))
			return;

		// only do stuff for operator chars
		if ((m_InitedBy == ETriggerStarterType.SELECTED_OPERATOR && CCharacterManager.GetActiveCharGO () == other.gameObject) ||
			m_InitedBy == ETriggerStarterType.OPERATOR && _char.GetCharType () == ECharType.OPERATOR ||
			m_InitedBy == ETriggerStarterType.TERRORIST && _char.GetCharType () == ECharType.TERRORIST ||
			m_InitedBy == ETriggerStarterType.ANYONE ||
			m_InitedBy == ETriggerStarterType.ALL_OPERATORS ||
			m_InitedBy == ETriggerStarterType.DEREK && CCharacterManager.GetActiveCharIdx () == 3  ||
			m_InitedBy == ETriggerStarterType.MARCO && CCharacterManager.GetActiveCharIdx () == 1  ||
			m_InitedBy == ETriggerStarterType.IAN && CCharacterManager.GetActiveCharIdx () == 0  ||
			m_InitedBy == ETriggerStarterType.STAN && CCharacterManager.GetActiveCharIdx () == 2 )
		{
			if (m_OnlyBeforeTeamIsDetected && CCharacterManager.HasTeamBeenDetected ())
				return;

			if (s_IgnoreTriggerEntriesEvents)
			{
				ignoreTriggerEvents	= true;
				// while a load is processed the entry is still handled, just without its events;
				// otherwise the entry is skipped, to stop triggerZones from processing
				// in the regular fashion when landing on start positions.
				if (!CLevelInit.ProcessingLoad ())
					return;
			}

			// check on roofs. if we have a roof assigned, then wait for char to stop moving before actually continuing.
			if (m_HidesRoofGO && !_char.GetMovementComponent ().IsStartOrEndInTriggerZone () && !CLevelInit.ProcessingLoad ())
			{
				m_WaitForCharStopChar	= other.GetComponent <CCharacter> ();
				// Started by name so OnTriggerExit can stop it.
				StartCoroutine ("WaitForCharStop");
			}
			else
			{
				InitTriggerEntryActions (other, ignoreTriggerEvents);
			}
		}
	}

	/// <summary>
	/// Order matters here. Roof and camera are set before the connected-zone check. The character
	/// joins the list before the ALL_OPERATORS test, so the last operator to arrive completes the
	/// set. With ignoreTriggerEvents, only roof and list bookkeeping happen; counters, objects,
	/// conditions, cutscene and events are skipped.
	/// </summary>
	void	InitTriggerEntryActions(Collider other, bool ignoreTriggerEvents = false)
	{
		CCharacter	_char			= other.gameObject.GetComponent <CCharacter> ();
		int			enemiesNearby	= CCharacterManager.GetAttackingEnemiesCount (transform.position, 10.0f);
		if (m_HidesRoofGO && m_IsInsideHouse)
		{
			_char.GetMovementComponent ().SetRoofCharStandsUnder (m_HidesRoofGO);

			CCameraManager.GetStrategyCamera ().SwitchCameraMode (ECameraStrategyMode.INDOOR);
		}

		if (IsActCharInConnectedZone (other.gameObject))
			return;

		m_CharsInsideList.Add (_char);

		if (m_HidesRoofGO)
			other.gameObject.GetComponent <CCharacter> ().SetHasHiddenRoof (m_HidesRoofGO);

		// if another char died and then we enter the trigger zone, then he should not count for the coming checks
		if (m_InitedBy == ETriggerStarterType.ALL_OPERATORS && !AllOperatorsInside ())
			return;

		if (m_HidesRoofGO)
			CCharacterManager.RemoveDeadCharsFromRoof (m_HidesRoofGO);

		// if we don't want message or cutscene events then return immediately.
		if (ignoreTriggerEvents)
			return;

		if (ActivatesWithNoActiveEnemies && enemiesNearby > 0)
		{
			CGUICharIngameTalk.PlayDialog ("DlgNeedToKillEnemies", other.collider.gameObject, true);

			// This also ends ConditionCheckLoop and any pending WaitForCharStop. From here on only
			// EnemyActivityCheckLoop runs, so m_IsActive is no longer polled.
			StopAllCoroutines ();
			collider.enabled	= false;
			StartCoroutine (EnemyActivityCheckLoop ());

			return;
		}

		if (!string.IsNullOrEmpty (m_CutsceneName))
			CControlEvents.ProcessControlEvents ("StartCutscene", -1, false, Vector3.zero, -1, m_CutsceneName);

		m_CharsInside++;

		SetmGizmoAlpha ();

		ShowGOs (_char);
		HideGOs (_char);

		SetConditionsFalse ();
		SetConditionsTrue ();

		// Show/hide and condition writes above happen even when the zone is inactive; only the
		// delayed events are gated.
		if (!m_IsActive)
			return;

		// Cleared at once so a second entry during m_EventDelay cannot queue the events again.
		if (m_UseOnce)
			m_IsActive	= false;

		StartCoroutine (OnTriggerEnteredDelayed (other));
	}

	// terrorists might stop walking through a trigger zone (when disabled for instance),
	// then we should not continue until he is done. same case for when a char walks backwards back into the house.
	// so only remove the roof once he stopped walking.
	IEnumerator			WaitForCharStop()
	{
		while (m_WaitForCharStopChar.GetMovementComponent ().IsMoving ())
			yield return 0;

		// Called without ignoreTriggerEvents, so events run once the character has stopped.
		InitTriggerEntryActions (m_WaitForCharStopChar.gameObject.GetComponent <Collider> ());
		m_WaitForCharStopChar	= null;
	}

	bool AllOperatorsInside()
	{
		// With no operators, the zone does not count as all inside.
		if (CCharacterManager.GetOperatorCount () <= 0)
			return false;

		for (int i = 0; i < CCharacterManager.GetOperatorCount (); ++i)
		{
			if (!m_CharsInsideList.Contains (CCharacterManager.GetOperatorForIdx (i)))
				return false;
		}
		return true;
	}

	void ShowGOs(CCharacter chr)
	{
		for (int i = 0; i < m_ShowGOs.Length; ++i)
		{
			CCharacter	_char	= m_ShowGOs [i].GetComponent <CCharacter> ();
			if (_char != null)
			{
				// Store this char in the manager since it might be destroyed immediately afterwards,
				// but we need to be able to reference this char later on still.
				CCharacterManager.StoreAllExistingCharacters (true);
			}
			m_ShowGOs [i].gameObject.SetActive (true);
		}
	}

	void HideGOs(CCharacter chr)
	{
		for (int i = 0; i < m_HideGOs.Length; ++i)
		{
			CCharacterManager.RemoveDeadCharsFromRoof (m_HideGOs [i].gameObject);

			m_HideGOs [i].gameObject.SetActive (false);
			if (chr)
				chr.AddGOsHiddenByMe (m_HideGOs [i].gameObject);
		}
	}

	void ShowGOsOnLeave(CCharacter chr)
	{
		for (int i = 0; i < m_ShowGOsOnLeave.Length; ++i)
		{
			if (chr)
				chr.RemoveGOsHiddenByMe (m_ShowGOsOnLeave [i].gameObject);

			// if this is a roof and we have turned off roofs completely, then don't reanable it, no one
			// is going to be able to see it anyways.
			GameObject	roof_go	= CTools.GetGOContainText (m_ShowGOsOnLeave [i].gameObject, "roof", true);
			// This break ends the whole loop, so entries after a hidden roof are not shown either.
			if (roof_go && !CLevelRoof.LevelRoofsAreVisible ())
				break;

			CCharacter	_char	= m_ShowGOsOnLeave [i].GetComponent <CCharacter> ();
			if (_char != null)
			{
				// Store this char in the manager since it might be destroyed immediately afterwards,
				// but we need to be able to reference this char later on still.
				CCharacterManager.StoreAllExistingCharacters (true);
			}
			m_ShowGOsOnLeave [i].gameObject.SetActive (true);
		}
	}

	void HideGOsOnLeave(CCharacter chr)
	{
		for (int i = 0; i < m_HideGOsOnLeave.Length; ++i)
		{
			m_HideGOsOnLeave [i].gameObject.SetActive (false);
		}
	}

	void SetConditionsFalse()
	{
		for (int i = 0; i < m_ConditionsToSetFalse.Length; ++i)
		{
			CConditions.Set (m_ConditionsToSetFalse [i], false);
		}
	}

	void SetConditionsTrue()
	{
		for (int i = 0; i < m_ConditionsToSetTrue.Length; ++i)
		{
			CConditions.Set (m_ConditionsToSetTrue [i], true);
		}
	}

	IEnumerator	OnTriggerEnteredDelayed(Collider other)
	{
		if (m_StopCharOnEnter)
			other.gameObject.GetComponent <CCharMovement> ().StopChar (false);

		if (m_EventDelay > 0.0f)
			yield return new WaitForSeconds (m_EventDelay);
		else
			yield return new WaitForFixedUpdate ();

		RunEvents (other.gameObject);

		if (m_UseOnce)
			Destroy (gameObject);
	}

	void RunEvents(GameObject instigator)
	{
		for (int i = 0; i < m_RunEventsOnInit.Length; ++i)
		{
			if (m_RunEventsOnInit [i] != EGameEvent.NONE)
			{
				string	parameter	= string.Empty;
				// Parameters are matched by index; a missing one becomes an empty string.
				if (i < m_RunEventsOnInitPar.Length)
					parameter	= m_RunEventsOnInitPar [i];

				if (m_RunEventsOnInit [i] == EGameEvent.ACTIVATE_XP_GAIN_SPOT)
				{
					// The replacement persists for later events in the array, which also receive
					// m_ValueStorage.
					instigator	= m_ValueStorage;
				}

				CGameEvents.ProcessGameEvents (m_RunEventsOnInit [i], parameter, instigator);
			}

		}
	}


	void	ForceTrigger()
	{
		bool	isBoxCollider	= gameObject.GetComponent <BoxCollider> () != null;
		List <CCharacter>	operators	= CCharacterManager.GetOperatorsList ();
		foreach (CCharacter _char in operators)
		{
			// Dead and sleeping operators are not replayed.
			if (_char.GetCurrState () != ECharStates.DEAD && _char.GetCurrState () != ECharStates.SLEEPING)
			{
				if (isBoxCollider)
				{
					if (collider.bounds.Contains (_char.transform.position))
						OnTriggerEnter (_char.collider);
				}
				else
				if (Vector3.Distance (transform.position, _char.transform.position) < transform.localScale.x)
					OnTriggerEnter (_char.collider);
			}
		}
	}


	void OnDrawGizmos()
	{
		if (m_CenterInEditorWindow && Camera.current != null)
		{
			m_CenterInEditorWindow	= false;

			Ray		ray		= Camera.current.ViewportPointToRay (new Vector3 (0.5f, 0.5f, 0.0f));
			RaycastHit	hit;
			if (Physics.Raycast (ray, out hit))
			{
				gameObject.transform.position	= hit.point;
			}
		}

		if (m_ColliderType == -1)
		{
			if (gameObject.GetComponent <BoxCollider> () != null)
				m_ColliderType	= 1;
			else
			{
				m_ColliderType	= 2;
				// Radius is fixed at 1 so the scale alone sets the size, matching the localScale.x
				// radius used elsewhere.
				gameObject.GetComponent <SphereCollider> ().radius	= 1.0f;
			}
		}

		if (renderer.enabled)
			renderer.enabled	= false;

		if (m_IsActive && Application.isPlaying)
			Gizmos.color = new Color (0.0f, 1.0f, 0.0f, m_CurrGizmoAlpha);
		else
		if (m_IsInsideHouse)
			Gizmos.color = new Color (1.0f, 0.5f, 0.0f, m_CurrGizmoAlpha);
		else
			Gizmos.color = new Color (1.0f, 0.0f, 0.0f, m_CurrGizmoAlpha);

		if (m_ColliderType == 1)
		{
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.DrawCube (Vector3.zero, Vector3.one);
		}
		else
			Gizmos.DrawSphere (transform.position, transform.localScale.x);
	}

	/// <summary>
	/// Every condition this zone reads or writes, including m_ConditionsToSetTrue, starts false.
	/// </summary>
	void InitConditions()
	{
		foreach (string cond in m_ConditionsToSetFalse)
		{
			CConditions.Set (cond, false);
		}

		foreach (string cond in m_ConditionsToSetTrue)
		{
			CConditions.Set (cond, false);
		}

		foreach (string cond in m_ActiveOnConditions)
		{
			CConditions.Set (cond, false);
		}
	}

	bool IsActCharInConnectedZone(GameObject CharGO)
	{
		if (m_GroupParent == null)
			return false;

		// Every child of m_GroupParent is expected to carry a CTriggerZone with a collider.
		foreach (Transform zone in m_GroupParent.transform)
		{
			CTriggerZone	triggerZone = zone.gameObject.GetComponent<CTriggerZone>();

			if (triggerZone != this)
			{
				Bounds	bounds	= triggerZone.gameObject.collider.bounds;
				
				if (bounds.Contains(CCharacterManager.GetActiveCharGO().gameObject.transform.position))
				{
					return true;
				}
			}
		}
		return false;
	}

	public void		EnableMapGO(bool enable)
	{
		if (m_AreaGO)
			m_AreaGO.SetActive (enable);
	}

	// used for handling the particle emitter that's linked to this gameobject.
	void			EnableTargetParticle(bool enable)
	{
		Transform	target_particle	= transform.Find ("Target_Particle");
		if (target_particle)
			target_particle.gameObject.SetActive (enable);
	}

	public bool		IsActive()
	{
		return m_IsActive;
	}

	// storing & restoring save game state
	public void		ForceSetZoneActive(bool isActive)
	{
		m_IsActive	= isActive;
		if (!isActive && m_AreaGO)
			m_AreaGO.SetActive (false);
	}

	public int		GetCharsInside()
	{
		return m_CharsInside;
	}

	public void		ForceSetCharsInside(int count)
	{
		m_CharsInside	= count;
	}

	public List <CCharacter>	GetCharsInsideList()
	{
		return m_CharsInsideList;
	}

	public static void	ForceSetZone(string trigZoneName, bool trigZoneIsActive, int trigZoneInsideCharCount, List <string> triggerZoneListChars)
	{
		CTriggerZone	triggerZone	= null;
		// Matched by GameObject name; the first match wins, and if none is found nothing is
		// restored.
		CTriggerZone[]	zones		= FindObjectsOfType (typeof (CTriggerZone)) as CTriggerZone [];
		foreach (CTriggerZone zone in zones)
		{
			if (zone.name == trigZoneName)
			{
				triggerZone	= zone;
				break;
			}
		}

		if (triggerZone)
		{
			triggerZone.ClearCharsInsideList ();
			triggerZone.ForceSetCharsInside (trigZoneInsideCharCount);
			triggerZone.ForceSetZoneActive (trigZoneIsActive);
			foreach (string name in triggerZoneListChars)
			{
				triggerZone.m_CharsInsideList.Add (CCharacterManager.GetAnyCharForName (name));
			}

			if (trigZoneIsActive)
				triggerZone.EnableTargetParticle (true);
		}
	}

	// when loading, some zones tend to start working which then f's up loaded cutscenes/doors/lights/etc.
	// so we set this to true before triggering the loading events and to false afterwards.
	public static void	SetIgnoreEntriesEvents(bool state)
	{
		s_IgnoreTriggerEntriesEvents	= state;
	}

	public GameObject	GetOverridePosObject()
	{
		return m_PositionOverride;
	}

	public bool			HasOverridePosObject()
	{
		return m_PositionOverride != null;
	}

	public void			SetActiveState(bool isActive)
	{
		m_IsActive			= isActive;
		if (!isActive)
		{
			if (m_AreaGO)
				m_AreaGO.SetActive (false);

			EnableTargetParticle (false);
		}
	}
}
