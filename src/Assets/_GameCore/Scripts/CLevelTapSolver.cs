using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Class to control all tap actions on the level.
/// </summary>
/// <description>
/// This class will observe the touch input and determine which object has been hit on the scene. It determines what is
/// naturally intended to be done with the hit object. E.g. by tapping on an adjacent cover position, an operator is
/// desired to take cover there.<br />
/// This class will also determine if a touch input is supposed to move an operator to a location or if the player wants
/// to do something else.<br />
/// Generally: An evaluation order of tap intentions is used (combat, movement, interaction, etc.) to determine the tap
/// intention that is the most useful for the player.
/// </description>
public class CLevelTapSolver : MonoBehaviour {
	// enable this to have the characters run to the destination by a double tap on the selected destination instead of just one tap
 	const bool c_UseDoubleTapToMove = true;

    #region local_member_variables

	private static bool s_DebugMe = false;

	/// <summary>
	/// Taps only see cover generators, cover envelopes and characters. ShowCurrTouchSpotInLvl casts
	/// against every layer instead.
	/// </summary>
	private static uint s_TapLayerMask = CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_COVER_GENERATOR)
	                                     | CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_COVER_ENVELOPE)
	                                     | CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_CHARACTER);

	/// <summary>
	/// Filled by ProcessLevelTap and sorted nearest first; ResolveLevelTap reads it by index.
	/// </summary>
	private static RaycastHit[] s_TappedObjects; // Keeps track of the objects which have been hit with tapping on the screen

	// Visualize level spot selection modes
	private static bool s_SelectingLevelSpot = false;
	private static GameObject s_SelectLevelSpotGizmo;
	private static Vector3 s_LastShownLvlSelTouchSpot;
	private static bool s_CurrSelectLevelSpotValid = true;
    #endregion

    #region static_functions
    // PURPOSE: Reset all private static variables
    public static void ResetStaticVars()
    {
        s_SelectingLevelSpot = false;
        // Only the reference is dropped, so the next ToggleGetSpotMode(true) instantiates a new
        // gizmo.
        s_SelectLevelSpotGizmo = null;
        s_LastShownLvlSelTouchSpot = Vector3.zero;
    }

	// PURPOSE: Activate or deactivate the modus that is used to select a spot on a level aside of character, cover, etc.
	public static void ToggleGetSpotMode(bool state, ESelectSpotMode mode)
	{
	    s_SelectingLevelSpot = state;

        // The first activation instantiates the gizmo. Later ones reuse it and park it out of view
        // until a touch places it.
        if (state && s_SelectLevelSpotGizmo == null)
	    {		
	        CreateSelectLvlSpotGizmos();
	    }
	    else if (state)
	    {
	        ShowSelectLvlSpotGizmos();
	    }
	    else if (!state && s_SelectLevelSpotGizmo != null)
	    {
	        HideSelectLvlSpotGizmos();
        }
	}    

	// PURPOSE: return the state of the modus that is used to select a spot on a level aside of character, cover, etc.
    public static bool GettingSpotActive()
    {
        return s_SelectingLevelSpot;
    }

	// PURPOSE: create gizmos to visualize level position selction
	private static GameObject CreateSelectLvlSpotGizmos()
	{
	    if (s_SelectLevelSpotGizmo == null)
	    {
	        s_SelectLevelSpotGizmo = (GameObject)Instantiate(Resources.Load("Prefabs/Props/LevelSpotSelectOK"));
	    }

        s_SelectLevelSpotGizmo.SetActive(true);

	    return s_SelectLevelSpotGizmo;
	}

	// Move level position selection into view
	private static void ShowSelectLvlSpotGizmos()
	{
        if (s_SelectLevelSpotGizmo != null)
        {
			s_SelectLevelSpotGizmo.SetActive(true);
            // Parks the gizmo far away so it shows nowhere until ShowCurrTouchSpotInLvl moves it
            // onto a hit.
            s_SelectLevelSpotGizmo.transform.position = new Vector3(9999999f, 999999, 99999);
        }
	}

	// Move level position selection out of view
	private static void HideSelectLvlSpotGizmos()
	{
        if (s_SelectLevelSpotGizmo != null)
        {
			s_SelectLevelSpotGizmo.SetActive(false);
		}
	}

	// PURPOSE: Toggles if the level spot to be set is valid or not
	public static void ToggleSelectLvlSpotValidState(bool is_valid)
	{
	    // Needs the gizmo, which is null before the first ToggleGetSpotMode(true) and after
	    // ResetStaticVars. Each call loads the material again.
	    if (is_valid)
	    {
			s_SelectLevelSpotGizmo.renderer.material = (Material)Resources.Load("Prefabs/Characters/Materials/SpotSelectOk");
	    }
	    else
	    {
	        s_SelectLevelSpotGizmo.renderer.material = (Material)Resources.Load("Prefabs/Characters/Materials/SpotSelectBad");
	    }

	    s_CurrSelectLevelSpotValid = is_valid;
	}

	// PURPOSE: Toggles if the level spot to be set is valid or not
	public static bool IsCurrSelectLvlSpotValid()
	{
	    return s_CurrSelectLevelSpotValid;
	}

	// PURPOSE: Returns the last level selection position that has been determined during "move mouse over level" mode
	public static Vector3 GetLastShownLvlSelTouchSpot()
	{
	    return s_LastShownLvlSelTouchSpot;
	}

	// PURPOSE: Evaluate the current throw selection
	public static void Evaluate_LvlSpotSet()
	{
		CGUICtrlHints.HideCtrlHint();
	    ToggleGetSpotMode(false, ESelectSpotMode.GRENADE);
	}

	// PURPOSE: Mark the level position selection
	public static void ShowCurrTouchSpotInLvl(Vector2 screen_touch_pos)
	{
	    // Casts against every layer, not the tap mask, so ground and props can take the marker.
	    RaycastHit[] might_be_spot = GetTappedLevelObjects(screen_touch_pos, uint.MaxValue);

	    int best_spot_sel_index = -1;
	    float best_dist = float.PositiveInfinity;
	    Camera active_cam = null;

        // Distances are measured from the active character's camera, so an active character is
        // required.
        active_cam = CCharacterManager.GetActiveChar().GetAttachedCam().GetCamera();

        if (might_be_spot.Length > 0 && might_be_spot[0].collider != null)  // range of raycast was hit
        {
            for (int i = 0; i < might_be_spot.Length; i++)      // iterate over all hits
            {
                float dist = Vector3.Distance(might_be_spot[i].point, active_cam.gameObject.transform.position);
                CCharacter hit_char = might_be_spot[i].collider.gameObject.GetComponent<CCharacter>();

                // Characters are skipped, so the marker lands on the nearest hit that is not a
                // character.
                if (dist < best_dist && hit_char == null)       // is it the closest until now and not a character?
                {
                    best_dist = dist;
                    best_spot_sel_index = i;
                }
            }
            if (best_spot_sel_index != -1)                      // is at least one object under the spot selection
            {
                // The marker sits 0.5 m above the hit, while s_LastShownLvlSelTouchSpot keeps the
                // hit point itself. The validity check below uses the raised marker position.
                s_SelectLevelSpotGizmo.transform.position = new Vector3(might_be_spot[best_spot_sel_index].point.x, might_be_spot[best_spot_sel_index].point.y + 0.5f, might_be_spot[best_spot_sel_index].point.z);
                s_SelectLevelSpotGizmo.transform.rotation = Quaternion.FromToRotation(Vector3.up, might_be_spot[best_spot_sel_index].normal);
                s_LastShownLvlSelTouchSpot = might_be_spot[best_spot_sel_index].point;
            }
            else                                                // no valid hit register
            {
                // Vector3.zero means no spot. The marker stays where it was, and validity is still
                // judged from its position.
                s_LastShownLvlSelTouchSpot = Vector3.zero;
            }
        }
        else                                                    // range of raycast was _not_ hit
        {
            s_LastShownLvlSelTouchSpot = Vector3.zero;
        }

	    bool is_valid = IsCurrSelectLvlSpotPosValid();

	    // evaluate wether the spot position is valid or not
	    if (is_valid && !s_CurrSelectLevelSpotValid)
	    {
	        ToggleSelectLvlSpotValidState(true);
	    }
	    else if (!is_valid && s_CurrSelectLevelSpotValid)
	    {
	        ToggleSelectLvlSpotValidState(false);
	    }
	}

	// PURPOSE: Check if the currently selected position is valid (e.g. if it has visibility to the character)
	public static bool IsCurrSelectLvlSpotPosValid()
	{
	    RaycastHit hit;

	    // Line of sight starts 1.6 m above the character's position.
	    Vector3 char_pos = CCharacterManager.GetActiveCharGO().transform.position + new Vector3(0, 1.6f, 0);
	    Vector3 spot_pos = s_SelectLevelSpotGizmo.transform.position;

	    Vector3 dir = Vector3.Normalize(spot_pos - char_pos);
	    float dist = Vector3.Distance(char_pos, spot_pos);

		// Spots nearer than 2.5 m are invalid, with the distance counted in 3D from that raised
		// point.
		if (dist < 2.5f)
			return false;

	    // The ray stops 0.05 m short, so a collider at the spot itself does not block it. Any
	    // other hit makes the spot invalid.
	    bool collision = CTools.Raycast( char_pos, dir, out hit, dist - 0.05f, uint.MaxValue, CCharacterManager.GetActiveCharGO(), "" );

	    return !collision;
	}
    #endregion

    #region static_resolve_touch

	// PURPOSE: Cast a ray to tap and shoot for the level object and return all results
    public static RaycastHit[] GetTappedLevelObjects(Vector2 screen_touch_pos, uint layerMask = uint.MaxValue, bool use_sphere = false)
    {
        Camera cam = CCameraManager.GetStrategyCamera().GetCameraComponent();
        Ray ray = cam.ScreenPointToRay(new Vector3(screen_touch_pos.x, screen_touch_pos.y, 0));
        RaycastHit[] hit;
        // Both casts reach 50 units from the strategy camera. The sphere cast has a radius of
        // 0.05.
        if (use_sphere)
            hit = CTools.SphereCastAll(ray, 0.05f, 50.0f, layerMask);
        else
            hit = CTools.RaycastAll(ray, 50.0f, layerMask);

        return hit;
    }

	/// <summary>
	/// Roofs win here. Once a collider whose name contains "roof" (case-sensitive) is hit, only
	/// nearer roofs replace it, however near another hit is. For example, a wall at 3 m and a roof
	/// at 8 m give the roof. Without roofs, the nearest hit is taken. When nothing is hit, this
	/// returns false with a default hit.
	/// </summary>
	public static bool GetClosestTappedLevelObject(out RaycastHit hit, Vector2 screen_touch_pos, uint layerMask, Vector3 origin_pos)
	{
		float min_dist = float.PositiveInfinity;
		int min_dist_index = -1;
		hit = new RaycastHit();

		bool roof_found = false;

		RaycastHit[] all_hit = GetTappedLevelObjects(screen_touch_pos, layerMask);
		for (int i = 0; i < all_hit.Length; ++i)
		{
			bool is_roof = all_hit[i].collider.name.Contains("roof");
			float dist = Vector3.Distance(all_hit[i].point, origin_pos);

			if ((!roof_found && (dist < min_dist || is_roof)) || // no roof hit yet && (closer OR is roof)
				(roof_found && dist < min_dist && is_roof))      // roof hit already, but is closer and is also a roof
			{
				if (is_roof)
					roof_found = true;
				min_dist = dist;
				min_dist_index = i;
			}
		}

		if (min_dist_index != -1)
		{
			hit = all_hit[min_dist_index];
			return true;
		}

		return false;
	}
    #endregion

    #region level_tap
    /// <summary>
    /// Processes a tap on the level.
    /// </summary>
    /// <description>
    /// <para>A tap intention that causes a move will trigger showing destination markers.</para>
    /// <para>A tap intention will be resolved either in an action during combat or in an operator will end the oldest
    /// possible order and carry out this order (e.g. taking cover or moving).</para>
    /// </description>
    /// <param name="screen_touch_pos">A position on the screen where the player tapped.</param>
    public static void ProcessLevelTap(Vector2 screen_touch_pos)
    {
        CCharacter character = CCharacterManager.GetActiveChar();

        s_TappedObjects = GetTappedLevelObjects(screen_touch_pos, s_TapLayerMask );
	    character.ToggleCharCollision(true);
	    // Sorted nearest first, because the searches below take the first match and the order
	    // decides the pick.
	    System.Array.Sort(s_TappedObjects, delegate(RaycastHit hit1, RaycastHit hit2)
	                       {
	                           return hit1.distance.CompareTo(hit2.distance);
	                       }
	        );

        bool use_try_for_cover = false;
        if (use_try_for_cover)// currently not applicable
        {
            int index_find_cover = -1;

            // check if an object is returned that belongs to a cover system
            for (int i = 0; i < s_TappedObjects.Length; i ++)
            {
                CPhysicalLayers layer = s_TappedObjects[i].collider.gameObject.GetComponent<CPhysicalLayers>();
                if (layer && layer.TestLayers(CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_COVER_GENERATOR)))
                {
                    index_find_cover = i;
                    break;
                }
            }

            // no cover property found, use closest object
            if (index_find_cover == -1)
            {
                ResolveLevelTap(character, 0, screen_touch_pos);
            }
            else if ((index_find_cover > 0) && (Mathf.Abs(s_TappedObjects[index_find_cover].distance - s_TappedObjects[index_find_cover - 1].distance) < 0.1f))
            {
                ResolveLevelTap(character, index_find_cover - 1, screen_touch_pos);
            }
            else
            {
                ResolveLevelTap(character, index_find_cover, screen_touch_pos);
            }
        }
        else
        {
            int index_find_char = -1;
            CCharacter char_enemy = null;

            // find ghosted characters
            for (int i = 0; i < s_TappedObjects.Length; i++)
            {
				// A ghosted character is picked over anything nearer.
				char_enemy = s_TappedObjects[i].collider.gameObject.GetComponent<CCharacter>();
				if (char_enemy && char_enemy.GetCurrenCharVisMode() == ECharVisualMode.GHOST)
				{
					index_find_char = i;
					break;
				}
            }

            // if no ghosted character found, take first valid object
            if (index_find_char == -1)
			{
			    // Otherwise this takes the nearest hit that passes IsValidTapObject. If none
			    // passes, or nothing was hit, the index ends at Length and ResolveLevelTap returns
			    // at once.
			    index_find_char = 0;
				for ( ; index_find_char < s_TappedObjects.Length; index_find_char ++ )
				{
				    if (IsValidTapObject(s_TappedObjects[index_find_char].collider.gameObject))
				        break;
				}
            }
            ResolveLevelTap(character, index_find_char, screen_touch_pos);
        }
    }

	// Check if an object is a valid option to tap at for the closest index choice, e.g.
	// if a roof level is visibile and a tapped cover seems to be on the roof level, then
	// this cover is invalid for the closest hit choice, because the player wants to reach
	// the covers by tapping on the level
	private static bool IsValidTapObject(GameObject go)
	{
		bool is_cover = go.name.Contains("Cover");
		bool character_visible = CCharacterManager.GetActiveChar().GetHasHiddenRoof();
		bool roof_visible = CLevelRoof.LevelRoofsAreVisible();

		// Rejects a cover more than 1.5 m above the active character while that character has a
		// hidden roof or roofs are hidden. For example, cover at y 2.0 with the character at y 0.3
		// is rejected. The "Cover" name match is case-sensitive.
		if (character_visible || !roof_visible)
		{
			if (is_cover)
			{
				if ((go.transform.position.y - CCharacterManager.GetActiveCharGO().transform.position.y) > 1.5f)
				{
					return false;
				}
			}
		}

		return true;
	}

    //! Resolve tap intention
    private static void ResolveLevelTap(CCharacter actChar, int tappedObjectIndex, Vector2 screenTapPos)
    {
        if (tappedObjectIndex >= s_TappedObjects.Length)
        {
            return;
        }

        // While the active character panel is open, a tap only closes it.
        if (CGUIActCharPanel.IsPanelVisible())
        {
            CGUIActCharPanel.ToggleActiveCharPanel(false, 0);
            return;
        }

        RaycastHit hit = s_TappedObjects[tappedObjectIndex];
        GameObject hitObj = null;
        Vector3 hitPos = new Vector3(0.0f, 0.0f, 0.0f);
        bool moveTriggered = false;
        if (hit.collider != null)
        {
            hitObj = hit.collider.gameObject;
            hitPos = hit.point;
        }

        // hitPos stays (0,0,0) when the hit has no collider and is tested as that point. A tap in
        // an unclickable area only hides the destination ghost.
        if (CUnclickableArea.IsInArea(hitPos))
        {
            if (CCharDestGhost.GhostActive())
                CCharDestGhost.ShowGhost(false, Vector2.zero, false);
            return;
        }

        if (hitObj)
        {
            CCoverEnvelope prevOccEnv = actChar.GetMovementComponent().GetCurrCoverEnv();
            int prev_occ_index = -1;
            if (prevOccEnv)
            {
                prev_occ_index = prevOccEnv.GetOccupyPosByChar(actChar);
            }

            CCoverEnvelope hit_env = null;

            // Every hit object here must carry a CPhysicalLayers component, because layer is used
            // directly.
            CPhysicalLayers layer = hitObj.GetComponent<CPhysicalLayers>();
            if (layer.TestLayers(CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_COVER_ENVELOPE)))
            {
                if (CharacterInteractSelection.IsActive())
                {
                    CharacterInteractSelection.EndSelection();
                    return;
                }

                // The envelope's collider sits on a child, and the CCoverEnvelope is on its
                // parent.
                hit_env = hitObj.transform.parent.gameObject.GetComponent<CCoverEnvelope>();

                if (hit_env.IsLocked())
                    return;

                if (hit_env == prevOccEnv)   // we hit the env that we are already on
                {
                    return;
                }

                float is_same_cover_group = Vector3.Dot(hit.normal, hit_env.GetForwardVector());
                if (is_same_cover_group < 0.999f)
                {
                    hit_env = hitObj.transform.parent.gameObject.GetComponent<CCoverEnvelope>();
                    if (!hit_env)
                        return;
                }

                if ( (prevOccEnv == hit_env) && (prev_occ_index == hit_env.GetOccupyIndexByHitPos(hitPos)))    // we hit the very same cover we already are on
                {
                    return;
                }

                // The old cover is released before the move starts, so the character no longer
                // holds a spot on it.
                if (prevOccEnv)
                {
                    prevOccEnv.UnoccupyByCharacter(actChar);
                }
                moveTriggered = true;

                if (UnityEngine.Debug.isDebugBuild && s_DebugMe)
                    UnityEngine.Debug.Log("CControls::ProcessLevelTap hit cover envelope " + hitObj + "(" + hit_env.GetEnvelopeType() + ")");
            }
            else if (layer.TestLayers(CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_CHARACTER)))
            {
                // Taps on dead characters are ignored in every mode.
                if (hitObj.GetComponent<CCharacter>().GetCurrState() == ECharStates.DEAD)
                {
                    return;
                }

                // While an interaction selection runs, a character tap confirms it if that
                // character is a candidate and ends it otherwise. Nothing else happens.
                if (CharacterInteractSelection.IsActive())
                {
                    if (CharacterInteractSelection.IsCharInCurrSelectionList(hitObj.GetComponent<CCharacter>()))
                    {
                        CharacterInteractSelection.ConfirmSelection(hitObj.GetComponent<CCharacter>());
                    }
                    else
                    {
                        CharacterInteractSelection.EndSelection();
                    }

                    return;
                }

                if (!CCharDestGhost.GhostActive()) // character interaction
                {
                    if (hitObj.tag == "CharacterOperator") // operators have tag character operating so other characters can "tap" them
                    {
                        if (hitObj != CCharacterManager.GetActiveCharGO())
                        {

                            if (hitObj.GetComponent<CCharacter>().GetCurrState() != ECharStates.INCAPACITATED &&
                                hitObj.GetComponent<CCharacter>().GetCurrState() != ECharStates.DEAD)
                            {
                                // An operator becomes active only if it has action points left;
                                // otherwise a warning flies out over it.
                                if (hitObj.GetComponent<CCharacter>().GetCharDataComponent().GetCurrAP() > 0)
                                    CCharacterManager.SetActiveChar(hitObj);
                                else
                                    CGUIFlyOutText.CreateFlyOutText(hitObj.GetComponent<CCharacter>(), CText.GetText("NO_AP_LEFT"), CGUIFlyOutText.EFlyOutTextType.WARNING, 1.0f);
                            }
                        }
                        else
                        {
                            // Tapping the operator that is already active opens its panel instead.
                            CGUIActCharPanel.ToggleActiveCharPanel(0);
                        }
                    }
                    else // hit a not operator character
                    {
                        CCharacterManager.SetSelectedEnemy(hitObj.GetComponent<CCharacter>());
                    }
                }
                else // ghost is active
                {
                    CCharDestGhost.ShowGhost(false, Vector2.zero, false);
                }
            }
            else if (CTools.IsPointOnNavMesh(hitPos, false)) // walkable
            {
                if (CharacterInteractSelection.IsActive())
                {
                    CharacterInteractSelection.EndSelection();
                    return;
                }

                if (UnityEngine.Debug.isDebugBuild && s_DebugMe)
                    UnityEngine.Debug.Log("CControls::ProcessLevelTap hit empty walkable space ");

                // With an enemy selected, the first ground tap only clears the selection.
                if (CCharacterManager.GetSelectedEnemy())
                {
                    CCharacterManager.SetSelectedEnemy(null);
                    return;
                }

                // Taps nearer to the character than CCharMovement.GetMinMoveDist() start no move.
                if (Vector3.Distance(hitPos,CCharacterManager.GetActiveCharGO().transform.position) >= CCharMovement.GetMinMoveDist())
                {
                    moveTriggered = true;
                }
            }
            else            // closest hit point lies _not_ on a walkable surface
            {
                if (CCharacterManager.GetSelectedEnemy())
                {
                    CCharacterManager.SetSelectedEnemy(null);
                    return;
                }

            	// cover envelopes have no collider, small cover envelopes may not be hit with a raycast
            	// handle this situation here to obviously move on small cover

                CCoverEnvelope closest_env = CCoverEnvelope.GetClosestCoverEnv(new Vector3(hitPos.x, actChar.transform.position.y, hitPos.z), 0.5f);

                // special cover hit, test for shorter cover
                if (closest_env)
                {
	                hit_env = closest_env;
	                if (closest_env == prevOccEnv)
		                return;
	                moveTriggered = true;
                }
                else
                {
					// For example, a tap 10 m from the character probes 9.75 m along that line.
					// The nearest NavMesh point within 5 of the probe must lie less than 3.5 from
					// the tap, or the tap is dropped.
					Vector3 pos = hitPos - ((hitPos - CCharacterManager.GetActiveCharGO().transform.position).normalized * 0.25f); // always check 0.25 m to player
					Vector3 point = CTools.GetClosestNavMeshPoint(pos, 5.0f);

					if (Vector3.Distance(point, hitPos) < 3.5f)
					{
						if (prevOccEnv)
						{
							prevOccEnv.UnoccupyByCharacter(actChar);
						}
						moveTriggered = true;
					}
					else
						return;
                }
            }

            if (moveTriggered)
            {
                // The move is handed on with the screen position, not with hitPos.
                CCharDestGhost.TappedInScene(screenTapPos);
			}
        }
        else
        {
            if (UnityEngine.Debug.isDebugBuild && s_DebugMe)
                UnityEngine.Debug.Log("CControls::ProcessLevelTap hit nothing ");
        }
    }
    #endregion
}
