/*
 * Turns a screen position from a tap, a drag or a gamepad-driven virtual cursor into a world
 * destination for the active character, and shows feedback for it. UpdateGhostPos raycasts the
 * position, grades the spot as an ESpotValidity, picks the marker, path and AP ring to show, and
 * on a confirming second tap MoveToCurrDest queues a MOVE action. Nearly all state is static and
 * shared by the static entry points and the single instance set in Start; the component's enabled
 * flag doubles as "ghost shown" and is toggled only by ShowGhost. While enabled, Update moves the
 * markers each frame and UpdateOnDemand, registered with the camera manager, places the cost
 * label. Dragging onto a screen edge starts a coroutine that scrolls the camera and re-grades the
 * spot until the cursor leaves the edge.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class CCharDestGhost : MonoBehaviour, IOnDemandUpdate
{

	//GUI
	UILabel		m_DebugText ;
	//Singleton
	static CCharDestGhost s_Instance = null;

	//Surrounding objects
	static int s_APringCurrCost = -1;
	
	/// <summary>
	/// The component is disabled right after setup because enabled means the ghost is visible and
	/// only ShowGhost(true) turns it on. The HUD debug label must exist at the given hierarchy
	/// path, or GetComponent is called on null and throws.
	/// </summary>
	void Start()
	{
		//If it's not a playable level don't even load it, just disable the component
		if (!CLevelInit.IsPlayableLvl())
		{
			// On a non-playable level s_Instance stays null, so every later ShowGhost call returns
			// at once.
			this.enabled = false;
			return;
		}
		s_Instance = this;

		CreateObjects();

		enabled = false;

		m_DebugText			= GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel HUD/AnchorTL/DebugText").GetComponent<UILabel>();
		m_DebugText.enabled = true;
	}
	
	/// <summary>
	/// Clears the shared statics so a new scene starts with no instance, markers, zones or ring.
	/// s_APringCurrCost goes back to -1 so the first ShowAPRing call is not skipped as a repeat.
	/// </summary>
	public static void ResetStaticVars()
	{
		s_Instance = null;
		s_InvalidWalkPosSign = null;
		s_InvalidWalkPosSignTransform = null;
		s_ValidWalkPosSign = null;
		s_ValidWalkPosSignTransform = null;
		s_TappedPositionVisible = false;
		s_DrawPath = false;
		s_InsideTriggetZone = null;
		s_PrevInsideTriggerZone = null;
		s_APring = null;
		s_APringCurrCost = -1;
		s_ActiveOverridePosObject = null;
		s_InteractionLastCheckedFrame = 0;
		s_MovedOnBorder = false;
		s_CamNeedsToMoveDelta = Vector2.zero;

	}

	//Own objects 
	static GameObject s_InvalidWalkPosSign = null;
	/// <summary>
	/// Cached transforms so Update can move both markers every frame without a component lookup.
	/// </summary>
	static Transform s_InvalidWalkPosSignTransform = null;
	static GameObject s_ValidWalkPosSign = null;
	static Transform s_ValidWalkPosSignTransform = null;
	/// <summary>
	/// Current AP ring, parented to the valid marker so it follows the destination; replaced by
	/// ShowAPRing.
	/// </summary>
	static GameObject s_APring = null;

	/// <summary>
	/// Last real finger position of a drag, used for the drag direction and re-read by
	/// MoveCameraTouchCoroutine.
	/// </summary>
	private static Vector2 s_LastScreenPos = new Vector2() ;
	/// <summary>
	/// Graded destination: the raw raycast hit, or the envelope position when a tap snaps to cover.
	/// </summary>
	private static Vector3 s_CurrentSpot = Vector3.zero;
	private static ESpotValidity s_CurrentSpotValidity = ESpotValidity.NOT_CALCULATED;
	private static float s_CurrentSpotDirectDist = 0.0f;
	/// <summary>
	/// Path length returned by CCharPath.CalcPath; set to 0 when no navmesh point is found.
	/// </summary>
	private static float s_CurrentSpotPathDist = 0.0f;
	/// <summary>
	/// AP cost of the last computed path; forced to 1 when infinite move distance is on.
	/// </summary>
	private static int s_CurrentSpotWalkAPCost = 0;

	/// <summary>
	/// Set only when the spot is valid and inside a trigger zone that has an override object;
	/// MoveToCurrDest then walks to that object instead of the spot.
	/// </summary>
	static GameObject s_ActiveOverridePosObject = null;

	private static Color s_GhostLabelColorTransp = new Color(1.0f, 1.0f, 1.0f, 0.65f);
	private static Color s_GhostLabelColorFull = Color.white;

	/// <summary>
	/// Frame of the last interaction check, shared by Update and UpdateGhostPos so the two
	/// throttles don't both fire.
	/// </summary>
	private static int s_InteractionLastCheckedFrame = 0 ;
	/// <summary>
	/// Gamepad cursor in screen pixels; gamepad input moves it by deltas instead of giving absolute
	/// positions.
	/// </summary>
	private static Vector2 s_VirtualPos = new Vector2() ;
	private static bool s_ResetVirtTouchOnNextPosUpdate = false ;

	/// <summary>
	/// Nearest cover envelope found by CCoverEnvSilhouette for the current spot, with its stand
	/// position; null when none is close or it costs more AP than the character has.
	/// </summary>
	private static CCoverEnvelope s_NearCoverEnvelope = null;
	private static Vector3 s_NearCoverEnvelopPos = new Vector3();
	private static int s_NearCoverEnvelopPosIdx = 0;
	
	/// <summary>
	/// True between a first tap and the second tap (or a hide); s_TappedPosition holds the spot of
	/// that first tap.
	/// </summary>
	private static bool	s_TappedPositionVisible = false;
	private static Vector3 s_TappedPosition = Vector3.zero;

	/// <summary>
	/// Passed as the first argument of CCharPath.CalcPath: true for drags and gamepad input, false
	/// for taps.
	/// </summary>
	private static bool s_DrawPath = false; 
	/// <summary>
	/// True while a touch drag sits in the edge margin; it keeps MoveCameraTouchCoroutine looping,
	/// and s_CamNeedsToMoveDelta is the camera step each loop uses.
	/// </summary>
	private static bool s_MovedOnBorder = false ; 
	private static Vector2 s_CamNeedsToMoveDelta = Vector2.zero ; 

	/// <summary>
	/// Zone under the current spot and the one from the previous evaluation, compared to send
	/// entered/left events only on change.
	/// </summary>
	private static CTriggerZone		s_InsideTriggetZone = null;
	private static CTriggerZone		s_PrevInsideTriggerZone = null;
	
	/// <summary>
	/// Filled each time the ghost is shown so the label does not look the text up every frame.
	/// </summary>
	private static string			s_APAbbrevCached = null;

		
	/// <summary>
	/// Only VALID and VALID_ENVELOPE count as a usable destination in IsCurrDestValid, DrawPath and
	/// the marker switch; every other value shows the invalid marker.
	/// </summary>
	private enum ESpotValidity
	{
		NOT_CALCULATED			= 0,
		VALID					= 1,
		VALID_ENVELOPE			= 2,
		CLOSE_TO_ACTIVE_CHAR	= 3,
		CLOSE_TO_OTHER_CHAR		= 4,
		TOO_FAR_FROM_NAVMESH	= 5,
		NOT_ENOUGH_AP			= 6,
		INACESSIBLE_NAVMESH_AREA= 7,
		INACESSIBLE_AREA		= 8,
		NEAR_SCREEN_BORDER 		= 9,
		INVALID_AREA 			= 10

	}

	/// <summary>
	/// Spawns the two position markers once per Start, inactive until UpdateGhostVisibility picks
	/// one.
	/// </summary>
	private void CreateObjects()
	{
		s_InvalidWalkPosSign = Instantiate(Resources.Load("Prefabs/Particles/Char_position_R")) as GameObject;
		s_ValidWalkPosSign = Instantiate(Resources.Load("Prefabs/Particles/Char_position_G")) as GameObject;

		s_InvalidWalkPosSignTransform = s_InvalidWalkPosSign.transform;
		s_ValidWalkPosSignTransform = s_ValidWalkPosSign.transform;
		
		s_InvalidWalkPosSign.SetActive(false);
		s_ValidWalkPosSign.SetActive(false);
	}
	
	/// <summary>
	/// Runs only while the ghost is shown. Both markers are moved to the spot, lifted 0.07 above
	/// it, and the visibility switch decides which one is seen.
	/// </summary>
	void Update()
	{
	
		UpdateGhostVisibility();

		s_InvalidWalkPosSignTransform.position = s_CurrentSpot + Vector3.up * 0.07f;
		s_ValidWalkPosSignTransform.position = s_CurrentSpot + Vector3.up * 0.07f;

		// Throttle: re-evaluates nearby interactions once more than 6 frames have passed, e.g.
		// last check at frame 100 means the next at frame 107.
		if( Time.frameCount - s_InteractionLastCheckedFrame > 6 )
		{
			CCharToCharInteraction.EvaluateNearCharsInteractions(s_CurrentSpot, CCharacterManager.GetActiveChar(), false, false );

			s_InteractionLastCheckedFrame = Time.frameCount ;
		}
	}

	/// <summary>
	/// Called only from UpdateGhostPos when the spot passed all checks. It fills the path length
	/// and AP cost, then updates the ring with the AP that would remain.
	/// </summary>
	void DrawPath()
	{
		int ring_diff = 0;
		// Passed to CalcPath as its fourth argument, so it is true when the spot is not VALID or
		// VALID_ENVELOPE.
		bool valid_move = s_CurrentSpotValidity == ESpotValidity.VALID || s_CurrentSpotValidity == ESpotValidity.VALID_ENVELOPE;
		
		Vector3 cost_dest = s_CurrentSpot;
		bool	point_is_navPos = true ; 
		//In case the path is calculated for envelopes, give the path the env_position instead of the real one
		//because they don't match
		if( s_NearCoverEnvelope )
		{
			cost_dest = s_NearCoverEnvelopPos;
			point_is_navPos = false ;
		}
		
		// For an envelope the path goes to its stand position with point_is_navPos false, since
		// that position is not the raycast point.
		CCharPath.CalcPath(s_DrawPath, CCharacterManager.GetActiveChar(), cost_dest, !valid_move, out ring_diff, out s_CurrentSpotPathDist, point_is_navPos );
		s_CurrentSpotWalkAPCost = CCharacterManager.GetActiveChar().GetMovementComponent().GetWalkAPCost(s_CurrentSpotPathDist);

		if( CLevelInit.InfiniteMoveDistEnabled() )
		{
			s_CurrentSpotWalkAPCost = 1 ;
		}
		
		// Remaining AP after the move, e.g. 4 AP and a cost of 3 gives ShowAPRing(1) and the
		// one-point ring; the call is made only when that value changed.
		if(CCharacterManager.GetActiveCharAP() - s_CurrentSpotWalkAPCost != s_APringCurrCost)
		{
			ShowAPRing(CCharacterManager.GetActiveCharAP() - s_CurrentSpotWalkAPCost);
		}
	}

	
	/// <summary>
	/// Called by the camera manager after its update while the ghost is shown. It puts the label 2
	/// units above the valid marker and rebuilds its text.
	/// </summary>
	public void UpdateOnDemand()
	{
		Camera strategy_camera = CCameraManager.GetStrategyCamera().GetCameraComponent();
		
		Vector3 screenPos = Vector3.zero;
		
		screenPos = strategy_camera.WorldToScreenPoint(s_ValidWalkPosSignTransform.position + Vector3.up * 2.0f );
		// WorldToScreenPoint measures y up from the bottom; subtracting the screen height makes it
		// an offset below the top, e.g. height 768 and y 500 gives -268.
		screenPos.y = -CTools.GetScreenHeight(strategy_camera) + screenPos.y ;

		CGUIPlacementGhostLabel.GetPlacementGhostLblTransform().localPosition = new Vector3(screenPos.x, screenPos.y, screenPos.z);
		
		// No text when the path is shorter than 0.5 or the spot is near a character or in an
		// unclickable area.
		if( s_CurrentSpotPathDist < 0.5f  
		  || s_CurrentSpotValidity == ESpotValidity.CLOSE_TO_ACTIVE_CHAR
		  || s_CurrentSpotValidity == ESpotValidity.CLOSE_TO_OTHER_CHAR
		  || s_CurrentSpotValidity == ESpotValidity.INACESSIBLE_AREA
		  )
		{
			CGUIPlacementGhostLabel.GetPlacementGHostLbl().text = string.Empty;
		}
		else
		{
			string dest_txt = string.Empty;
			UILabel placementLbl = CGUIPlacementGhostLabel.GetPlacementGHostLbl();
			
			// Costs of 1 and 2 get a colour tag, the AP abbreviation and the path length with two
			// decimals, e.g. cost 1 and 3.456 gives "1 <abbrev> (3.46m)". Any other cost below 3,
			// such as 0, leaves the text empty.
			if( s_CurrentSpotPathDist > 0.0f )
			{
				if( s_CurrentSpotWalkAPCost < 3 )
				{
					// The colour is written only when it differs, so an unchanged label is not
					// touched every frame.
					if( placementLbl.color != s_GhostLabelColorTransp )
					{
						placementLbl.color = s_GhostLabelColorTransp ;
					}
					
					if( s_CurrentSpotWalkAPCost == 1 )
					{
						dest_txt = "[2BFF00]" + s_CurrentSpotWalkAPCost + " " + s_APAbbrevCached + "[BCCCBC] (" + s_CurrentSpotPathDist.ToString("F2") +"m)[-]"  ;
					}
					else if( s_CurrentSpotWalkAPCost == 2 )
					{
						dest_txt = "[FFDD00]" + s_CurrentSpotWalkAPCost + " " + s_APAbbrevCached + "[BCCCBC] (" + s_CurrentSpotPathDist.ToString("F2") +"m)[-]"  ;
					}
					

				}
				else
				{
					if( placementLbl.color != s_GhostLabelColorFull )
					{
						placementLbl.color = s_GhostLabelColorFull ;
					}
					
					// Cost 3 or more shows the "too far" text plus the distance beyond
					// GetFarMaxWalkDist, e.g. a 12.3 path with a 10 limit gives "(+2.3m)".
					dest_txt = CText.GetText("GUI_CHAR_PANEL_TOO_FAT") + "[A8A8A8] (+" + (s_CurrentSpotPathDist - CCharacterManager.GetActiveChar().GetCharDataComponent().GetFarMaxWalkDist()).ToString("F1") + "m)" ;
				}
			}
			
			placementLbl.text = dest_txt ;
		}
	}
	//End UpdateOnDemand
	
	private static void UpdateGhostVisibility()
	{
		// Runs every frame from Update. Only VALID and VALID_ENVELOPE show the valid marker;
		// NOT_ENOUGH_AP and TOO_FAR_FROM_NAVMESH fall to the default and show the invalid one.
		switch(s_CurrentSpotValidity)
		{
			case ESpotValidity.NOT_CALCULATED :
			case ESpotValidity.CLOSE_TO_ACTIVE_CHAR:
			case ESpotValidity.CLOSE_TO_OTHER_CHAR:
			case ESpotValidity.INACESSIBLE_NAVMESH_AREA :
			case ESpotValidity.INACESSIBLE_AREA :
			case ESpotValidity.NEAR_SCREEN_BORDER :
			case ESpotValidity.INVALID_AREA :
				s_ValidWalkPosSign.SetActive(false);
				s_InvalidWalkPosSign.SetActive(true);
				break ;
		
			case ESpotValidity.VALID :
			case ESpotValidity.VALID_ENVELOPE :
				s_ValidWalkPosSign.SetActive(true);
				s_InvalidWalkPosSign.SetActive(false);
				break;
			
			default :
				s_ValidWalkPosSign.SetActive(false);
				s_InvalidWalkPosSign.SetActive(true);
				break ;
			
		}
	}

	/// <summary>
	/// False after UpdateGhostPos downgrades the spot to NOT_ENOUGH_AP, even if the path itself was
	/// fine.
	/// </summary>
	static public bool IsCurrDestValid()
	{
		if (s_CurrentSpotValidity == ESpotValidity.VALID || s_CurrentSpotValidity == ESpotValidity.VALID_ENVELOPE)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Two-tap flow. The first tap shows and grades the spot and records it; the second tap moves
	/// only if it lands close to the first, then hides the ghost either way.
	/// </summary>
	static public void	TappedInScene(Vector2 screen_pos)
	{
	
		//Show the ghost, update the pos, then check the first tapping logic
		ShowGhost(true, screen_pos, false);
		// is_tap true turns off path drawing for CalcPath and widens envelope snapping to 0.75.
		UpdateGhostPos( screen_pos, false, true );
		//If we've tapped the same point
		if( s_TappedPositionVisible)
		{
			s_TappedPositionVisible = false ;
			
			// Compares the freshly graded spot with the first tap, e.g. (0,0,0) then (0.5,0,0.3)
			// gives about 0.58, under 0.75, so the move is issued if the AP check passes.
			float dist_from_tap = Vector3.Distance( s_TappedPosition,s_CurrentSpot);
			
			//If we've tapped almost in the same spot and it's valid or envelope AND character has enough AP to walk there, just move
			if( dist_from_tap < 0.75f && s_CurrentSpotValidity != ESpotValidity.TOO_FAR_FROM_NAVMESH && CCharacterManager.GetActiveChar().GetMovementComponent().HasEnoughAPToMoveTo(s_CurrentSpot) )
			{
				MoveToCurrDest();
			}
			
			// Hiding also clears s_TappedPositionVisible, so the next tap starts over as a first
			// tap.
			ShowGhost(false,Vector3.zero, false );
		}
		else
		{
			
			// When movement is limited to an area, a first tap outside its radius shows a fly-out
			// message and hides the ghost instead of recording the tap.
			if( CLevelInit.GetMoveOnlyInsideArea() && Vector3.Distance(s_CurrentSpot, CLevelInit.GetMoveAreaCenter() ) > CLevelInit.GetMoveAreaMaxDistFromCenter()  )
			{
				CGUIFlyOutText.CreateFlyOutText(CCharacterManager.GetActiveChar(), CText.GetText("LEAVING_PERIMETER"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1.0f );
				ShowGhost(false,Vector3.zero, false );
				return;
			}
			
			
			//If it's not, save the data, draw the pretty path (using path dist, otherwise it draws terrible arcs)
			s_TappedPositionVisible = true;
			s_TappedPosition = s_CurrentSpot;
			int ring_dif = 0 ;
			// Path and cost are recomputed for the recorded spot with path drawing off and
			// point_is_navPos false.
			CCharPath.CalcPath(s_DrawPath, CCharacterManager.GetActiveChar(), s_CurrentSpot, false, out ring_dif, out s_CurrentSpotPathDist, false);
			s_CurrentSpotWalkAPCost = CCharacterManager.GetActiveChar().GetMovementComponent().GetWalkAPCost(s_CurrentSpotPathDist);
		}
	}
	
	public static bool FirstSceneTapActive()
	{
		return s_TappedPositionVisible ;
	}

	/// <summary>
	/// Only costs 1 and 2 get a ring prefab; any other value is stored as -1, meaning no ring. A
	/// repeat of the stored value returns before anything is destroyed, so the ring is not rebuilt
	/// every update.
	/// </summary>
	public static void ShowAPRing(int APcost)
	{
		if (s_APringCurrCost == APcost)
		{
			return;
		}
		
		if (s_APring)
		{
			GameObject.Destroy(s_APring);
		}
		
		s_APring = null;
		
		if (APcost < 1 || APcost > 2)
		{
			APcost = -1;
		}
		else if(APcost == 1)
		{
			s_APring = Instantiate(Resources.Load("Prefabs/VisualEffects/AP1_green")) as GameObject;
		}
		else if(APcost == 2)
		{
			s_APring = Instantiate(Resources.Load("Prefabs/VisualEffects/AP2_green")) as GameObject;
		}

		CPS3ShaderSwitch.SwitchRendererShader(s_APring);

		
		
		s_APringCurrCost = APcost;
		
		if( s_APring )
		{
			// The ring is made a child of the valid marker, turned 90 degrees about its local x
			// axis and centred on the marker, so it moves with the destination.
			s_APring.AddComponent<CGhostAPring>() ;
			
			s_APring.transform.parent = s_ValidWalkPosSignTransform;
			s_APring.transform.localEulerAngles = new Vector3(90.0f, 0.0f, 0.0f);
			s_APring.transform.localPosition = Vector3.zero;

		}
	}

	// ------------------------------ Static --------------------------------------
	private static bool IsNearTiggerZone(Vector3 origin, float radius, out CTriggerZone zone)
	{
		// The caller passes radius 0, so only colliders containing the point count. The first
		// collider with a CTriggerZone wins, and zone stays null when none is found.
		Collider[] scols = Physics.OverlapSphere(origin, radius);
		zone = null;
		for (int i=0; i<scols.Length; ++i)
		{
			if (scols[i].GetComponent<CTriggerZone>())
			{
				zone = scols[i].GetComponent<CTriggerZone>();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Reads the instance's enabled flag, so it needs Start to have run on a playable level; with
	/// s_Instance null it throws.
	/// </summary>
	public static bool GhostActive()
	{
		return s_Instance.enabled ;
	}
	
	public static void ShowGhost(bool show, Vector2 screen_pos, bool is_gamepad = false)
	{
		
		//If the singleton hasn't been asigned yet or it cannot be found, just avoid the show, it's not loaded yet or it's not a playable level
		if( !s_Instance )
		{
			return;
		}
		
		// Showing is refused while the in-game menu, datapad, equip screen or idle fly-through is
		// active; hiding is always allowed.
		if (show)
		{
			if (CGUIIngameMenu.IsInGameMenuActive() 
			 	|| CGUIDatapad.IsDatapadActive()
			 	|| CGUIEquipScreen.IsEquipScreenActive() 
			 	|| CCameraIdleFlyThru.IsActive() )
			{
				return;
			}
		}

		// Hide clean-up runs before the same-state check, so it also happens when the ghost is
		// already hidden. Clearing s_MovedOnBorder ends a running camera coroutine.
		if (!show)
		{
			s_TappedPositionVisible = false ;
			s_MovedOnBorder = false ;
			s_CamNeedsToMoveDelta = Vector2.zero ;
			CCharToCharInteraction.HideAllInteractionIcons();
		}

		// Does nothing when the state is unchanged, so repeated show calls don't re-anchor the
		// gamepad cursor or re-register the label update.
		if (show == s_Instance.enabled)
		{
			return;
		}

		// Enables the active character's navmesh agent, which CTools.CanGetToPos later uses to
		// test reachability.
		CCharacterManager.GetActiveCharMoveComp().GetNavmeshAgent().enabled = true;

		s_Instance.enabled = show;
		
		Camera strategy_camera = CCameraManager.GetStrategyCamera().GetCameraComponent();

		//Turn the ghost on or off
		if (show)
		{
			
			CCharSenses.SetEnemyDetectionActive(false);

			s_APAbbrevCached = CText.GetText("ACTION_POINTS_ABBREV");
			CGUIPlacementGhostLabel.GetPlacementGHostLbl().enabled = true;
			
			// Registers this instance so UpdateOnDemand runs after the camera update; removed
			// again when hiding.
			CCameraManager.AddUpdateAfter(s_Instance);

			//If we've turned on the ghost with the movement stick we need to move the virtual cursor to the active character
			if( is_gamepad )
			{
				// A gamepad-opened ghost starts its virtual cursor on the character; the viewport
				// round trip yields that point's screen pixels.
				s_CurrentSpot = CCharacterManager.GetActiveCharGO().transform.position ;
				s_VirtualPos = strategy_camera.ViewportToScreenPoint(strategy_camera.WorldToViewportPoint(s_CurrentSpot));
			}
		}
		else
		{
		
			CCharSenses.SetEnemyDetectionActive(true);

			if( s_InsideTriggetZone )
			{
				s_InsideTriggetZone.GhostDestLeftZone();
			}
			
			s_InsideTriggetZone = null ;
			s_PrevInsideTriggerZone = null ;

			CGUIPlacementGhostLabel.GetPlacementGHostLbl().enabled = false;
			
			CCameraManager.RemoveUpdateAfter(s_Instance);
			CCharPath.HidePath();
			s_ValidWalkPosSign.SetActive(false);
			s_InvalidWalkPosSign.SetActive(false);
			CCoverEnvSilhouette.HideAllSilhouettes();
			
			// Reset so the next show displays the invalid marker until a spot is graded.
			s_CurrentSpotValidity = ESpotValidity.NOT_CALCULATED;
			
			if( CCharacterManager.GetActiveChar() )
			{
				// Once the ghost is gone, interactions are re-evaluated from the character's real
				// position instead of the ghost spot.
				CCharToCharInteraction.EvaluateNearCharsInteractions(CCharacterManager.GetActiveCharTransform().transform.position, CCharacterManager.GetActiveChar(), false, false );
			}

		}
	}
	
	/// <summary>
	/// Main grading pass. For gamepad input screen_pos is a stick delta, otherwise absolute pixels.
	/// Later checks overwrite earlier ones, so the last failing check decides the validity: an
	/// affordable envelope clears near-character and navmesh failures, but the area and unclickable
	/// checks still override it.
	/// </summary>
	public static void	UpdateGhostPos(Vector2 screen_pos, bool is_gamepad, bool is_tap, bool dontMoveCam = false  )
	{
		bool has_collided = false ;
		bool invalid = false ;
		

		// Starts as VALID and is downgraded by each failing check below.
		ESpotValidity validity = ESpotValidity.VALID;

		//Just avoid it if the other scripts have a higher priority
		if (CGUIIngameMenu.IsInGameMenuActive() || CGUIDatapad.IsDatapadActive() || CGUIEquipScreen.IsEquipScreenActive() || CCameraIdleFlyThru.IsActive() )
		{
			return;
		}
		
		// A pending reset re-anchors the virtual cursor on the valid marker's current screen
		// position before this update uses it.
		if( s_ResetVirtTouchOnNextPosUpdate )
		{
			s_ResetVirtTouchOnNextPosUpdate = false ;
			ResetVirtTouchPos();
		}

		if( is_gamepad )
		{
			s_DrawPath = true ;
		}
		else 
		{
			if(is_tap)
			{
				s_DrawPath = false ;
			}
			else
			{
				s_DrawPath = true ;
			}
		}

		// dontMoveCam is true only from MoveCameraTouchCoroutine, which already moves the camera
		// and must not restart itself.
		if(!dontMoveCam)
		{
			//If it's gamepad we'll move the virtual pos according to the direction pressed
			//Then give it to the raycasting process, as well as the direction so the camera knows the direction to move to
			if( is_gamepad )
			{
				// The stick delta is added, the cursor is clamped to a 2.5% margin, the camera may
				// scroll, then screen_pos becomes the absolute cursor position.
				s_VirtualPos += screen_pos ;
						
				s_VirtualPos = CorrectPosOnScreenBorder(s_VirtualPos);
						
				MoveCameraWithCursorGamepad(s_VirtualPos , screen_pos );
						
				screen_pos = s_VirtualPos ;
			}
			else if (CControls.draggingInEffect)
			{
				// Removes the device drag delta to get the real finger position; the direction
				// passed is the reverse of the finger's motion since the last call.
				Vector2 real_screen_pos = screen_pos - CControls.s_DeviceDragDelta;
				MoveCameraWithCursorTouch(real_screen_pos, -(real_screen_pos- s_LastScreenPos).normalized );
				s_LastScreenPos = real_screen_pos ;
			}
		}
		
		
		// When nothing valid is hit, rhit stays a default RaycastHit whose point is the world
		// origin.
		RaycastHit rhit = GetClosestObjectInRay(screen_pos, out has_collided) ;
		
		float envelope_range = 0.4f;
		
		if (is_tap)
		{
			envelope_range = 0.75f;
		}
		
		CCoverEnvSilhouette.EvaluateNearCoverEnvelopes(rhit.point, 0.75f, envelope_range, out s_NearCoverEnvelope, out s_NearCoverEnvelopPos );
		
		// A tap near an affordable envelope snaps straight to it and returns, skipping zone,
		// navmesh, area and path checks. The cost compared is s_CurrentSpotWalkAPCost as left by
		// the previous evaluation.
		if(is_tap && s_NearCoverEnvelope && s_CurrentSpotWalkAPCost <= CCharacterManager.GetActiveCharAP() )
		{
			s_CurrentSpot = s_NearCoverEnvelopPos ;
			s_CurrentSpotValidity = ESpotValidity.VALID_ENVELOPE;

			CCoverEnvSilhouette.RefreshEnvHilite(s_NearCoverEnvelope);
			
			return;
		}
		
		CCoverEnvSilhouette.RefreshEnvHilite(s_NearCoverEnvelope);
	
		// Any CCharacter collider within 0.3 of the hit, including the active character, marks the
		// spot as too close.
		bool	near_char = IsNearChar(rhit.point,0.3f);
		
		IsNearTiggerZone(rhit.point, 0.0f, out s_InsideTriggetZone );
		
		// Moving straight from one zone to another fires "left" on the old zone, then "entered" on
		// the new; leaving to no zone fires only "left"; staying in the same zone fires nothing.
		if (s_InsideTriggetZone != null && s_PrevInsideTriggerZone != s_InsideTriggetZone)
		{
			if (s_PrevInsideTriggerZone)
				s_PrevInsideTriggerZone.GhostDestLeftZone();
			s_InsideTriggetZone.GhostDestEnteredZone();
		}
		else if (s_PrevInsideTriggerZone && s_InsideTriggetZone == null)
		{
			s_PrevInsideTriggerZone.GhostDestLeftZone();
		}
		s_PrevInsideTriggerZone = s_InsideTriggetZone;

		//Do not display the path if we're near another char
		if( near_char )
		{
			validity = ESpotValidity.CLOSE_TO_OTHER_CHAR ;
			invalid = true ;
		}
		else
		{
			Vector3 nmeshPos = Vector3.zero;
			// The navmesh is searched within 0.2 of the hit, and a result of exactly Vector3.zero
			// is read as no point found.
			nmeshPos = CTools.GetClosestNavMeshPoint(rhit.point, 0.2f);
			
			bool	nav_mesh_point_ok = ( nmeshPos != Vector3.zero);
			
			bool	can_go_to_tapped_pos = false ;
			
			if ( !nav_mesh_point_ok )
			{
				validity = ESpotValidity.TOO_FAR_FROM_NAVMESH;
				s_CurrentSpotPathDist = 0.0f ;
				invalid = true ; 
			}
			else
			{
				can_go_to_tapped_pos = CTools.CanGetToPos(CCharacterManager.GetActiveChar().GetMovementComponent().GetNavmeshAgent(), nmeshPos);
			
				if ( !can_go_to_tapped_pos )
				{
					validity = ESpotValidity.INACESSIBLE_NAVMESH_AREA;
					invalid = true;
				}
			}
		}

		// The stored spot is the raw hit point, not the navmesh point found above.
		s_CurrentSpot = rhit.point ;

		// A reachable envelope makes the spot valid again; one the character can't afford is
		// dropped so MoveToCurrDest won't target it.
		if( s_NearCoverEnvelope )
		{
			if(CCharacterManager.GetActiveCharMoveComp().GetWalkAPCost(s_NearCoverEnvelopPos) <= CCharacterManager.GetActiveCharAP() )
			{
				validity = ESpotValidity.VALID_ENVELOPE ;
				CCoverEnvSilhouette.RefreshEnvHilite(s_NearCoverEnvelope);
				invalid = false ;
			}
			else
			{
				s_NearCoverEnvelope = null ;
			}
		}

		if( CLevelInit.GetMoveOnlyInsideArea() && Vector3.Distance(s_CurrentSpot,CLevelInit.GetMoveAreaCenter()) > CLevelInit.GetMoveAreaMaxDistFromCenter() )
		{
			validity = ESpotValidity.INVALID_AREA ;
			invalid = true ;
			
		}
		
		if ( CUnclickableArea.IsInArea(s_CurrentSpot)  )
		{
			validity = ESpotValidity.INACESSIBLE_AREA ;
			invalid = true;
		}
		
		s_CurrentSpotValidity = validity;
		// Cleared on every pass so an override object from an earlier spot is never used for a new
		// one.
		s_ActiveOverridePosObject = null;
		
		//Show the path and the ap-cost ring
		if( s_CurrentSpotValidity == ESpotValidity.VALID || s_CurrentSpotValidity == ESpotValidity.VALID_ENVELOPE )
		{
			if( s_InsideTriggetZone && s_InsideTriggetZone.HasOverridePosObject() )
			{
				s_ActiveOverridePosObject = s_InsideTriggetZone.GetOverridePosObject();
			}
		}
		
		// Invalid spots hide the path and skip DrawPath, so the stored path length and cost keep
		// their previous values.
		if( invalid )
		{
			CCharPath.HidePath();
			
		}
		else
		{
			s_Instance.DrawPath();
		}

		//If we don't have enough AP to move there, the validity changes
		if( s_CurrentSpotWalkAPCost > CCharacterManager.GetActiveCharAP())
		{
			s_CurrentSpotValidity = ESpotValidity.NOT_ENOUGH_AP;
		}
		
		//2014/04/11 Update voice-overs while the ghost is active, and no other updates are made at that time
		if( Time.frameCount % 5 == 0 )
		{
			s_InteractionLastCheckedFrame = Time.frameCount ;
			CCharToCharInteraction.EvaluateNearCharsInteractions(s_CurrentSpot, CCharacterManager.GetActiveChar(), false, false );
		}
		
	}

	private static RaycastHit	GetClosestObjectInRay(Vector2 screen_pos, out bool best_is_roof)
	{
		best_is_roof = false;
		
		RaycastHit best_hit = new RaycastHit();
		
		//Now look for the closest point to the camera starting with the ground
		GetClosestValidGOToCamera(out best_hit, screen_pos, out best_is_roof);
		
		return best_hit;
	}

	//Closest object to camera, but no char accepted
	public static bool GetClosestValidGOToCamera(out RaycastHit hit, Vector2 screen_touch_pos, out bool best_is_roof)
	{
		// Picks among all layer hits from CLevelTapSolver, skipping grenade obstacles, transparent
		// buildings, objects with no enabled renderer and characters. Returns false with a default
		// hit when nothing qualifies.
		float best_dist = float.PositiveInfinity  ;
		int best_goIdx = -1 ;
		
		uint	layer = uint.MaxValue;
		best_is_roof = false;
		
		hit = new RaycastHit();
		
		Vector3 relevant_point = CCameraManager.GetStrategyCamera().GetCameraComponent().transform.position;
		
		RaycastHit[] qhits = CLevelTapSolver.GetTappedLevelObjects(screen_touch_pos, layer, false) ;
		
		for (int cur_go_idx = 0; cur_go_idx < qhits.Length; cur_go_idx++)
		{
			// A roof is any collider whose name contains "roof" (case-sensitive).
			bool	is_roof = qhits[cur_go_idx].collider.name.Contains("roof");
			bool	is_char	= qhits[cur_go_idx].collider.GetComponent<CCharacter>() != null;
			float	cur_dist = Vector3.Distance(qhits[cur_go_idx].point, relevant_point);
			
			CPhysicalLayers phylay_obj = qhits[cur_go_idx].collider.gameObject.GetComponent<CPhysicalLayers>();
			if (phylay_obj != null && (phylay_obj.TestLayers(CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_GRENADE_OBSTACLE)) || phylay_obj.TestLayers(CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_TRANSPARENT_BUILDING))) )
			{
				continue;
			}

			if ( qhits[cur_go_idx].collider.gameObject.renderer == null || qhits[cur_go_idx].collider.gameObject.renderer.enabled == false )
			{
				continue; //The character ignores objects that are not visible
			}
			
			// Roofs win: before a roof is chosen, any roof replaces the best hit whatever its
			// distance and other hits need to be closer; after that only a closer roof replaces
			// it. E.g. ground at 10 and a roof at 15 pick the roof; roofs at 15 and 12 pick 12.
			if ( (best_is_roof == false && (cur_dist < best_dist || is_roof)) || (best_is_roof == true && cur_dist < best_dist && is_roof))
			{
				if( is_char == false  )
				{
					if (is_roof)
					{
						best_is_roof = true ;
					}
					else
					{
						best_is_roof = false ;
					}
					
					best_dist = cur_dist ;
					best_goIdx = cur_go_idx ;
				}
			}
		}
		
		if(best_goIdx != -1)
		{
			hit = qhits[best_goIdx];
			return true ;
		}
		
		return false;
	}
	
	/// <summary>
	/// True as soon as any collider with a CCharacter touches the sphere.
	/// </summary>
	private static bool IsNearChar(Vector3 origin, float radius)
	{
		Collider[] scols = Physics.OverlapSphere(origin, radius);
		for (int i=0; i<scols.Length; ++i)
		{
			if (scols[i].GetComponent<CCharacter>())
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Looks for a CCoverEnvelope on the parent of the hit collider and returns its position for
	/// occupy index 0. The collider must have a parent transform, or the lookup throws.
	/// </summary>
	private static bool	IsValidEnvelope(RaycastHit rhit, out CCoverEnvelope cover_envelope, out Vector3 envelope_pos)
	{
		cover_envelope = null ;
		envelope_pos = Vector3.zero;
		
		GameObject	envelope = rhit.collider.transform.parent.gameObject;
		
		if (envelope)
		{
			cover_envelope = envelope.GetComponent<CCoverEnvelope>();
			if (cover_envelope)
			{
				envelope_pos = cover_envelope.GetPositionByOccupyIndex(0);
				return true ;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Deferred: the flag is consumed at the start of the next UpdateGhostPos, which re-anchors the
	/// virtual cursor.
	/// </summary>
	public static void ResetVirtTouchOnNextPosUpdate()
	{
		s_ResetVirtTouchOnNextPosUpdate = true ;
	}
	
	private static void ResetVirtTouchPos()
	{
		
		Vector3 sign_screen_pos = CCameraManager.GetStrategyCamera().GetCameraComponent().WorldToScreenPoint(s_ValidWalkPosSignTransform.position);
		s_VirtualPos = new Vector2(sign_screen_pos.x, sign_screen_pos.y);
	}
	
	/// <summary>
	/// Destination priority is the near envelope, then the zone override object (used once, then
	/// cleared), then the raw spot. The AP cost is recomputed for the chosen destination.
	/// </summary>
	public static void MoveToCurrDest()
	{
		TCharAction new_action= new TCharAction();
		
		if( s_NearCoverEnvelope )
		{
			new_action.Destination = s_NearCoverEnvelopPos;
			new_action.DestCoverEnv = s_NearCoverEnvelope ;
		}
		else if ( s_ActiveOverridePosObject )
		{
			new_action.Destination = s_ActiveOverridePosObject.transform.position;
			s_ActiveOverridePosObject = null ;
		}
		else
		{
			new_action.Destination = s_CurrentSpot;
		}
		
		new_action.Action = ECharActions.MOVE ;
		new_action.FocusCameraFirst = true ;
		new_action.APCost = CCharacterManager.GetActiveCharMoveComp().GetWalkAPCost(new_action.Destination);
		
		CCharacterManager.GetActiveCharActionManagerComp().InitAction( new_action );
		
	
	}
	
	/// <summary>
	/// Edge zone is 8% of the width on every side. Strength grows linearly from 0 at the zone's
	/// inner edge to 2 at the screen edge, e.g. width 1000 gives margin 80 and x = 20 gives 2 × (1
	/// − 20/80) = 1.5. In a corner the vertical strength overwrites the horizontal one.
	/// </summary>
	public static void MoveCameraWithCursorGamepad(Vector2 virtualPos, Vector2 dir)
	{
		Camera strategy_camera = CCameraManager.GetStrategyCamera().GetCameraComponent();
		
		float px_margin = CTools.GetScreenWidth( strategy_camera ) * 0.08f;
		
		float max_speed = 2.0f ;
		
		Vector2 mov_vector = Vector2.zero;
		
		float	mov_strength = 0.0f ;
		Vector2	mov_adjust = Vector2.zero;
		
		//To control the output of the movement vector
		
		//Left
		if( virtualPos.x < px_margin)
		{
			mov_strength = max_speed * (1.0f - virtualPos.x/px_margin);
			mov_adjust += Vector2.right;
		}
		else if( (virtualPos.x > CTools.GetScreenWidth(strategy_camera) - px_margin) )
		{
			mov_strength = max_speed * (1.0f - ((CTools.GetScreenWidth(strategy_camera) - virtualPos.x)/px_margin));
			mov_adjust -= Vector2.right;
		}
		
		//Top
		if( virtualPos.y < px_margin)
		{
			mov_strength = max_speed * (1.0f - virtualPos.y/px_margin);
			mov_adjust += Vector2.up;
		}
		//Bottom
		else if( (virtualPos.y > CTools.GetScreenHeight(strategy_camera) - px_margin) )
		{
			mov_strength = max_speed * (1.0f - ((CTools.GetScreenHeight(strategy_camera) - virtualPos.y)/px_margin));
			mov_adjust -= Vector2.up;
		}
		
		if( mov_strength > max_speed)
		{
			mov_strength = max_speed;
		}
		
		if(	virtualPos.x < px_margin 
		 || virtualPos.x > CTools.GetScreenWidth(strategy_camera) - px_margin 
		 || virtualPos.y < px_margin 
		 || virtualPos.y > CTools.GetScreenHeight(strategy_camera) - px_margin)
		{
			// The camera step is the stick delta reversed and scaled by the strength.
			mov_vector = -mov_strength * dir ;
		}
		
		Vector2 mov_adjust_normalized = mov_adjust.normalized ;
		Vector2 mov_vector_normalized = mov_vector.normalized;
		
		//If the sum of angles is higher than 5' don't move the camera in the middle of a turn, simply avoid it		
		if( Vector2.Dot(mov_adjust_normalized, mov_vector_normalized) < 0.0872f )
		{
			mov_vector = Vector3.zero;
		}
		
		if(mov_vector != Vector2.zero)
		{
			CCameraManager.GetStrategyCamera().Move(mov_vector);
		}
	}
	
	public static void MoveCameraWithCursorTouch(Vector2 screenPos, Vector2 dir)
	{
		
		// Touch version: the margin is 5% of the width on all four edges and each axis adds up to
		// 6, so corners scroll diagonally, e.g. width 1280 gives margin 64 and x = 16 gives 6 × (1
		// − 16/64) = 4.5 on x.
		float px_margin = Screen.width * 0.05f;
		
		Vector2 maxXSpeed = new Vector2(6.0f, 0.0f);
		Vector2 maxYSpeed = new Vector2(0.0f, 6.0f);
		
		Vector2 mov_vector = new Vector2();
		
		bool outside_px_margin = screenPos.x < px_margin
		 || screenPos.x > Screen.width - px_margin 
		 || screenPos.y < px_margin 
		 || screenPos.y > Screen.height - px_margin ;

		//To control the output of the movement vector
		if( screenPos.x < px_margin)
		{
			mov_vector += maxXSpeed * (1.0f - screenPos.x/px_margin);
		}
		else if( screenPos.x > Screen.width - px_margin)
		{
			mov_vector -= maxXSpeed * (1.0f - ((Screen.width - screenPos.x)/px_margin));
		}
		
		if( screenPos.y < px_margin)
		{
			mov_vector += maxYSpeed * (1.0f - screenPos.y/px_margin);
		}
		else if( screenPos.y > Screen.height - px_margin)
		{
			mov_vector -= maxYSpeed * (1.0f - ((Screen.height - screenPos.y)/px_margin));
		}

		Vector2 mov_vector_normalized = mov_vector.normalized;
		
		//If the sum of angles is higher than 5' don't move the camera in the middle of a turn, simply avoid it
		if( Vector2.Dot(dir, mov_vector_normalized) < 0.0872f )
		{
			mov_vector = Vector2.zero ;
		}
		
		if(mov_vector != Vector2.zero)
		{
			// Only non-zero steps are stored, so the coroutine keeps the last accepted step when a
			// frame's step is rejected.
			s_CamNeedsToMoveDelta = mov_vector ;
		}
		
		//If it's moved on the border and it hasn't been before, call the coroutine
		if(!s_MovedOnBorder && outside_px_margin)
		{
			// The coroutine starts only when the finger enters the margin, so one drag never runs
			// two loops at once.
			s_Instance.StartCoroutine("MoveCameraTouchCoroutine");
		}
		
		s_MovedOnBorder = outside_px_margin;
		
	}
	
	//2014/03/18 Called only when the ghost is moved on the edge of the screen
	
	IEnumerator MoveCameraTouchCoroutine()
	{
		
		// Each frame it moves the camera by the stored step and re-grades the ghost at the last
		// finger position with dontMoveCam true. The body runs at least once, and the loop ends
		// when leaving the margin or hiding the ghost clears s_MovedOnBorder.
		do
		{
			CCameraManager.GetStrategyCamera().Move(s_CamNeedsToMoveDelta);
			UpdateGhostPos( s_LastScreenPos + CControls.s_DeviceDragDelta, false, false, true );
			yield return 0 ;
		} while ( s_MovedOnBorder );
	}
	
	//2014/03/18 Helper function that keeps the dest inside the screen border
	private static Vector2 CorrectPosOnScreenBorder(Vector2 screenPos)
	{
		// Clamps to a margin of 2.5% of the width on every side, inside the 8% gamepad scroll zone
		// so the cursor can still trigger scrolling, e.g. width 1000 gives margin 25 and x = -10
		// becomes 25.
		Camera		strategy_camera = CCameraManager.GetStrategyCamera().GetCameraComponent();
		float 		px_margin		= CTools.GetScreenWidth( strategy_camera ) * 0.025f;
		
		//Left
		if( screenPos.x < px_margin)
		{
			screenPos.x = px_margin;
		}
		//Right
		if( screenPos.x > CTools.GetScreenWidth(strategy_camera) - px_margin )
		{
			screenPos.x = CTools.GetScreenWidth(strategy_camera) - px_margin ;
		}
		//Top
		if( screenPos.y < px_margin)
		{
			screenPos.y = px_margin ;
		}
		//Bottom
		if( screenPos.y > CTools.GetScreenHeight(strategy_camera) - px_margin )
		{
			screenPos.y = CTools.GetScreenHeight(strategy_camera) - px_margin;
		}
		
		return screenPos;
	}
	

}
